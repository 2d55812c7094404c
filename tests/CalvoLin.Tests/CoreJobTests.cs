/*
 * Runs the order fetchers, the order-data helpers and the menu uploader against the shared
 * OrderHub, which answers back-end and SQS calls at OrderHub.Url and records what it receives in
 * files read back through hub.Read and hub.Files. Restaurant r1 already has two pending orders,
 * 1001 and 1002, and the tests rely on them; orders the tests create go to r2 or r3 through
 * hub.Post. Each test drives the class under test and then checks the events it raised and what
 * the hub recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Amazon.Runtime;
using Amazon.SQS;
using Amazon.SQS.Model;
using CalvoLin.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvoLin.Tests
{
    /// <summary>
    /// xUnit hands the same OrderHub to every class in the "orderhub" collection and does not run
    /// those classes in parallel, so orders and recorded files from one test can still be there in
    /// the next.
    /// </summary>
    [Collection("orderhub")]
    public class CoreJobTests
    {
        private readonly OrderHub hub;

        public CoreJobTests(OrderHub hub)
        {
            this.hub = hub;
        }

        /// <summary>
        /// The ids are sorted before comparing, so the order in which the events arrive does not
        /// matter. The assertions run only after the using block has disposed the fetcher, so every
        /// pending r1 order must have been raised by then.
        /// </summary>
        [Fact]
        public void OrderFetcherOnTheServiceTimerRaisesEachPendingOrder()
        {
            // A ConcurrentQueue is used because the handler may be called off the test thread.
            var found = new ConcurrentQueue<Order>();
            using (var fetcher = new OrderFetcher("r1", "secret1", "pos", false))
            {
                fetcher.OnFoundOrder += (s, e) => found.Enqueue(e.Order);
                fetcher.StartProcessing();
            }
            Assert.Equal(new[] { "1001", "1002" }, found.Select(o => o.Id).OrderBy(i => i));
            var order = found.First(o => o.Id == "1001");
            Assert.Equal("Ada Lovelace", order.CustomerName);
            Assert.Equal(29.60m, order.Total);
            Assert.Equal("visa", order.CardType);
            Assert.Equal(2, order.Items.Count);
            Assert.Equal("Large Pizza", order.Items[0].DisplayName);
        }

        [Fact]
        public void OrderFetcherOnTheWindowsFormsTimerRaisesOrdersOnTheMessageLoop()
        {
            var found = new List<string>();
            // With the two-argument constructor, the fetcher is expected to raise OnFoundOrder on
            // the thread that runs the Windows Forms message loop. This thread is made STA for
            // that loop.
            var thread = new Thread(() =>
            {
                var fetcher = new OrderFetcher("r1", "secret1");
                var loopThread = Thread.CurrentThread;
                fetcher.OnFoundOrder += (s, e) =>
                {
                    Assert.Same(loopThread, Thread.CurrentThread);
                    found.Add(e.Order.Id);
                };
                // The timer's first tick runs inside Application.Run, so StartProcessing is called
                // from the loop thread. ExitThread then ends the loop, and Run returns.
                var start = new System.Windows.Forms.Timer() { Interval = 10 };
                start.Tick += (s, e) => { start.Stop(); fetcher.StartProcessing(); Application.ExitThread(); };
                start.Start();
                Application.Run();
                fetcher.StopProcessing();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The 60-second Join turns a loop that never ends into a failure instead of a hang.
            // found is a plain list because only the loop thread adds to it, and the test reads it
            // only after Join.
            Assert.True(thread.Join(60000));
            Assert.Contains("1001", found);
        }

        [Fact]
        public void MarkingAndFetchingReportTheBackEndsAnswers()
        {
            hub.Post("stub/orders/r2", OrderHub.NewOrder("2001"));
            var fetcher = new OrderFetcher("r2", "secret1", "pos", false);
            var markErrors = new List<string>();
            var fetchErrors = new List<string>();
            fetcher.OnMarkError += (s, e) => markErrors.Add(e.Order.Id);
            fetcher.OnOrderFetchError += (s, e) => fetchErrors.Add(e.Message);

            // The Empty check right after this call expects MarkOrderAsProcessed to report any
            // error before it returns. The hub's record for 2001 carries the restaurant id and the
            // type given to the constructor.
            fetcher.MarkOrderAsProcessed("2001");
            Assert.Empty(markErrors);
            Assert.Contains("r2 type=pos", hub.Read("completes", "2001"));

            // An id the hub does not know raises OnMarkError, and the event's Order carries that
            // id.
            fetcher.MarkOrderAsProcessed("no-such-order");
            Assert.Equal(new[] { "no-such-order" }, markErrors);

            // The first fetcher was never started, so the one fetch error expected below comes
            // from this fetcher's single start and stop. It is the hub's message with "Error
            // fetching orders: " in front.
            var wrongSecret = new OrderFetcher("r2", "wrong", "pos", false);
            wrongSecret.OnOrderFetchError += (s, e) => fetchErrors.Add(e.Message);
            wrongSecret.StartProcessing();
            wrongSecret.StopProcessing();
            Assert.Equal(new[] { "Error fetching orders: Invalid API Secret" }, fetchErrors);
        }

        [Fact]
        public void GetPendingOrdersMaterializesEveryOrder()
        {
            // The list is indexed, so the two r1 orders are expected in a fixed order. The first
            // holds nested options, an item reward and a coupon; the second is an advance order
            // with its due time.
            var orders = OrderFetcher.GetPendingOrders("r1", "secret1").ToList();
            Assert.Equal(2, orders.Count);
            var first = orders[0];
            Assert.Equal(2, first.Items[0].Options.Count());
            Assert.Equal("loyal", first.Items[0].ItemRewards.Single().Key);
            Assert.Equal("SAVE5", first.CouponCode);
            Assert.True(orders[1].IsAdvanceOrder);
            Assert.Equal(1893456000, orders[1].DueTimestamp);
        }

        [Fact]
        public void OrderDataAndConfirmationsGoThroughTheBackEnd()
        {
            var order = OrderFetcher.GetPendingOrders("r1", "secret1").First(o => o.Id == "1002");
            // The value holds a space and an ampersand. The request line must show them escaped,
            // as %20 and %26, rather than splitting the query.
            var query = new Dictionary<string, string>() { { "format", "a b&c" } };
            var data = OrderCreatorUtilities.GetOrderData(order, "secret1", query);
            Assert.Contains("<OrderId>1002</OrderId>", data);
            // GetOrderData adds the secret to the caller's own dictionary. The request therefore
            // carries secret after format.
            Assert.Equal("secret1", query["secret"]);
            Assert.Contains("GET /admin/api/pos/order/1002?format=a%20b%26c&secret=secret1", hub.Read("requests.log"));

            OrderCreatorUtilities.UploadConfirmationData(order, "secret1", "confirmed as 42");
            // The confirmation recorded for 1002 starts with the order's course and dine-in
            // fields, course_id=c2&di_final=true, followed by a space and the given text.
            Assert.Equal("course_id=c2&di_final=true confirmed as 42\n", hub.Read("confirm", "1002"));
        }

        [Fact]
        public void SqsOrderFetcherReceivesPlacedOrdersAndRemovesProcessedOnes()
        {
            // A BlockingCollection lets the test wait up to 60 seconds, through TryTake, for an
            // order from the fetcher's background receiving.
            var found = new BlockingCollection<Order>();
            var messages = new ConcurrentQueue<string>();
            var fetcher = new SqsOrderFetcher("r3", "secret3", "pos", "device-1");
            fetcher.OnFoundOrder += (s, e) => found.Add(e.Order);
            fetcher.OnMessage += (s, e) => messages.Enqueue(e.Message);
            fetcher.StartProcessing();
            try
            {
                // The order is posted after StartProcessing, so it has to reach the running
                // fetcher through its queue.
                hub.Post("stub/orders/r3", OrderHub.NewOrder("3001"));
                Order order;
                Assert.True(found.TryTake(out order, 60000));
                Assert.Equal("3001", order.Id);
                // The order's RestaurantId comes from the fetcher, r3.
                Assert.Equal("r3", order.RestaurantId);
                Assert.Contains("Connected", messages);

                fetcher.MarkOrderAsProcessed("3001");
                Assert.Contains("r3 type=pos", hub.Read("completes", "3001"));
                // A separate SQS client pointed at OrderHub.Url inspects the queue directly. The
                // queue's name joins the restaurant id and device id that were given to the
                // fetcher.
                var sqs = new AmazonSQSClient(new BasicAWSCredentials("stub", "stub"), new AmazonSQSConfig() { ServiceURL = OrderHub.Url.TrimEnd('/'), AuthenticationRegion = "us-east-1" });
                var attributes = sqs.GetQueueAttributes(OrderHub.Url + "123456789012/orders-r3-device-1", new List<string>() { "All" });
                // Visible plus in-flight messages adding up to zero means that marking 3001
                // deleted its message rather than only hiding it.
                Assert.Equal(0, attributes.ApproximateNumberOfMessages + attributes.ApproximateNumberOfMessagesNotVisible);

                // An order marked while the fetcher waits after a receive error still has its message deleted.
                hub.Post("stub/orders/r3", OrderHub.NewOrder("3002"));
                Assert.True(found.TryTake(out order, 60000));
                // 3003's item has no price. The test expects this to make the fetcher's receive
                // fail and report a message starting with "Disconnected", and it waits for that
                // before marking 3002.
                hub.Post("stub/orders/r3", "{\"id\": \"3003\", \"items\": [{\"name\": \"no price\"}]}");
                Assert.NotNull(OrderHub.WaitFor(() => messages.FirstOrDefault(m => m.StartsWith("Disconnected"))));
                fetcher.MarkOrderAsProcessed("3002");
                attributes = sqs.GetQueueAttributes(OrderHub.Url + "123456789012/orders-r3-device-1", new List<string>() { "All" });
                // The one message left is 3003's, since the messages of 3001 and 3002 have been
                // deleted.
                Assert.Equal(1, attributes.ApproximateNumberOfMessages + attributes.ApproximateNumberOfMessagesNotVisible);
            }
            finally
            {
                // The fetcher is stopped even when an assertion fails, so its receiving does not
                // run on into later tests that share the hub.
                fetcher.StopProcessing();
            }
        }

        [Fact]
        public void EveryPosMenuUploaderMethodLandsAtTheBackEnd()
        {
            var uploader = new PosMenuUploader("r2", "secret1");
            var menu = new List<PosMenuCategory>() { new PosMenuCategory() { id = "1", name = "Pizza", items = new List<PosItem>(), modifiers = new List<PosItem>() } };
            menu[0].AddItem("101", "Cheese Pizza", "9.99", false);
            uploader.UploadData("posemployees", new[] { new PosUser() { id = "7", username = "ann" } });
            uploader.UploadDataWithTimeout("postables", new[] { new PosNamedItem() { id = "1", name = "T1" } });
            uploader.UploadPosMenu(menu);
            uploader.UploadPosMenuWithTimeout(menu);
            uploader.UploadAldeloEmployees(new Dictionary<string, string>() { { "3", "Bob" } });
            uploader.UploadOpsData(JObject.Parse("{\"lead\": 20}"));
            uploader.UploadUnprocessedMenuData("<Menu/>");
            var log = Path.GetTempFileName();
            File.WriteAllText(log, "log line");
            uploader.UploadLog(log);
            // A missing log file is expected to upload nothing: the expected list below holds only
            // one "log" entry.
            uploader.UploadLog(log + ".missing");
            uploader.UploadUnprocessedMenuDataToS3("{\"menu\": 1}");
            uploader.UploadUnprocessedMenuFileToS3(log);
            // A wrong secret makes the S3 upload throw UriFormatException. Nothing it sends
            // reaches S3, as the two-entry check at the end shows.
            Assert.Throws<UriFormatException>(() => new PosMenuUploader("r2", "wrong").UploadUnprocessedMenuDataToS3("{}"));

            // Each stored upload's file name begins with its kind before the first '-'. The two
            // posmenu entries come from UploadPosMenu and UploadPosMenuWithTimeout.
            var uploads = hub.Files("uploads", "r2").Select(f => Path.GetFileName(f).Split('-')[0]).OrderBy(k => k);
            Assert.Equal(new[] { "aldeloemployees", "log", "menu", "ops", "posemployees", "posmenu", "posmenu", "postables" }, uploads);
            // The menu JSON shows the fields AddItem filled (id, name, price). The remaining item
            // fields and the category's menu_items are written as null rather than left out.
            Assert.Contains(hub.Files("uploads", "r2"), f => File.ReadAllText(f) == "[{\"id\":\"1\",\"name\":\"Pizza\",\"items\":[{\"id\":\"101\",\"name\":\"Cheese Pizza\",\"price\":\"9.99\",\"p2\":null,\"major_category\":null,\"minor_category\":null}],\"modifiers\":[],\"menu_items\":null}]");
            // An ordinal sort puts "log line" (uploaded from the log file by
            // UploadUnprocessedMenuFileToS3) before the JSON text, because 'l' sorts before '{'.
            var s3 = hub.Files("s3", "orderhub-menus", "r2").Select(File.ReadAllText).OrderBy(t => t, StringComparer.Ordinal);
            Assert.Equal(new[] { "log line", "{\"menu\": 1}" }, s3);
        }
    }
}
