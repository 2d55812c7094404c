/*
 * One background thread asks the back end for queue credentials, then long-polls the queue and
 * raises OnFoundOrder per message. Receipt handles are kept by order id until
 * MarkOrderAsProcessed, possibly on another thread, deletes the message. Errors go out through
 * OnMessage and lead to a reconnect after a pause.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Amazon.Runtime;
using Amazon.SQS;
using Amazon.SQS.Model;
using Newtonsoft.Json.Linq;
using NLog;

namespace CalvoLin.Core
{
    /// <summary>
    /// Receives the restaurant's orders from the SQS queue the back end assigns to this device. Each
    /// message is one order; it is deleted when the order is marked processed, so an order that is
    /// not processed arrives again once its message becomes visible again.
    /// </summary>
    public class SqsOrderFetcher
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<OrderEventArgs> OnFoundOrder;
        public event EventHandler<OrderCreationEventArgs> OnMessage;

        private string restaurantId, secretKey, orderType, deviceId;
        /// <summary>
        /// Volatile so the loop thread sees StopProcessing's write without a lock; the loop ends
        /// after its current receive.
        /// </summary>
        private volatile bool running;
        private Thread thread;
        private AmazonSQSClient client;
        private string queueUrl;
        /// <summary>
        /// Order id to receipt handle; locked on itself because the loop thread writes it while
        /// MarkOrderAsProcessed reads and removes entries.
        /// </summary>
        private Dictionary<string, string> receiptHandles = new Dictionary<string, string>();

        public SqsOrderFetcher(string restaurantId, string secret, string orderType, string deviceId)
        {
            this.restaurantId = restaurantId;
            this.secretKey = secret;
            this.orderType = orderType;
            this.deviceId = deviceId;
        }

        public void StartProcessing()
        {
            // A second call while running starts no second thread.
            if (running)
                return;
            running = true;
            thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "SqsOrderFetcher " + restaurantId };
            thread.Start();
        }

        public void StopProcessing()
        {
            running = false;
        }

        /// <summary>
        /// Completes the order at the back end, then removes its message from the queue.
        /// </summary>
        public void MarkOrderAsProcessed(string orderId)
        {
            // Kept as the logged text when the download throws before an answer arrives.
            string data = "Unable to reach server.";
            try
            {
                using (var webClient = new WebClient())
                {
                    data = webClient.DownloadString(SecurityHelper.GetUrlBase() + "api/restaurants/" + restaurantId + "/orders/" + orderId + "/complete?secret=" + secretKey + "&type=" + orderType);
                }
                // On any answer but "Success" the message stays queued, so the order arrives again
                // after its visibility timeout.
                if (data != "Success")
                {
                    Report("Error marking order " + orderId + " as processed: " + data);
                    return;
                }
                string receiptHandle;
                lock (receiptHandles)
                {
                    // An id with no handle, such as one already marked, leaves receiptHandle null
                    // and sends no delete.
                    if (receiptHandles.TryGetValue(orderId, out receiptHandle))
                        receiptHandles.Remove(orderId);
                }
                if (receiptHandle != null && client != null)
                    client.DeleteMessage(new DeleteMessageRequest(queueUrl, receiptHandle));
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error marking order as processed: " + data, ex);
                Report("Error marking order " + orderId + " as processed: " + ex.Message);
            }
        }

        private void Connect()
        {
            using (var webClient = new WebClient())
            {
                var url = SecurityHelper.GetUrlBase() + "api/pos/queue/" + restaurantId + "?secret=" + secretKey + "&type=" + orderType + "&device=" + deviceId;
                var data = webClient.DownloadString(url);
                // Throwing here sends ReceiveLoop to its retry path.
                if (data == "Invalid API Secret")
                    throw new ArgumentException("Invalid API Secret");
                var queue = JObject.Parse(data);
                queueUrl = (string)queue["queue_url"];
                var uri = new Uri(queueUrl);
                var config = new AmazonSQSConfig()
                {
                    ServiceURL = uri.GetLeftPart(UriPartial.Authority),
                    AuthenticationRegion = (string)queue["region"]
                };
                client = new AmazonSQSClient(new BasicAWSCredentials((string)queue["access_key"], (string)queue["secret_key"]), config);
            }
            Report("Connected");
        }

        private void ReceiveLoop()
        {
            // After an error the last client stays, so orders marked meanwhile still delete their messages.
            var connected = false;
            while (running)
            {
                try
                {
                    if (!connected)
                        Connect();
                    connected = true;
                    // Waits up to 20 seconds for messages and takes at most 10 per call, so an
                    // idle loop makes about three calls a minute.
                    var response = client.ReceiveMessage(new ReceiveMessageRequest(queueUrl) { WaitTimeSeconds = 20, MaxNumberOfMessages = 10 });
                    foreach (var message in response.Messages)
                    {
                        // Unhandled messages from this batch stay queued and arrive again later.
                        if (!running)
                            return;
                        var order = OrderFetcher.MaterializeOrder(JToken.Parse(message.Body));
                        // Stored before the event fires, so a handler that marks the order at once
                        // finds its handle; a redelivery overwrites the older handle.
                        lock (receiptHandles)
                            receiptHandles[order.Id] = message.ReceiptHandle;
                        if (OnFoundOrder != null)
                            OnFoundOrder(this, new OrderEventArgs(order));
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error receiving orders", ex);
                    Report("Disconnected: " + ex.Message);
                    connected = false;
                    // Five seconds between reconnect attempts keep a failing back end from being
                    // polled in a tight loop.
                    Thread.Sleep(5000);
                }
            }
        }

        private void Report(string message)
        {
            if (OnMessage != null)
                OnMessage(this, new OrderCreationEventArgs(message));
        }
    }
}
