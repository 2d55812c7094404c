/*
 * Reports order data back to the web API over HTTP POST and retries each request when the network
 * fails. SetPosId sends the POS-side ID for an order, and UpdateStatus sends a tracking status.
 * Both build a URL from SecurityHelper's base, the order ID and the restaurant's secret from
 * Settings, then loop until the upload succeeds or the retry limit is reached.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using NLog;
using CalvoLin.Core;
namespace CalvoLin.POS
{
    public class CommonDataUpdater
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

      

        public static void SetPosId(Order order,string posId)
        {
            using (var client = new WebClient())
            {
                var orderId = order.Id;
                var secret = Settings.Instance.GetSecret(order.RestaurantId);
                var url = String.Format(SecurityHelper.GetUrlBase() + "api/pos/set_id/{0}?secret={1}", orderId, secret);
                // Only WebException is retried. Starting from zero with the test attempts > 25
                // gives 27 tries and 26 pauses of 300 ms (about 7.8 s) before the last exception
                // is rethrown to the caller.
                var attempts = 0;
                while (true)
                {
                    try
                    {
                        // UploadValues posts pos_id as a form-encoded field, so no content type
                        // header is set here, unlike UpdateStatus.
                        client.UploadValues(new Uri(url),new NameValueCollection() {{"pos_id", posId}});
                        return;
                    }
                    catch (WebException x)
                    {
                        logger.ErrorException("Error uploading POS ID",x);
                        if (attempts > 25)
                            throw;
                        attempts++;
                        Thread.Sleep(300);
                    }
                }
            }

        }

        private void UpdateStatus(Order order, string newStatus)
        {
            using (var client = new WebClient())
            {
                var orderId = order.Id;
                var secret = Settings.Instance.GetSecret(order.RestaurantId);
                var data = "status=" + newStatus;
                var url = SecurityHelper.GetUrlBase() + "api/orders/track/" + orderId + "?secret=" + secret;
                // The body is sent as a raw string, so this header is what tells the server to
                // parse it as form data.
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                var attempts = 0;
                while (true)
                {
                    try
                    {
                        client.UploadString(new Uri(url), data);
                        return;
                    }
                    catch (WebException x)
                    {
                        logger.ErrorException("Error updating order status", x);
                        if (attempts > 25)
                            throw;
                        attempts++;
                        Thread.Sleep(300);
                    }
                }
            }
        }
    }
}
