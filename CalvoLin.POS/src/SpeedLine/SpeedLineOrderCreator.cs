/*
 * Renders an order with its restaurant's secret and sends it through SpeedLineCommon.SendData
 * using the Settings property. The reply is parsed as XML, and the first OrderID found, trimmed,
 * is stored on the order as PosId. A blank reply, a reply without a non-blank OrderID, or any
 * exception raises OnError and returns false.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CalvoLin.Core;
using NLog;

namespace CalvoLin.POS.SpeedLine
{
    /// <summary>
    /// Sends the order, as the back end renders it for SpeedLine, to the SpeedLine external source
    /// port; the order id in the reply becomes the order's PosId.
    /// </summary>
    public class SpeedLineOrderCreator : IOrderCreator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<OrderCreationEventArgs> OnError;
        public event EventHandler<OrderCreationEventArgs> OnMessage;

        /// <summary>
        /// This must be assigned before ProcessOrder, which passes it to SendData unchanged.
        /// </summary>
        public SpeedLineSettings Settings { get; set; }

        public bool ProcessOrder(Order order)
        {
            try
            {
                var xml = OrderCreatorUtilities.GetOrderData(order, CalvoLin.POS.Settings.Instance.GetSecret(order.RestaurantId));
                var response = SpeedLineCommon.SendData(Settings, xml);
                if (string.IsNullOrWhiteSpace(response))
                {
                    Error("SpeedLine did not answer order " + order.Id);
                    return false;
                }

                // OrderID is found at any depth, including the root element itself. A reply that
                // is not XML throws, which the catch below handles.
                var orderId = XElement.Parse(response).DescendantsAndSelf("OrderID").FirstOrDefault();
                if (orderId == null || string.IsNullOrWhiteSpace(orderId.Value))
                {
                    Error("SpeedLine refused order " + order.Id + ": " + response);
                    return false;
                }

                // PosId changes only on success; for example, an OrderID of " 57 " is stored as
                // "57".
                order.PosId = orderId.Value.Trim();
                if (OnMessage != null)
                    OnMessage(this, new OrderCreationEventArgs("Order " + order.Id + " sent to SpeedLine as " + order.PosId));
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error sending order " + order.Id + " to SpeedLine", ex);
                Error("Error sending order " + order.Id + " to SpeedLine: " + ex.Message);
                return false;
            }
        }

        private void Error(string message)
        {
            if (OnError != null)
                OnError(this, new OrderCreationEventArgs(message));
        }
    }
}
