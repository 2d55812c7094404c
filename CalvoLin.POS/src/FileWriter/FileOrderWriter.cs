/*
 * Renders an order with its restaurant's secret and passes the XML through CleanFocusXml. It then
 * writes the result as <order id>.xml into the orders folder chosen by RestaurantFolder and
 * reports the outcome through OnMessage or OnError. The POSitouch creator uses RestaurantFolder
 * too, for both its orders and confirm folders.
 */
using System;
using System.IO;
using CalvoLin.Core;
using CalvoLin.POS.Focus;
using NLog;

namespace CalvoLin.POS.FileWriter
{
    /// <summary>
    /// Focus: writes the order as the back end renders it, cleaned by FocusXmlCleaner, into the
    /// restaurant's orders folder, where the POS picks it up.
    /// </summary>
    public class FileOrderWriter : IOrderCreator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<OrderCreationEventArgs> OnError;
        public event EventHandler<OrderCreationEventArgs> OnMessage;

        public bool ProcessOrder(Order order)
        {
            try
            {
                var xml = OrderCreatorUtilities.GetOrderData(order, Settings.Instance.GetSecret(order.RestaurantId));
                xml = new FocusXmlCleaner().CleanFocusXml(xml);
                // WriteAllText overwrites an earlier file for the same order id.
                var path = Path.Combine(RestaurantFolder(order.RestaurantId, s => s.OrdersPath, Settings.Instance.OrdersPath), order.Id + ".xml");
                File.WriteAllText(path, xml);
                if (OnMessage != null)
                    OnMessage(this, new OrderCreationEventArgs("Order " + order.Id + " written to " + path));
                return true;
            }
            catch (Exception ex)
            {
                // Failures in rendering, cleaning or writing all end here. They are logged and
                // raised on OnError, and false is returned, so nothing reaches the caller.
                logger.ErrorException("Error writing order " + order.Id, ex);
                if (OnError != null)
                    OnError(this, new OrderCreationEventArgs("Error writing order " + order.Id + ": " + ex.Message));
                return false;
            }
        }

        /// <summary>
        /// An additional restaurant's own folder (orders or confirm), else the main one.
        /// </summary>
        internal static string RestaurantFolder(string restaurantId, Func<AdditionalRestaurantSettings, string> folder, string mainFolder)
        {
            AdditionalRestaurantSettings additional;
            // The main folder is used when the id is null, there is no map, the id is missing from
            // it, or its folder is blank. For example, id "7" mapped with an empty OrdersPath
            // gives the main folder.
            if (restaurantId != null && Settings.Instance.AdditionalRestaurantSettingsMap != null
                && Settings.Instance.AdditionalRestaurantSettingsMap.TryGetValue(restaurantId, out additional)
                && !string.IsNullOrWhiteSpace(folder(additional)))
                return folder(additional);
            return mainFolder;
        }
    }
}
