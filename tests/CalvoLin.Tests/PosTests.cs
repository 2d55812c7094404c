/*
 * Runs the non-MICROS POS types and PosFactory end to end. A test writes settings.js with
 * UseSettings and posts an order to the hub stub with Place. It then gets the restaurant's order
 * creator or data updater from PosFactory. Finally it checks what lands in the POS host runner's
 * data folder and in the hub's uploads, confirm and s3 records. Settings.Load fills the static
 * Settings.Instance, so each test writes its settings before using the factory.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CalvoLin.Core;
using CalvoLin.Micros3700;
using CalvoLin.MicrosSimphony;
using CalvoLin.POS;
using CalvoLin.POS.Aldelo;
using CalvoLin.POS.FileWriter;
using CalvoLin.POS.POSitouch;
using CalvoLin.POS.SpeedLine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvoLin.Tests
{
    [Collection("orderhub")]
    public class PosTests
    {
        private readonly OrderHub hub;
        private readonly PosHostsRunner pos;

        public PosTests(OrderHub hub, PosHostsRunner pos)
        {
            this.hub = hub;
            this.pos = pos;
        }

        /// <summary>
        /// Writes settings.js next to the program, as the service's own folder holds it, and loads it.
        /// </summary>
        internal static void UseSettings(string json)
        {
            // BaseDirectory is the folder of the running test assembly. The file replaces whatever
            // settings an earlier test wrote there.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.js"), json);
            Settings.Load();
        }

        /// <summary>
        /// Places an order of 2 x Pizza (101) with Mushrooms (201) and Onion-Sub, noted "cut in squares".
        /// </summary>
        private Order Place(string restaurantId, string id)
        {
            // The posted order holds 2 pizzas (101) at 2.5 each, with options Mushrooms (201) and
            // No Onion (Onion-Sub), and the note "cut in squares".
            hub.Post("stub/orders/" + restaurantId, "{\"id\": \"" + id + "\", \"type\": \"takeout\", \"customer_name\": \"Test\", \"subtotal\": 5, \"total_amount\": 5.4, \"due_timestamp\": 0, " +
                "\"items\": [{\"name\": \"Pizza\", \"quantity\": 2, \"pos\": \"101\", \"price\": 2.5, \"total_price\": 5, \"notes\": \"cut in squares\", \"options\": [{\"name\": \"Mushrooms\", \"pos\": \"201\"}, {\"name\": \"No Onion\", \"pos\": \"Onion-Sub\"}]}]}");
            // The secret is "secret" plus the id without its first letter, so r7 gives secret7.
            // Single fails unless exactly one pending order has this id.
            return OrderFetcher.GetPendingOrders(restaurantId, "secret" + restaurantId.Substring(1)).Single(o => o.Id == id);
        }

        [Fact]
        public void FocusWritesEachOrderAsCleanedXml()
        {
            // A fresh folder ensures the only files in it are the ones this test writes.
            var orders = OrderHub.NewFolder();
            UseSettings("{\"RestaurantId\": \"r8\", \"Secret\": \"secret8\", \"OrdersPath\": \"" + orders + "\"}");
            var writer = (FileOrderWriter)PosFactory.GetOrderCreator("r8", "secret8");
            Assert.True(writer.ProcessOrder(Place("r8", "8001")));
            Assert.True(writer.ProcessOrder(Place("r8", "8002")));
            // Each order becomes one file named by its id.
            Assert.Equal(new[] { "8001.xml", "8002.xml" }, Directory.GetFiles(orders).Select(Path.GetFileName).OrderBy(f => f));
            var xml = File.ReadAllText(Path.Combine(orders, "8002.xml"));
            Assert.Contains("<OrderId>8002</OrderId>", xml);
            // Only Mushrooms' PLU 201 remains: the Onion-Sub option is cleaned out, and the
            // pizza's own code sits under MenuItemPLU.
            Assert.Equal(new[] { "201" }, XElement.Parse(xml).Descendants("PLU").Select(p => p.Value));
            Assert.Equal("101", XElement.Parse(xml).Element("Item").Element("MenuItemPLU").Value);
        }

        [Fact]
        public void PositouchOrderIsConfirmedAndItsDataUploaded()
        {
            UseSettings("{\"RestaurantId\": \"r7\", \"Secret\": \"secret7\", \"OrdersPath\": \"" + Path.Combine(pos.Data, "orders") + "\", \"ConfirmPath\": \"" + Path.Combine(pos.Data, "confirm") + "\"}");
            var creator = (PositouchOrderCreator)PosFactory.GetOrderCreator("r7", "secret7");
            Assert.True(creator.ProcessOrder(Place("r7", "7001")));
            // The written file lists the order, the item with quantity 2 and number 101, each
            // option by code and name, and then the note.
            Assert.Equal("ORDER 7001\nITEM 2 101 Pizza\n  OPTION 201 Mushrooms\n  OPTION Onion-Sub No Onion\n  NOTE cut in squares\n", File.ReadAllText(Directory.GetFiles(Path.Combine(pos.Data, "positouch"), "*7001.xml").Single()));
            // The hub must have received an acceptance naming the check for order 7001.
            Assert.StartsWith(" Order 7001 accepted as check", hub.Read("confirm", "7001"));

            var menu = OrderHub.NewFolder();
            var export = Path.Combine(menu, "IndataDbf.xml");
            // Item 102 has a past end date, so only Cheese Pizza should be uploaded.
            File.WriteAllText(export, "<IndataDbf><MenuItem><ItemNumber>101</ItemNumber><Description>Cheese Pizza</Description><Price1>10.00</Price1></MenuItem>" +
                "<MenuItem><ItemNumber>102</ItemNumber><Description>Old Soda</Description><EndDate>01/01/2020</EndDate></MenuItem></IndataDbf>");
            var updater = (PositouchDataUpdater)PosFactory.GetDataUpdater("r7", "secret7");
            // With true, the export is moved into Processed after the menu is uploaded.
            updater.UpdatePosMenu(export, true);
            Assert.True(File.Exists(Path.Combine(menu, "Processed", "IndataDbf.xml")));
            var categories = JArray.Parse(File.ReadAllText(hub.Files("uploads", "r7").Single(f => Path.GetFileName(f).StartsWith("posmenu-"))));
            Assert.Equal(new[] { "Cheese Pizza" }, categories.SelectMany(c => c["items"]).Select(i => (string)i["name"]));

            var quickMenu = Path.Combine(menu, "quickmenu.txt");
            File.WriteAllText(quickMenu, "QUICK MENU");
            // With the quick menu turned on, UpdatePosData must send the file's text to the hub's
            // s3 stub under orderhub-menus for r7.
            updater.Settings.is_quickmenu = true;
            updater.Settings.quickmenu_path = quickMenu;
            updater.UpdatePosData();
            Assert.Equal("QUICK MENU", File.ReadAllText(hub.Files("s3", "orderhub-menus", "r7").Single()));
        }

        [Fact]
        public void SpeedLineTakesOrdersAndReportsMenuAndLeadTimes()
        {
            UseSettings("{\"RestaurantId\": \"r6\", \"Secret\": \"secret6\"}");
            var creator = (SpeedLineOrderCreator)PosFactory.GetOrderCreator("r6", "secret6");
            var order = Place("r6", "6001");
            Assert.True(creator.ProcessOrder(order));
            // Processing must give the order a PosId.
            Assert.NotNull(order.PosId);
            var sent = Directory.GetFiles(Path.Combine(pos.Data, "speedline"), "*-OrderRequestMessage.xml").Select(f => XElement.Parse(File.ReadAllText(f))).Single(x => x.Element("ExternalOrderID").Value == "6001");
            // The IDs follow the order's content: item 101, then its options 201 and Onion-Sub.
            Assert.Equal(new[] { "101", "201", "Onion-Sub" }, sent.Descendants("ID").Select(e => e.Value));

            var updater = (SpeedLineDataUpdater)PosFactory.GetDataUpdater("r6", "secret6");
            updater.UpdatePosData();
            // The menu upload is a JSON string holding XML, so it is deserialized to a string
            // before parsing.
            var menu = JsonConvert.DeserializeObject<string>(File.ReadAllText(hub.Files("uploads", "r6").Single(f => Path.GetFileName(f).StartsWith("menu-"))));
            // The uploaded menu must equal the MenuInfoResponseMessage of the stub's
            // speedline-data.xml.
            Assert.True(XNode.DeepEquals(XElement.Load(Path.Combine(OrderHub.Root, "stubs", "PosHosts", "speedline-data.xml")).Element("MenuInfoResponseMessage"), XElement.Parse(menu)));

            // Sorting by length before name puts a file numbered 9 before one numbered 10 when
            // names differ only in that number, where a plain string sort would reverse them.
            Func<string[]> ops = () => hub.Files("uploads", "r6").Where(f => Path.GetFileName(f).StartsWith("ops-")).OrderBy(f => f.Length).ThenBy(f => f).Select(File.ReadAllText).ToArray();
            updater.UpdateFrequentData();
            updater.UpdateFrequentData();
            // Two runs with the same times leave only one ops upload, so unchanged lead times are
            // not sent again.
            Assert.Equal(new[] { "{\"lead\":20,\"delivery_lead\":25}" }, ops());
            // This file makes the runner quote 30 minutes for pickup and 20 for delivery.
            File.WriteAllText(Path.Combine(pos.Data, "speedline-quoted-times.xml"), "<StoreInfoResponseMessage><QuotedTime><OrderServiceType>stPickUp</OrderServiceType><Minutes>30</Minutes></QuotedTime>" +
                "<QuotedTime><OrderServiceType>stDelivery</OrderServiceType><Minutes>20</Minutes></QuotedTime></StoreInfoResponseMessage>");
            updater.UpdateFrequentData();
            // The file is removed at once so the changed times do not stay in the shared data
            // folder.
            File.Delete(Path.Combine(pos.Data, "speedline-quoted-times.xml"));
            // The new times add a second upload with lead 30 and delivery_lead 15.
            Assert.Equal(new[] { "{\"lead\":20,\"delivery_lead\":25}", "{\"lead\":30,\"delivery_lead\":15}" }, ops());
        }

        [Fact]
        public void PosFactoryChoosesTheCreatorAndUpdaterOfEachPosType()
        {
            // r1 gets neither a creator nor an updater, and r8, the Focus site, gets a file writer
            // but no updater.
            var expected = new[]
            {
                Tuple.Create("r1", (Type)null, (Type)null),
                Tuple.Create("r4", typeof(Micros3700OrderCreator), typeof(Micros3700DataUpdater)),
                Tuple.Create("r5", typeof(MicrosSimphonyOrderCreator), typeof(MicrosSimphonyDataUpdater)),
                Tuple.Create("r6", typeof(SpeedLineOrderCreator), typeof(SpeedLineDataUpdater)),
                Tuple.Create("r7", typeof(PositouchOrderCreator), typeof(PositouchDataUpdater)),
                Tuple.Create("r8", typeof(FileOrderWriter), (Type)null),
                Tuple.Create("r9", typeof(AldeloOrderCreator), typeof(AldeloDataUpdater)),
            };
            foreach (var e in expected)
            {
                var secret = "secret" + e.Item1.Substring(1);
                // OrdersPath is set so the file-based types count as valid settings.
                UseSettings("{\"RestaurantId\": \"" + e.Item1 + "\", \"Secret\": \"" + secret + "\", \"OrdersPath\": \"/tmp\"}");
                // The ?. operator gives null when the factory returns nothing, matching the null
                // entries.
                Assert.Equal(e.Item2, PosFactory.GetOrderCreator(e.Item1, secret)?.GetType());
                Assert.Equal(e.Item3, PosFactory.GetDataUpdater(e.Item1, secret)?.GetType());
                // Without its settings a MICROS or POSitouch site gets no updater, not Aldelo's.
                if (new[] { "r4", "r5", "r7" }.Contains(e.Item1))
                    Assert.Null(PosFactory.GetDataUpdater(e.Item1, "wrong"));
            }
            // The Aldelo creator for r9 must carry employee id 5 in its settings.
            Assert.Equal(5, ((AldeloOrderCreator)PosFactory.GetOrderCreator("r9", "secret9")).Settings.EmployeeId);
        }
    }
}
