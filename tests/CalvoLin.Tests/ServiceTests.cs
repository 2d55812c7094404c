/*
 * Runs the ordering service inside the test process and checks what it does against the order
 * hub's records. The nested Service subclass writes settings.js next to the test assembly, then
 * calls the service's protected start and stop, and can re-run its settings load. Each test posts
 * orders or drops menu files, then polls the shared OrderHub data folder until the expected record
 * appears. Each test stops its service before it checks for records that must not exist, so
 * nothing is written after the check. The constructor sends Mono's event log to a fresh folder so
 * logged messages can be searched as files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CalvoLin.POSService;
using Xunit;

namespace CalvoLin.Tests
{
    /// <summary>
    /// Joins the collection that shares one OrderHub and one PosHostsRunner. xUnit runs the classes
    /// of one collection one at a time, so services from different tests don't race on the same hub
    /// data.
    /// </summary>
    [Collection("orderhub")]
    public class ServiceTests
    {
        private readonly OrderHub hub;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own empty
        /// event log folder.
        /// </summary>
        private readonly string eventLog = OrderHub.NewFolder();

        public ServiceTests(OrderHub hub, PosHostsRunner pos)
        {
            this.hub = hub;
            // Mono writes the services' event log entries as files under this folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
        }

        /// <summary>
        /// Runs the service's own start and stop, as the service manager does.
        /// </summary>
        private class Service : OrderingService
        {
            /// <summary>
            /// The file is written before OnStart so that the start reads these settings rather
            /// than the ones a previous test left behind.
            /// </summary>
            public Service(string settings)
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.js"), settings);
                OnStart(new string[0]);
            }

            public void Stop()
            {
                OnStop();
            }

            /// <summary>
            /// Reloads the settings, as the service does when settings.js changes.
            /// </summary>
            public void Reload()
            {
                // Initialize is non-public, so it is found by reflection and invoked with no
                // arguments. If no such instance method exists, GetMethod returns null and the
                // Invoke call throws.
                typeof(OrderingService).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
            }
        }

        [Fact]
        public void OrdersAreMarkedOnlyWhenTheyReachThePos()
        {
            // Restaurant r2 has a secret, so the posted order must come back as a completion
            // record under completes/2101.
            var noCreator = new Service("{\"RestaurantId\": \"r2\", \"Secret\": \"secret1\", \"DisableAutoUpdates\": true}");
            hub.Post("stub/orders/r2", OrderHub.NewOrder("2101"));
            Assert.NotNull(OrderHub.WaitFor(() => hub.Read("completes", "2101")));
            noCreator.Stop();

            // completes is read without waiting once set_id exists, so the service must have
            // marked order 6101 by the time its id was set.
            var speedLine = new Service("{\"RestaurantId\": \"r6\", \"Secret\": \"secret6\", \"DisableAutoUpdates\": true}");
            hub.Post("stub/orders/r6", OrderHub.NewOrder("6101"));
            Assert.NotNull(OrderHub.WaitFor(() => hub.Read("set_id", "6101")));
            Assert.NotNull(hub.Read("completes", "6101"));
            speedLine.Stop();

            // OrdersPath names a folder that does not exist. The test waits until the hub has
            // logged the service's request for order 8101, gives it two more seconds, and then
            // requires that no completion was recorded.
            var failing = new Service("{\"RestaurantId\": \"r8\", \"Secret\": \"secret8\", \"DisableAutoUpdates\": true, \"OrdersPath\": \"/nonexistent/orders\"}");
            hub.Post("stub/orders/r8", OrderHub.NewOrder("8101"));
            // WaitFor needs a class result, so an empty string signals "found" and null means
            // "keep polling".
            Assert.NotNull(OrderHub.WaitFor(() => hub.Read("requests.log").Contains("/admin/api/pos/order/8101") ? "" : null));
            Thread.Sleep(2000);
            failing.Stop();
            Assert.Null(hub.Read("completes", "8101"));

            // There is no Secret here. After three seconds order 2102 must have no completion, and
            // some file under the event log folder must hold the missing-setting message.
            var invalid = new Service("{\"RestaurantId\": \"r2\", \"DisableAutoUpdates\": true}");
            hub.Post("stub/orders/r2", OrderHub.NewOrder("2102"));
            Thread.Sleep(3000);
            invalid.Stop();
            Assert.Null(hub.Read("completes", "2102"));
            Assert.Contains(Directory.GetFiles(eventLog, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("Missing required setting, orders will not be processed."));
        }

        [Fact]
        public void PrintOrderPrintsOnEveryPrinterSetButNotTestOrders()
        {
            var folder = OrderHub.NewFolder();
            // Copies is 2, and both printer names and the serial port are paths in a temp folder,
            // so printed output lands in files. The serial value is padded with spaces, yet the
            // file is expected at folder/serial, so the service must trim it.
            var service = new Service("{\"RestaurantId\": \"r2\", \"Secret\": \"secret1\", \"DisableAutoUpdates\": true, \"Copies\": 2, \"PrinterName\": \"" + folder + "/first\", \"SecondPrinterName\": \"" + folder + "/second\", " +
                "\"FirstHeaderCommands\": \"<start>\", \"SerialPrinterPort1\": \" " + folder + "/serial \"}");
            // 2201 is posted as a test order and 2202 as a normal one; only 2202 may be printed.
            hub.Post("stub/orders/r2", OrderHub.NewOrder("2201", true));
            hub.Post("stub/orders/r2", OrderHub.NewOrder("2202"));
            // Waits up to 60 seconds for the serial output, then one more second so the remaining
            // copies can finish before they are counted.
            Assert.NotNull(OrderHub.WaitFor(() => File.Exists(Path.Combine(folder, "serial")) ? "" : null, 60));
            Thread.Sleep(1000);
            service.Stop();
            // Counts by splitting: two occurrences give three pieces, so Length - 1 equals 2. On
            // the first printer each copy must begin with the FirstHeaderCommands text directly
            // before the order header.
            Assert.Equal(2, File.ReadAllText(Path.Combine(folder, "first")).Split(new[] { "<start>Order 2202" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(2, File.ReadAllText(Path.Combine(folder, "second")).Split(new[] { "Order 2202" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(2, File.ReadAllText(Path.Combine(folder, "serial")).Split(new[] { "Order 2202" }, StringSplitOptions.None).Length - 1);
            Assert.DoesNotContain("2201", File.ReadAllText(Path.Combine(folder, "first")));
        }

        /// <summary>
        /// Moves a new menu.txt into the folder, as a finished export arrives.
        /// </summary>
        private static void Drop(string folder, string text)
        {
            // The text is written in a separate fresh folder and then moved, so menu.txt appears
            // whole in the watched folder in one step instead of while it is still being written.
            var file = Path.Combine(OrderHub.NewFolder(), "menu.txt");
            File.WriteAllText(file, text);
            File.Move(file, Path.Combine(folder, "menu.txt"));
        }

        [Fact]
        public void DroppedMenuFilesAreUploadedAndMovedToProcessed()
        {
            var menu = OrderHub.NewFolder();
            var service = new Service("{\"RestaurantId\": \"r2\", \"Secret\": \"secret1\", \"DisableAutoUpdates\": true, \"MenuPath\": \"" + menu + "\"}");
            Drop(menu, "first menu");
            Assert.NotNull(OrderHub.WaitFor(() => File.Exists(Path.Combine(menu, "Processed", "menu.txt")) ? "" : null, 40));
            Drop(menu, "second menu");
            // A second file with the same name is kept as menu (1).txt instead of overwriting the
            // processed menu.txt.
            Assert.NotNull(OrderHub.WaitFor(() => File.Exists(Path.Combine(menu, "Processed", "menu (1).txt")) ? "" : null, 40));
            service.Stop();
            Assert.Equal("second menu", File.ReadAllText(Path.Combine(menu, "Processed", "menu (1).txt")));
            // Contains is used rather than Single because the shared hub folder for r2 can hold
            // other uploads.
            Assert.Contains(hub.Files("s3", "orderhub-menus", "r2"), f => File.ReadAllText(f) == "first menu");
        }

        [Fact]
        public void ReloadsLeaveOneWatcherAndEachRestaurantsFetcherMarksItsOrders()
        {
            var menu = OrderHub.NewFolder();
            // Hub data lasts across the collection, so r3's earlier uploads are counted first and
            // the final check is relative to them.
            var uploads = hub.Files("s3", "orderhub-menus", "r3").Length;
            var service = new Service("{\"RestaurantId\": \"r1\", \"Secret\": \"secret1\", \"SecondRestaurantId\": \"r2\", \"DisableAutoUpdates\": true, " +
                "\"AdditionalRestaurantSettings\": [{\"RestaurantId\": \"r3\", \"Secret\": \"secret3\", \"MenuPath\": \"" + menu + "\"}]}");
            try
            {
                hub.Post("stub/orders/r2", OrderHub.NewOrder("2401"));
                // The completion for 2401 must name r2 and type=pos, so the order was fetched
                // under the second restaurant's settings.
                Assert.Contains("r2 type=pos", OrderHub.WaitFor(() => hub.Read("completes", "2401")));
                // Initialize runs again while the service is running. If the reload left a second
                // menu watcher, the file dropped next would be uploaded twice, and the count at
                // the end would catch it.
                service.Reload();
                Drop(menu, "r3 menu");
                Assert.NotNull(OrderHub.WaitFor(() => File.Exists(Path.Combine(menu, "Processed", "menu.txt")) ? "" : null, 40));
                // Gives any extra watcher time to upload before the service stops.
                Thread.Sleep(3000);
            }
            finally
            {
                // Stopping in finally keeps the service from running on into later tests when an
                // assertion fails.
                service.Stop();
            }
            // Exactly one new r3 upload is allowed across the start and the reload.
            Assert.Equal(uploads + 1, hub.Files("s3", "orderhub-menus", "r3").Length);
        }
    }
}
