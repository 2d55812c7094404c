/*
 * Renders an order with its restaurant's secret and writes it uncleaned as <order id>.xml into the
 * restaurant's orders folder. For a confirming POS type with a confirm folder, it then polls that
 * folder every half second for up to two minutes and uploads the first matching file's text as the
 * confirmation. A failed write returns false. Once written, the result is true whether the
 * confirmation is uploaded, fails to upload or never arrives; problems surface only through
 * OnError.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CalvoLin.Core;
using CalvoLin.POS.FileWriter;
using NLog;

namespace CalvoLin.POS.POSitouch
{
    /// <summary>
    /// Writes the order as the back end renders it into the restaurant's orders folder. Where the
    /// POS type confirms, it then waits for the POS's confirmation file for that order
    /// (&lt;order id&gt;.* in the confirm folder) and sends it to the back end.
    /// </summary>
    public class PositouchOrderCreator : IOrderCreator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<OrderCreationEventArgs> OnError;
        public event EventHandler<OrderCreationEventArgs> OnMessage;

        public PositouchSettings Settings { get; set; }

        private static readonly TimeSpan confirmTimeout = TimeSpan.FromMinutes(2);

        public bool ProcessOrder(Order order)
        {
            var settings = CalvoLin.POS.Settings.Instance;
            var secret = settings.GetSecret(order.RestaurantId);
            // This is resolved before writing; a blank result later skips the wait altogether.
            var confirmPath = FileOrderWriter.RestaurantFolder(order.RestaurantId, s => s.ConfirmPath, settings.ConfirmPath);

            try
            {
                var data = OrderCreatorUtilities.GetOrderData(order, secret);
                var path = Path.Combine(FileOrderWriter.RestaurantFolder(order.RestaurantId, s => s.OrdersPath, settings.OrdersPath), order.Id + ".xml");
                File.WriteAllText(path, data);
                Message("Order " + order.Id + " written to " + path);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error writing order " + order.Id, ex);
                Error("Error writing order " + order.Id + ": " + ex.Message);
                return false;
            }

            if (!settings.IsConfirmPosType || string.IsNullOrWhiteSpace(confirmPath))
                return true;

            // The deadline uses wall-clock time, and the loop blocks the calling thread for up to
            // the whole timeout.
            var deadline = DateTime.Now + confirmTimeout;
            while (DateTime.Now < deadline)
            {
                // Any extension matches; for order 123, both 123.txt and 123.xml would. A missing
                // folder counts as no file yet. When several files match, only the first one
                // returned is used.
                var confirmation = Directory.Exists(confirmPath) ? Directory.GetFiles(confirmPath, order.Id + ".*").FirstOrDefault() : null;
                if (confirmation != null)
                {
                    try
                    {
                        OrderCreatorUtilities.UploadConfirmationData(order, secret, File.ReadAllText(confirmation));
                        // The file is deleted only after a successful upload, so a failed upload
                        // leaves it in place. The method still returns true and does not retry.
                        File.Delete(confirmation);
                        Message("Order " + order.Id + " confirmed by the POS");
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Error sending the confirmation of order " + order.Id, ex);
                        Error("Error sending the confirmation of order " + order.Id + ": " + ex.Message);
                    }
                    return true;
                }
                Thread.Sleep(500);
            }

            Error("The POS did not confirm order " + order.Id);
            return true;
        }

        private void Error(string message)
        {
            if (OnError != null)
                OnError(this, new OrderCreationEventArgs(message));
        }

        private void Message(string message)
        {
            if (OnMessage != null)
                OnMessage(this, new OrderCreationEventArgs(message));
        }
    }
}
