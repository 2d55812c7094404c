/*
 * Polls a web API every six seconds for one restaurant's pending orders and raises an event for
 * each order it finds; callers then report each handled order back as complete. A Windows Forms
 * timer drives the polling, so ticks and all event handlers run on the UI thread. Each poll or
 * mark request creates and disposes its own WebClient. Both request URLs are built from the
 * restaurant id, key and order type set in the constructor. Failures are logged and reported
 * through events rather than thrown to the caller.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace CalvoLin.Core
{
    public class ShortPollOrderFetcher : IDisposable
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public event EventHandler<OrderEventArgs> OnFoundOrder;
        public event EventHandler<OrderEventArgs> OnMarkError;
        public event EventHandler<OrderCreationEventArgs> OnOrderFetchError;

        private string restaurantId, secretKey, orderType;

        /// <summary>
        /// A Forms timer raises Tick through the message loop, so a poll never overlaps another on
        /// the same thread.
        /// </summary>
        private Timer timer = new Timer();

        /// <summary>
        /// If orderType is null, string concatenation turns it into an empty type value in both
        /// URLs.
        /// </summary>
        public ShortPollOrderFetcher(string restaurantId, string secretKey, string orderType = null)
        {
            this.restaurantId = restaurantId;
            this.secretKey = secretKey;
            this.orderType = orderType;

            // The interval is in milliseconds, so 6000 is six seconds; the first poll comes one
            // interval after StartProcessing, not at once.
            timer.Interval = 6000;
            timer.Tick += new EventHandler(ProcessOrders);
        }

        public void StartProcessing()
        {
            timer.Start();
        }

        public void StopProcessing()
        {
            timer.Stop();
        }

        public void MarkOrderAsProcessed(string orderId)
        {
            System.Net.WebClient client = new System.Net.WebClient();

            string result = "Unable to reach server.";
            try
            {
                result = client.DownloadString("https://www.orderhub.example/api/restaurants/" + restaurantId + "/orders/" + orderId + "/complete?" +
                    "token=" + secretKey + "&type=" + orderType);

                // Only the exact reply "Success" counts; any other reply reports an error without
                // logging, and with no handler attached it is ignored.
                if (result != "Success" && OnMarkError != null)
                {
                    OnMarkError(this, new OrderEventArgs(new Order { Id = orderId }));
                }

            }
            catch (Exception e)
            {
                // If the request itself threw, result still holds its initial text, not a server
                // reply; the order stays unmarked, so it is reported as a failed mark.
                logger.ErrorException("Error marking order " + orderId + ": " + result, e);
                if (OnMarkError != null)
                {
                    OnMarkError(this, new OrderEventArgs(new Order { Id = orderId }));
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        private void ProcessOrders(Object sender, EventArgs e)
        {
            System.Net.WebClient client = new System.Net.WebClient();

            string result = "Unable to fetch order";
            try
            {
                result = client.DownloadString("https://www.orderhub.example/api/restaurants/" + restaurantId + "/orders/pending?" +
                    "token=" + secretKey + "&type=" + orderType);

                // This reply is plain text rather than order data, so throwing sends it to the
                // catch and to the fetch error event instead of the parser.
                if (result == "Invalid API Secret")
                    throw new ArgumentException("Invalid API Secret");

                var orders = OrderFetcher.MaterializeOrders(result);

                // Orders go out in list order; if a handler throws, the rest of this poll's orders
                // are skipped and the fetch error event fires.
                foreach (Order order in orders)
                {
                    if (OnFoundOrder != null)
                    {
                        OnFoundOrder(this, new OrderEventArgs(order));
                    }
                }

            }
            catch (Exception ex)
            {
                // The result holds the raw reply if the download worked, otherwise its initial
                // text.
                logger.ErrorException("Error fetching orders.  Raw data: " + result, ex);
                if (OnOrderFetchError != null)
                {
                    OnOrderFetchError(this, new OrderCreationEventArgs("Error fetching orders: " + result));
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Stops the timer, detaches it from ProcessOrders and disposes it.
        /// </summary>
        public void Dispose()
        {
            this.StopProcessing();
            timer.Tick -= ProcessOrders;
            timer.Dispose();
        }
    }
}
