/*
 * Pulls menu and store timing data from a SpeedLine POS and forwards it to an upload service.
 * UpdatePosData asks for the full menu through SpeedLineCommon.SendData and passes the raw XML to
 * a PosMenuUploader set up with the restaurant id and secret. UpdateFrequentData asks for store
 * info, reads the quoted lead minutes for the configured takeout and delivery service types, and
 * uploads them as JSON ops data only when they differ from the previous call. Settings must be
 * assigned before either method runs. The last-seen lead times persist on the instance between
 * calls.
 */
using System;
using System.Linq;
using CalvoLin.Core;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using NLog;

namespace CalvoLin.POS.SpeedLine
{
    public class SpeedLineDataUpdater : IDataUpdater
    {
        /// <summary>
        /// Start at 0 so that the first positive takeout lead always differs and triggers an
        /// upload.
        /// </summary>
        int lastTakeoutLead = 0;
        int lastDeliveryLead = 0;
        /// <summary>
        /// Used only by UpdatePosData; UpdateFrequentData builds its own local uploader.
        /// </summary>
        PosMenuUploader menuUploader = new PosMenuUploader();
        DataUpdateChecker updateChecker = new DataUpdateChecker();

        public SpeedLineSettings Settings { get; set; }

        public void UpdatePosData()
        {
            logger.Debug("Uploading SpeedLine menu, RID: {0}", Settings.RestaurantId);

            string request = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n" +
              "<MenuInfoRequestMessage xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"MenuInfoRequestMessage.xsd\">\n" +
              "  <Depth>Full</Depth>\n" +
              "</MenuInfoRequestMessage>";

            // The reply is not parsed here; the XML string is handed on unchanged.
            string xml = SpeedLineCommon.SendData(Settings, request);

            menuUploader.RestaurantId = Settings.RestaurantId;
            menuUploader.SecretKey = Settings.Secret;
            menuUploader.UploadUnprocessedMenuData(xml);

            logger.Debug("Done uploading SpeedLine menu, RID: {0}", Settings.RestaurantId);
        }

        public override string ToString()
        {
            return "SpeedLine Data Updater";
        }

        public void UpdateFrequentData()
        {
            logger.Debug("Uploading SpeedLine menu, RID: {0}", Settings.RestaurantId);

            try
            {
                // Blank settings fall back to these names, which are compared exactly against each
                // OrderServiceType value.
                string takeoutType = string.IsNullOrWhiteSpace(Settings.TakeoutServiceType) ? "stPickUp" : Settings.TakeoutServiceType;
                string deliveryType = string.IsNullOrWhiteSpace(Settings.DeliveryServiceType) ? "stDelivery" : Settings.DeliveryServiceType;

                int takeoutLead = 0;
                int deliveryLead = 0;

                string request = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n" +
                  "<StoreInfoRequestMessage xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                  "xsi:noNamespaceSchemaLocation=\"StoreInfoRequestMessage.xsd\">\n" +
                  "</StoreInfoRequestMessage>";

                string response = SpeedLineCommon.SendData(Settings, request);

                // An empty reply returns early and leaves the stored lead times unchanged.
                if (string.IsNullOrWhiteSpace(response))
                    return;

                var xml = XElement.Parse(response);

                // If several QuotedTime entries match the same type, the last one wins. Entries
                // without an OrderServiceType are skipped. A missing Minutes element or a
                // non-numeric value throws and ends up in the catch below.
                foreach (var time in xml.Descendants("QuotedTime"))
                {
                    var serviceType = time.Descendants("OrderServiceType").FirstOrDefault();
                    if (serviceType != null && serviceType.Value == takeoutType)
                    {
                        takeoutLead = Convert.ToInt32(time.Descendants("Minutes").First().Value);
                    }

                    if (serviceType != null && serviceType.Value == deliveryType)
                    {
                        deliveryLead = Convert.ToInt32(time.Descendants("Minutes").First().Value);
                    }
                }

                // A takeout lead of 0 blocks the upload entirely. A change in delivery lead alone
                // still triggers one.
                if (takeoutLead > 0 && (takeoutLead != lastTakeoutLead || deliveryLead != lastDeliveryLead))
                {
                    lastDeliveryLead = deliveryLead;
                    lastTakeoutLead = takeoutLead;

                    dynamic json = new JObject();
                    json.lead = takeoutLead;
                    if (deliveryLead > 0)
                    {
                        //in some cases the restaurant may return delivery lead time lower than the takeout lead time
                        int deliveryDelta = deliveryLead - takeoutLead;
                        if (deliveryDelta < 0) //in this situation set the delivery to takeout + 15 minutes
                            deliveryDelta = 15;
                        json.delivery_lead = deliveryDelta;
                    }

                    PosMenuUploader menuUploader = new PosMenuUploader(Settings.RestaurantId, Settings.Secret);
                    menuUploader.UploadOpsData(json);
                }
                else
                {
                    logger.Debug("Skipping SpeedLine ops data update; values are unchanged");
                }
            }
            catch (Exception e)
            {
                // Failures in parsing, conversion or upload are logged and swallowed, so the
                // caller never sees an exception.
                logger.ErrorException("Error updating operations data", e);
            }
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// The whole object is passed to SpeedLineCommon.SendData. The two service-type fields may be
    /// left blank to use the defaults above.
    /// </summary>
    public class SpeedLineSettings
    {
        public string RestaurantId { get; set; }
        public string Secret { get; set; }
        public string Station { get; set; }
        public int PortNumber { get; set; }
        public string CertificateFileName { get; set; }
        public string TakeoutServiceType { get; set; }
        public string DeliveryServiceType { get; set; }
        public string DefaultZone { get; set; }
    }
}
