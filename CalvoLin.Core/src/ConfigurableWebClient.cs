using System;
using System.Net;

namespace CalvoLin.Core
{
    /// <summary>
    /// A WebClient whose requests give up after Timeout milliseconds.
    /// </summary>
    public class ConfigurableWebClient : WebClient
    {
        public int Timeout { get; set; }

        public ConfigurableWebClient()
        {
            Timeout = 100000;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
                request.Timeout = Timeout;
            return request;
        }
    }
}
