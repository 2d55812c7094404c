using System.Configuration;
using System.Net;

namespace CalvoLin.Core
{
    public static class SecurityHelper
    {
        private const string defaultUrlBase = "https://www.orderhub.example/";

        /// <summary>
        /// The back end's base URL, ending in "/": the UrlBase setting of the program's config file,
        /// or the public back end when it is absent.
        /// </summary>
        public static string GetUrlBase()
        {
            var urlBase = ConfigurationManager.AppSettings["UrlBase"];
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
