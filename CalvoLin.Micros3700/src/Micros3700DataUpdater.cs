/*
 * Pulls reference data and menu items from the local POS database and sends each set to the server
 * through one shared uploader. UpdatePosData reads the database credentials from Settings and
 * copies RestaurantId and Secret onto the uploader. It then reads employees, tender types, revenue
 * centers, order types and discount types in that order, and uploads each list that has entries.
 * Menu items for the configured revenue center follow, and two fixed log file paths are uploaded
 * last. Settings must be assigned before UpdatePosData is called, because its first line
 * dereferences it.
 */
using NLog;
using CalvoLin.Core;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CalvoLin.Micros3700
{
    public class Micros3700DataUpdater : IDataUpdater
    {
        /// <summary>
        /// One uploader lives for the whole life of this object. Its identity fields are
        /// overwritten at the start of every UpdatePosData call, so changes to RestaurantId or
        /// Secret take effect on the next run.
        /// </summary>
        private PosMenuUploader menuUploader = new PosMenuUploader();
        private bool isHistoricalCheckUpdateDone = false;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public Micros3700DataUpdater() { }

        public string RestaurantId
        {
            get; set;
        }

        public string Secret
        {
            get; set;
        }

        public MicrosSettings Settings
        {
            get; set;
        }

        public void UpdatePosData()
        {
            // A null, empty or whitespace-only setting falls back to the literal "custom". The
            // password is handled the same way, independently of the username.
            string dbUsername = string.IsNullOrWhiteSpace(Settings.DbUsername) ? "custom" : Settings.DbUsername;
            string dbPassword = string.IsNullOrWhiteSpace(Settings.DbPassword) ? "custom" : Settings.DbPassword;

            // The database is always reached on the loopback address, so this only works on the
            // POS machine itself.
            POSInterface p = new POSInterface("127.0.0.1", dbUsername, dbPassword);

            menuUploader.RestaurantId = RestaurantId;
            menuUploader.SecretKey = Secret;

            using (WebClient client = new WebClient())
            {
                logger.Trace("Getting employees");
                var employees = p.GetUsers().ToList();
                // A list is uploaded only if the query returned at least one row. An empty result
                // makes no upload call for that list.
                if (employees != null && employees.Any())
                {
                    // Upload employees
                    menuUploader.UploadData("posemployees", employees);
                }

                logger.Trace("Getting tender types");
                var tenderTypes = p.GetTenderTypes().ToList();
                if (tenderTypes != null && tenderTypes.Any())
                {
                    // Upload tender types
                    menuUploader.UploadData("postendertypes", tenderTypes);
                }

                logger.Trace("Getting revenue centers");
                var revenueCenters = p.GetRevenueCenters();
                if (revenueCenters != null && revenueCenters.Any())
                {
                    // Upload revenue centers
                    menuUploader.UploadData("posrevcenters", revenueCenters);
                }

                logger.Trace("Getting orders types");
                var ordersTypes = p.GetOrderTypes();
                if (ordersTypes != null && ordersTypes.Any())
                {
                    // Upload order types
                    menuUploader.UploadData("posordertypes", ordersTypes);
                }

                logger.Trace("Getting discount types");
                var discountTypes = p.GetDiscountServiceTypes();
                if (discountTypes != null && discountTypes.Any())
                {
                    // Upload discount types
                    menuUploader.UploadData("posdisc_svctypes", discountTypes);
                }


                logger.Debug("Getting menu items");
                // The menu is read for the one revenue center named in Settings, which is 0 if
                // never set. It is uploaded without the emptiness check used for the lists above.
                var menuItems = p.GetMenuItems(Settings.RevenueCenterId);

                menuUploader.UploadPosMenuWithTimeout(menuItems);
                logger.Debug("Done uploading menu items");


                // Upload log file
                var logfileslist = new List<string>
                {
                    @"D:\Micros\Res\Pos\Etc\3700d.log",
                    @"C:\Micros\Res\Pos\Etc\3700d.log",
                };

                // Both drive paths are passed to UploadLog in the order listed, whether or not the
                // file exists on that drive.
                logfileslist.ForEach(l => menuUploader.UploadLog(l));
            }
        }
    }
}
