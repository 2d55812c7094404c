/*
 * Chooses the POS integration for the configured Settings.Instance.PosType and builds its order
 * creator or data updater. Most branches first pull that POS's settings as JSON from the web API
 * through GetPosSettings, typed to what the chosen integration expects. They return null when the
 * settings are missing or not usable. A PosType that matches none of the known strings falls
 * through to the Aldelo classes, and callers must treat null as no integration.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using NLog;
using CalvoLin.Core;
using CalvoLin.Micros3700;
using CalvoLin.MicrosSimphony;
using CalvoLin.POS.Aldelo;
using CalvoLin.POS.POSitouch;
using CalvoLin.POS.SpeedLine;
using CalvoLin.POS.FileWriter;


namespace CalvoLin.POS
{
    public class PosFactory
    {
        /// <summary>
        /// The PosType checks are exact, case-sensitive string comparisons, so a differently cased
        /// value would be handled as Aldelo. Each call makes a fresh HTTP request for settings, and
        /// nothing is cached between calls.
        /// </summary>
        public static IOrderCreator GetOrderCreator(string restaurantId, string secret)
        {
            if (Settings.Instance.PosType == "printeronly")
                return null;

         
            if (Settings.Instance.PosType == "positouch")
            {
                var positouchSettings = GetPosSettings<PositouchSettings>(restaurantId, secret);
                if (positouchSettings != null)
                {
                    return new PositouchOrderCreator { Settings = positouchSettings };
                }
                return null;
            }

            if (Settings.Instance.PosType == "micros3700")
            {
                var micros = GetPosSettings<CalvoLin.Micros3700.MicrosSettings>(restaurantId, secret);
                // A failed download and an EmployeeId of zero or less both lead to the logged
                // error and a null result.
                if (micros != null && micros.EmployeeId > 0)
                {
                    return new Micros3700OrderCreator() {Settings = micros};
                }
                logger.Error(
                    "The MICROS 3700 order creator couldn't be initialized.  It's either not valid or the employee ID isn't valid.");
                return null;
            }

            if (Settings.Instance.PosType == "microssimphony")
            {
                var settings = GetPosSettings<CalvoLin.MicrosSimphony.MicrosSettings>(restaurantId, secret);
                if (settings != null && settings.EmployeeId>0)
                    return new MicrosSimphonyOrderCreator() {Settings = settings};
                return null;
            }

            // Focus is built with no downloaded settings at all.
            if (Settings.Instance.PosType == "focus")
            {
                return new FileOrderWriter();
            }
            if (Settings.Instance.PosType == "speedline")
            {
                var speedLineSettings = GetPosSettings<SpeedLineSettings>(restaurantId, secret);
                // Unlike the branches above, the result of GetPosSettings is passed on without a
                // null check.
                return new SpeedLineOrderCreator() { Settings = speedLineSettings };
            }
            if (Settings.Instance.PosType == "printeronly")
                return null;

            // Any PosType not matched above, including an empty one, ends here and is treated as
            // Aldelo. This path also needs a positive EmployeeId.
            var aldeloSettings = GetPosSettings<AldeloSettings>(restaurantId, secret);
            if (aldeloSettings != null && aldeloSettings.EmployeeId > 0)
            {
                return new AldeloOrderCreator(aldeloSettings);
            }
            return null;

        }

        public static IDataUpdater GetDataUpdater(string restaurantId, string secret)
        {
            // Data updaters need only non-null settings, and no EmployeeId check is made here.
            if (Settings.Instance.PosType == "micros3700")
            {
                var micros = GetPosSettings<CalvoLin.Micros3700.MicrosSettings>(restaurantId, secret);
                if (micros != null)
                {
                    return new Micros3700DataUpdater() { RestaurantId = restaurantId, Secret = secret, Settings = micros };
                }
                return null;
            }
            if (Settings.Instance.PosType == "microssimphony")
            {
                var settings = GetPosSettings<CalvoLin.MicrosSimphony.MicrosSettings>(restaurantId,secret);
                if (settings != null)
                {
                    return new MicrosSimphonyDataUpdater(settings);
                }
                return null;
            }
            if (Settings.Instance.PosType == "positouch")
            {
                var positouchSettings = GetPosSettings<PositouchSettings>(restaurantId, secret);
                if (positouchSettings != null)
                {
                    return new PositouchDataUpdater() { RestaurantId = restaurantId, Secret = secret,Settings=positouchSettings };
                }
                return null;
            }
            if (Settings.Instance.PosType == "speedline")
            {
                var speedLineSettings = GetPosSettings<SpeedLineSettings>(restaurantId, secret);
                return new SpeedLineDataUpdater() { Settings = speedLineSettings };
            }
            if (Settings.Instance.PosType == "focus" || Settings.Instance.PosType == "printeronly")
            {
                return null;
            }

            // The Aldelo fallback is built without fetching settings, so it is the only non-null
            // result of this method that makes no web request.
            return new AldeloDataUpdater();
        }

        /// <summary>
        /// Downloads the restaurant's POS settings JSON and deserializes it into T. A network or
        /// deserialization exception, or a blank body, is logged and yields default(T), which is
        /// null for the class types used above, so callers check for null rather than catching
        /// exceptions.
        /// </summary>
        public static T GetPosSettings<T>(string restaurantId,string secret)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var url = SecurityHelper.GetUrlBase() + "api/pos/settings/" + restaurantId + "?secret=" + secret;
                    var json = client.DownloadString(url);
                    if (string.IsNullOrWhiteSpace(json))
                    {
                        logger.Error("JSON returned from POS settings API was empty");
                        return default(T);
                    }
                    logger.Trace("POS Settings: " + json);
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
            catch (Exception x)
            {
                logger.ErrorException("Error getting POS settings",x);
                return default(T);
            }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger(); 
    }
}
