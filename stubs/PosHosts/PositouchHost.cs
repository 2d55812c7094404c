// Stand-in for the POSitouch order interface (a POS): takes each order file dropped in the orders folder,
// numbers it as a check and answers with a confirmation file of the same name (.txt) in the confirm folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PosHosts
{
    class PositouchHost
    {
        private readonly string ordersPath, confirmPath;
        private int lastCheck;

        public PositouchHost(string ordersPath, string confirmPath)
        {
            this.ordersPath = ordersPath;
            this.confirmPath = confirmPath;
            Directory.CreateDirectory(ordersPath);
            Directory.CreateDirectory(confirmPath);
        }

        public void Start()
        {
            new Thread(() =>
            {
                while (true)
                {
                    foreach (var file in Directory.GetFiles(ordersPath))
                    {
                        try
                        {
                            var text = File.ReadAllText(file);
                            File.Delete(file);
                            var name = Path.GetFileNameWithoutExtension(file);
                            Program.Record("positouch", Path.GetFileName(file), text);
                            File.WriteAllText(Path.Combine(confirmPath, name + ".txt"), "Order " + name + " accepted as check " + (++lastCheck));
                        }
                        catch (IOException)
                        {
                        }
                    }
                    Thread.Sleep(300);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
