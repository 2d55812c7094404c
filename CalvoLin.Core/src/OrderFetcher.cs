/*
 * Polls a server for pending restaurant orders and turns each JSON order into an Order that is
 * handed to subscribers. The constructor creates one of two timers: a Windows Forms timer that
 * ticks on the UI thread, or a System.Timers timer for use without a UI. Once StartProcessing
 * runs, either timer calls ProcessOrders every 60 seconds. ProcessOrders downloads the pending
 * list, parses it through MaterializeOrders and MaterializeOrder, and raises OnFoundOrder for each
 * order or OnOrderFetchError on any failure. Callers confirm handled orders with
 * MarkOrderAsProcessed, and Dispose stops and releases whichever timer exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using NLog;

namespace CalvoLin.Core
{
    public class OrderFetcher : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised once per parsed order on every poll. Handlers run on the polling thread: the UI
        /// thread for the Forms timer, or a thread-pool thread for the service timer.
        /// </summary>
        public event EventHandler<OrderEventArgs> OnFoundOrder;
        public event EventHandler<OrderEventArgs> OnMarkError;
        /// <summary>
        /// Carries a message built from the raw reply text, or from the placeholder text when the
        /// download itself threw.
        /// </summary>
        public event EventHandler<OrderCreationEventArgs> OnOrderFetchError;

        private string restaurantId;
        private string secretKey;
        /// <summary>
        /// Sent as the type query parameter on both the pending-orders and complete requests; it
        /// defaults to "pos".
        /// </summary>
        private string orderType;
        /// <summary>
        /// Only one of these two timers is created, depending on useUiThread, and the other stays
        /// null, so every use checks both.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Timers.Timer serviceTimer;

        /// <summary>
        /// StartProcessing is the only code in this class that changes it. Each set raises
        /// PropertyChanged, so bound UI updates.
        /// </summary>
        private string connectionStatus = "Disconnected";
        public string ConnectionStatus
        {
            get { return connectionStatus; }
            set { connectionStatus = value; NotifyPropertyChanged("ConnectionStatus"); }
        }

        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// With useUiThread true the Forms timer is used, and its Tick fires only on a thread with
        /// a message loop. With false the thread-pool timer is used instead. Both intervals are
        /// 60000 ms, or one minute.
        /// </summary>
        public OrderFetcher(string restaurantId, string secretKey, string orderType = "pos", bool useUiThread = true)
        {
            this.restaurantId = restaurantId;
            this.secretKey = secretKey;
            this.orderType = orderType;

            if (useUiThread)
            {
                timer = new Timer() { Interval = 60000 };
                timer.Tick += CheckConnection;
            }
            else
            {
                serviceTimer = new System.Timers.Timer(60000);
                // The lambda ignores sender and args and runs one poll.
                serviceTimer.Elapsed += (object sender, System.Timers.ElapsedEventArgs args) => ProcessOrders();
            }
        }

        void CheckConnection(object sender, EventArgs e)
        {
            ProcessOrders();
        }

        /// <summary>
        /// Polls once right away, so the first orders arrive without a one-minute wait. The status
        /// is set before that poll, so it reads Connected whatever the poll returns.
        /// </summary>
        public void StartProcessing()
        {
            if (timer != null)
            {
                timer.Start();
            }
            if (serviceTimer != null)
            {
                serviceTimer.Start();
            }
            ConnectionStatus = "Connected";
            ProcessOrders();
        }

        /// <summary>
        /// Leaves ConnectionStatus as it is. Starting again later with StartProcessing resumes the
        /// same timer.
        /// </summary>
        public void StopProcessing()
        {
            if (timer != null)
            {
                timer.Stop();
            }
            if (serviceTimer != null)
            {
                serviceTimer.Stop();
            }
        }

        /// <summary>
        /// Any reply other than exactly "Success", or a request that throws, raises OnMarkError
        /// with an Order that carries only the Id.
        /// </summary>
        public void MarkOrderAsProcessed(string orderId)
        {
            var client = new WebClient();
            // The placeholder stays in data when DownloadString throws, so the log line still has
            // text after the order id.
            string data = "Unable to reach server.";
            try
            {
                // The path is api/restaurants/{restaurantId}/orders/{orderId}/complete, with
                // secret and type passed as query parameters.
                data = client.DownloadString(SecurityHelper.GetUrlBase() + "api/restaurants/" + restaurantId + "/orders/" + orderId + "/complete?secret=" + secretKey + "&type=" + orderType);
                if (data != "Success")
                {
                    if (OnMarkError != null)
                    {
                        this.OnMarkError(this, new OrderEventArgs(new Order() { Id = orderId }));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error marking order " + orderId + ": " + data, ex);
                if (OnMarkError != null)
                {
                    this.OnMarkError(this, new OrderEventArgs(new Order() { Id = orderId }));
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Runs from either timer and from StartProcessing. MaterializeOrders parses the whole
        /// reply before any OnFoundOrder fires, so one malformed order means no order of that batch
        /// is raised. An exception thrown inside a handler lands in the same catch and skips the
        /// remaining orders.
        /// </summary>
        private void ProcessOrders()
        {
            var client = new WebClient();
            var data = "Unable to fetch order";
            try
            {
                data = client.DownloadString(SecurityHelper.GetUrlBase() + "api/restaurants/" + restaurantId + "/orders/pending?secret=" + secretKey + "&type=" + orderType);
                // The server answers a bad secret with this plain text rather than JSON. Throwing
                // here sends it to OnOrderFetchError with that text as the message, instead of a
                // JSON parse error.
                if (data == "Invalid API Secret")
                    throw new ArgumentException("Invalid API Secret");
                var orders = MaterializeOrders(data);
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
                logger.ErrorException("Error fetching orders.  Raw data: " + data, ex);
                if (this.OnOrderFetchError != null)
                {
                    // The message holds the raw reply, or "Unable to fetch order" when the
                    // download threw.
                    this.OnOrderFetchError(this, new OrderCreationEventArgs("Error fetching orders: " + data));
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// StopProcessing runs before each timer is disposed. Only the timer the constructor
        /// created is non-null.
        /// </summary>
        public void Dispose()
        {
            StopProcessing();
            if (timer != null)
                timer.Dispose();
            if (serviceTimer != null)
                serviceTimer.Dispose();
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Expects a JSON object whose "orders" property is an array, and keeps the array order. If
        /// orders is missing, SelectToken returns null and the foreach throws.
        /// </summary>
        public static List<Order> MaterializeOrders(string orderData)
        {
            var orders = JObject.Parse(orderData).SelectToken("orders");
            var newOrders = new List<Order>();
            foreach (var o in orders)
            {
                var newOrder = MaterializeOrder(o);
                newOrders.Add(newOrder);
            }
            return newOrders;
        }

        /// <summary>
        /// Sends type=unconfirmed instead of an instance's order type and takes its credentials as
        /// arguments, so no OrderFetcher is needed. The Select is deferred: each enumeration builds
        /// fresh Order objects from the already parsed JSON, and a bad order throws only during
        /// enumeration, not inside this call.
        /// </summary>
        public static IEnumerable<Order> GetPendingOrders(string restaurantId, string secret)
        {
            var urlRequest = string.Format(SecurityHelper.GetUrlBase() + "api/restaurants/{0}/orders/pending?secret={1}&type=unconfirmed", restaurantId, secret);
            using (var webClient = new System.Net.WebClient())
            {
                string json = webClient.DownloadString(urlRequest);
                JToken orders = JObject.Parse(json).SelectToken("orders");
                
                return orders.Select(o => MaterializeOrder(o));
            }
        }

        /// <summary>
        /// A missing token or a blank string gives 0. Numeric strings are parsed with the invariant
        /// culture, as option prices are with en-US, so "2.50" is 2.50 on every machine.
        /// </summary>
        static decimal GetDecimalSafe(JToken token)
        {
            if (token == null)
                return 0;

            else if (token.Type == JTokenType.String)
            {
                if (String.IsNullOrWhiteSpace((string)token))
                    return 0;
                return Convert.ToDecimal((string)token, CultureInfo.InvariantCulture);
            }
            else
                return (decimal)token;
        }

        /// <summary>
        /// Fields read with plain casts throw when absent: subtotal, total_amount, due_timestamp,
        /// each item's price, total_price and options, and each reward's amount,
        /// quantity_discounted and unit_discount. The items array must be present too. Fees, tax
        /// and tip go through GetDecimalSafe, and the optional flags default to false or 0 when
        /// missing.
        /// </summary>
        public static Order MaterializeOrder(JToken o)
        {
            var newOrder = new Order();
            newOrder.RestaurantId = (string)o.SelectToken("restaurant");
            newOrder.Id = (string)o.SelectToken("id");
            newOrder.Subtotal = (decimal)o.SelectToken("subtotal");
            newOrder.CustomerAddress = (string)o.SelectToken("customer_address");
            newOrder.AddressLine1 = (string)o.SelectToken("address");
            newOrder.AddressLine2 = (string)o.SelectToken("address2");
            newOrder.CustomerName = (string)o.SelectToken("customer_name");
            newOrder.CustomerPhone = (string)o.SelectToken("customer_phone");
            newOrder.StreetNumber = (string)o.SelectToken("location.house");
            newOrder.StreetName = (string)o.SelectToken("location.street");
            newOrder.City = (string)o.SelectToken("location.city");
            newOrder.State = (string)o.SelectToken("location.statecode");
            newOrder.User = (string)o.SelectToken("u");
            newOrder.ZipCode = (string)o.SelectToken("zip");
            newOrder.DeliveryFee = GetDecimalSafe(o.SelectToken("delivery_fee"));
            newOrder.OrderFee = GetDecimalSafe(o.SelectToken("fee"));
            newOrder.Tax = GetDecimalSafe(o.SelectToken("tax"));
            newOrder.Tip = GetDecimalSafe(o.SelectToken("tip"));
            newOrder.Total = (decimal)o.SelectToken("total_amount");
            newOrder.Type = (string)o.SelectToken("type");
            newOrder.Paid = (string)o.SelectToken("paid");
            newOrder.ETA = (string)o.SelectToken("eta");
            newOrder.OrderDate = (string)o.SelectToken("order_date");
            newOrder.CardInfo = o.SelectToken("card");
            newOrder.CouponInfo = o.SelectToken("active_coupons");
            newOrder.TaxInfo = o.SelectToken("active_taxes");
            newOrder.RewardInfo = o.SelectToken("all_rewards");
            // A missing, empty or whitespace all_fields becomes an empty string rather than null,
            // and so does pos_check_info_lines below.
            newOrder.Fields = String.IsNullOrWhiteSpace((string)o.SelectToken("all_fields")) ? "" : (string)o.SelectToken("all_fields");
            newOrder.PosCheckInfoLines = String.IsNullOrWhiteSpace((string)o.SelectToken("pos_check_info_lines")) ? "" : (string)o.SelectToken("pos_check_info_lines");
            // Only presence counts: any pending_capture value, even false, makes this true.
            newOrder.PendingCapture = o.SelectToken("pending_capture") != null;
            newOrder.SignatureMessage = (string)o.SelectToken("signature_message");
            newOrder.ShortId = o.SelectToken("short_id") != null ? (int)o.SelectToken("short_id") : 0;
            // Default of 30, which the guarded time lookup below overwrites when it can.
            newOrder.PrepTime = 30;
            newOrder.DueTimestamp = (int) o.SelectToken("due_timestamp");
            newOrder.IsFraudRisk = o.SelectToken("fraud_risk") != null ? (bool) o.SelectToken("fraud_risk") : false;
            newOrder.IsTest = o.SelectToken("test") != null ? (bool) o.SelectToken("test") : false;
            newOrder.DeliveryType = o.SelectToken("delivery_type") != null ? (string)o.SelectToken("delivery_type") : null;
            newOrder.CourseInfo = o.SelectToken("courses") != null ? o.SelectToken("courses") : null;
            newOrder.DineIn = o.SelectToken("dine_in") != null ? (bool) o.SelectToken("dine_in") : false;
            newOrder.IsDineInFinal = o.SelectToken("di_final") != null ? (bool) o.SelectToken("di_final") : false;
            
            // GiftCardAmount keeps the Order default when payments.gc is absent.
            var gcToken = o.SelectToken("payments.gc");
            if (gcToken != null)
                newOrder.GiftCardAmount = (decimal)gcToken;

            var checkInfo = o.SelectToken("check_info_lines");
            if (checkInfo != null)
            {
                // Each line is cast to a string, so a JSON null element becomes a null entry.
                newOrder.CheckInfoLines = checkInfo.Select(l => (string)l).ToList();
            }
            try
            {
                // A missing time gives 30. A time that cannot convert to int, such as "abc",
                // throws, the catch swallows it, and PrepTime keeps 30.
                newOrder.PrepTime = o.SelectToken("time") != null ? (int)o.SelectToken("time") : 30;
            }
            catch (Exception)
            {
            }

            newOrder.DisplayType = o.SelectToken("display_type") != null ? (string) o.SelectToken("display_type") : newOrder.Type;
            // A present but blank display_type also falls back, so "" or " " gives Type.
            if (String.IsNullOrWhiteSpace(newOrder.DisplayType))
                newOrder.DisplayType = newOrder.Type;

            if (o.SelectToken("submitted") != null)
            {
                // submitted holds Unix seconds counted from the UTC epoch; for example, 3600 lands
                // one hour after it. The result is then converted to the machine's local time.
                DateTime submitted = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                submitted = submitted.AddSeconds((long)o.SelectToken("submitted"));
                newOrder.Submitted = submitted.ToLocalTime();
            }

            List<OrderItem> itemsList = new List<OrderItem>();
            foreach (var oi in o.SelectToken("items"))
            {
                OrderItem newOI = new OrderItem();
                newOI.MenuItemId = (string)oi.SelectToken("menuitem");
                newOI.Name = (string)oi.SelectToken("name");
                // quantity is read as a string, so the JSON number 2 and the string "2" both give
                // 2. A missing quantity gives a null string, which Convert.ToInt32 turns into 0.
                newOI.Quantity = Convert.ToInt32((string)oi.SelectToken("quantity"));
                newOI.PosId = (string)oi.SelectToken("pos");
                newOI.Size = (string)oi.SelectToken("size");
                newOI.BasePrice = (decimal)oi.SelectToken("price");
                newOI.TotalPrice = (decimal)oi.SelectToken("total_price");
                newOI.Notes = String.IsNullOrWhiteSpace((string)oi.SelectToken("notes")) ? "" : (string)oi.SelectToken("notes");

                var optionsList = new List<ItemOption>();

                foreach (var option in oi.SelectToken("options"))
                {
                    // A blank or missing option price becomes "0" before parsing, so it yields 0
                    // rather than a parse error.
                    var culture = new CultureInfo("en-US");
                    var price = !String.IsNullOrWhiteSpace((string)option.SelectToken("price")) ? (string)option.SelectToken("price") : "0";

                    ItemOption newOption = new ItemOption();
                    newOption.Name = (string)option.SelectToken("name");
                    newOption.Price = Convert.ToDecimal(price, culture);
                    newOption.PosId = (string)option.SelectToken("pos");
                    var quantityToken = option.SelectToken("quantity");
                    // Only a JSON integer counts: a quoted "2" or a missing quantity gives 1.
                    newOption.Quantity = quantityToken != null && quantityToken.Type == JTokenType.Integer ? (int)quantityToken : 1;
                    newOption.GroupName = (string)option.SelectToken("group_name");
                    newOption.PizzaPortion = (string)option.SelectToken("pizza");
                    optionsList.Add(newOption);
                }

                newOI.Options = optionsList;

                // Rewards are optional per item. When they are absent, ItemRewards stays null,
                // because the OrderItem constructor sets only Options.
                if (oi.SelectToken("rewards") != null)
                {
                    var rewards = new List<OrderItemReward>();
                    foreach (var reward in oi.SelectToken("rewards"))
                    {
                        var newReward = new OrderItemReward();
                        newReward.OrderedItemId = (string)reward.SelectToken("ordered_item_id");
                        newReward.Amount = (decimal)reward.SelectToken("amount");
                        newReward.QuantityDiscounted = (int)reward.SelectToken("quantity_discounted");
                        newReward.UnitDiscount = (decimal)reward.SelectToken("unit_discount");
                        newReward.Id = (string)reward.SelectToken("id");
                        newReward.Name = (string)reward.SelectToken("name");
                        newReward.Key = (string)reward.SelectToken("key");
                        newReward.PosId = (string)reward.SelectToken("pos_id");
                        rewards.Add(newReward);
                    }
                    newOI.ItemRewards = rewards;
                }

                itemsList.Add(newOI);
            }

            newOrder.Items = itemsList;
            return newOrder;
        }
    }
}
