using System.Configuration;
using System.Net;

namespace CalvoLin.Core
{
    public static class SecurityHelper
    {
        private const string defaultUrlBase = "https://www.orderhub.example/";

        // Read once: under Mono, the first use of the web service client swaps the configuration
        // system for the web one, which no longer sees the program's appSettings.
        private static readonly string urlBase = ConfigurationManager.AppSettings["UrlBase"];

        /// <summary>
        /// The back end's base URL, ending in "/": the UrlBase setting of the program's config file,
        /// or the public back end when it is absent.
        /// </summary>
        public static string GetUrlBase()
        {
            if (string.IsNullOrWhiteSpace(urlBase))
                return defaultUrlBase;
            return urlBase.EndsWith("/") ? urlBase : urlBase + "/";
        }

        public static void EnableLatestTls()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
