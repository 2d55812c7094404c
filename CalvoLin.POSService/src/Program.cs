/*
 * Hosts the process as a Windows service running one OrderingService instance.
 */
using System.ServiceProcess;

namespace CalvoLin.POSService
{
    static class Program
    {
        static void Main()
        {
            var servicesToRun = new ServiceBase[] 
            { 
                new OrderingService() 
            };
            // Blocks while the Service Control Manager runs the service.
            ServiceBase.Run(servicesToRun);
        }
    }
}
