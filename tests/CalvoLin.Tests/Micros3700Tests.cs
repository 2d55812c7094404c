/*
 * Runs the MICROS 3700 data updater and order creator for restaurant r4, then checks what they did
 * by reading four places: the POS host runner's SQLite micros.db, the request files it saves under
 * res, and the hub stub's uploads and track records. SampleOrder clones the first sample order
 * under a new id, so each test works on its own check. CheckLines reads a check back from the
 * database, and Sql changes POS state directly. Each helper opens its own connection per call.
 */
using System;
using System.IO;
using System.Linq;
using CalvoLin.Core;
using CalvoLin.Micros3700;
using CalvoLin.POS;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvoLin.Tests
{
    /// <summary>
    /// The orderhub collection makes xUnit run these tests one at a time with the other classes of
    /// that collection. The constructor's hub and pos come from that collection's shared fixtures.
    /// </summary>
    [Collection("orderhub")]
    public class Micros3700Tests
    {
        /// <summary>
        /// hub gives access to what the code under test posts: uploads and track records. pos gives
        /// the runner's data folder, which holds micros.db and the res request files.
        /// </summary>
        private readonly OrderHub hub;
        private readonly PosHostsRunner pos;

        public Micros3700Tests(OrderHub hub, PosHostsRunner pos)
        {
            this.hub = hub;
            this.pos = pos;
        }

        /// <summary>
        /// Order 1001 of the sample data (paid DSP delivery with tip, fee, coupon, a reward, options
        /// with a prefix and an item the POS does not know) under a new id for another restaurant.
        /// </summary>
        internal static Order SampleOrder(string id, string restaurantId)
        {
            var json = JObject.Parse(File.ReadAllText(Path.Combine(OrderHub.Root, "stubs", "orderhub", "restaurants.json")));
            // The first order of the first restaurant is cloned and detached from its parent
            // document before its id and restaurant are replaced.
            var order = (JObject)json["restaurants"][0]["orders"][0].DeepClone();
            order["id"] = id;
            order["restaurant"] = restaurantId;
            // MaterializeOrder turns the edited JSON into the Order the creator takes. Each caller
            // gets an order with its own id, such as 4001, so its check does not clash with
            // another test's.
            return OrderFetcher.MaterializeOrder(order);
        }

        /// <summary>
        /// Returns one string per menu item detail of the check: object number, condiment flag and
        /// refill base price, plus a space and the reference when a ref_dtl row hangs on the same
        /// transaction and detail sequence. Rows are sorted by transaction and detail sequence, so
        /// lines follow entry order, e.g. "101 F 10 well done" then its condiments.
        /// </summary>
        private string[] CheckLines(string checkSeq)
        {
            using (var conn = new SqliteConnection("Data Source=" + Path.Combine(pos.Data, "micros.db")))
            {
                conn.Open();
                // In SQLite, ' ' || NULL is NULL. Without the ifnull, an item with no reference
                // row would yield a null line, and GetString would fail on it.
                using (var cmd = new SqliteCommand("select mi_def.obj_num || ' ' || mi_dtl.ob_is_condiment || ' ' || mi_dtl.refill_base_price || ifnull(' ' || ref_dtl.ref, '') from mi_dtl join mi_def on mi_dtl.mi_seq = mi_def.mi_seq join trans_dtl on mi_dtl.trans_seq = trans_dtl.trans_seq left join ref_dtl on ref_dtl.parent_trans_seq = mi_dtl.trans_seq and ref_dtl.parent_dtl_seq = mi_dtl.dtl_seq where trans_dtl.chk_seq = " + checkSeq + " order by mi_dtl.trans_seq, mi_dtl.dtl_seq", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    var lines = new System.Collections.Generic.List<string>();
                    while (reader.Read())
                        lines.Add(reader.GetString(0));
                    return lines.ToArray();
                }
            }
        }

        /// <summary>
        /// Runs a statement against micros.db directly, letting a test change POS state, such as
        /// closing a check, between calls to the code under test.
        /// </summary>
        private static void Sql(PosHostsRunner pos, string sql)
        {
            using (var conn = new SqliteConnection("Data Source=" + Path.Combine(pos.Data, "micros.db")))
            {
                conn.Open();
                using (var cmd = new SqliteCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void UpdatePosDataUploadsTheSeededPosData()
        {
            // The settings are fetched with the same restaurant id and secret the updater is
            // given.
            var settings = PosFactory.GetPosSettings<MicrosSettings>("r4", "secret4");
            new Micros3700DataUpdater() { RestaurantId = "r4", Secret = "secret4", Settings = settings }.UpdatePosData();

            // Uploads are keyed by the file name part before the first dash, so posmenu-… becomes
            // posmenu. ToDictionary throws if r4 has two uploads of the same kind.
            var uploads = hub.Files("uploads", "r4").ToDictionary(f => Path.GetFileName(f).Split('-')[0], File.ReadAllText);
            Assert.Contains("\"username\":\"ann\"", uploads["posemployees"]);
            Assert.Contains("\"name\":\"Gift Card\"", uploads["postendertypes"]);
            Assert.Contains("\"name\":\"Bar\"", uploads["posrevcenters"]);
            Assert.Contains("\"name\":\"Delivery\"", uploads["posordertypes"]);
            Assert.Contains("\"name\":\"Online Coupon\"", uploads["posdisc_svctypes"]);
            // The seeded percent-off discount must be left out of the uploaded discount and
            // service types.
            Assert.DoesNotContain("Percent Off", uploads["posdisc_svctypes"]);
            var menu = JArray.Parse(uploads["posmenu"]);
            var pizza = menu.First(c => (string)c["name"] == "Pizza");
            // The id 101~~~~2 names item 101 at price level 2, whose price must be 14.00.
            Assert.Contains(pizza["items"], i => (string)i["id"] == "101~~~~2" && (string)i["price"] == "14.00");
            var cheesePizza = pizza["menu_items"].First(i => (string)i["pos_id"] == "101");
            Assert.Equal(new[] { "Toppings", "Cheese" }, cheesePizza["option_groups"].Select(g => (string)g["name"]));
            // The update must not upload a log file.
            Assert.False(uploads.ContainsKey("log"));
        }

        [Fact]
        public void ProcessOrderEntersThePaidDeliveryOrderAsACheck()
        {
            var settings = PosFactory.GetPosSettings<MicrosSettings>("r4", "secret4");
            var creator = new Micros3700OrderCreator() { Settings = settings };
            var order = SampleOrder("4001", "r4");

            Assert.True(creator.ProcessOrder(order));
            // The columns are object number, condiment flag and base price, plus any reference.
            // The unknown item shows as exception item 900 named Soda, and the last line carries
            // the card reference.
            Assert.Equal(new[] { "101 F 10 well done", "201 T 1.5", "201 T 1.5", "301 T 0", "202 T 1", "900 F 2 Soda", "900 F 2 Soda", "910 F 4", "912 F 0 visa 4242" }, CheckLines(order.PosId));
            // Every saved request file is read, including those from other tests in the
            // collection, so the asserts only look for a matching one.
            var requests = Directory.GetFiles(Path.Combine(pos.Data, "res")).Select(File.ReadAllText).ToList();
            // The fee is expected as service charge 20 of 3.00, the coupon as discount 10 with its
            // code in the text, and the payment as tender 201 of 29.60.
            Assert.Contains(requests, r => r.Contains("<SvcChgObjectNum>20</SvcChgObjectNum>") && r.Contains("<SvcChgAmountOrPercent>3.00</SvcChgAmountOrPercent>"));
            Assert.Contains(requests, r => r.Contains("<DiscObjectNum>10</DiscObjectNum>") && r.Contains("Online Coupon (SAVE5)"));
            Assert.Contains(requests, r => r.Contains("<TmedObjectNum>201</TmedObjectNum>") && r.Contains("<TmedPartialPayment>29.60</TmedPartialPayment>"));

            // ExceptionItemId 0 turns the exception item off, so the unknown item must not appear
            // on the second check at all.
            settings.ExceptionItemId = 0;
            var withoutException = SampleOrder("4002", "r4");
            Assert.True(new Micros3700OrderCreator() { Settings = settings }.ProcessOrder(withoutException));
            Assert.DoesNotContain(CheckLines(withoutException.PosId), l => l.StartsWith("900 "));
        }

        [Fact]
        public void ClosedChecksReachTheBackEndOnceAndFrequentDataIsUploaded()
        {
            var settings = PosFactory.GetPosSettings<MicrosSettings>("r4", "secret4");
            var creator = new Micros3700OrderCreator() { Settings = settings };
            var order = SampleOrder("4003", "r4");
            Assert.True(creator.ProcessOrder(order));

            // While the check is still open in the database, nothing may be tracked for the order.
            creator.UpdateClosedOrders();
            Assert.Null(hub.Read("track", "4003"));
            // Marks the check closed, with a closing time, directly in micros.db.
            Sql(pos, "update chk_dtl set chk_open = 'F', chk_clsd_date_time = '2026-12-13 20:00:00' where chk_seq = " + order.PosId);
            // Two runs after closing still leave a single line, so a closed check is reported only
            // once.
            creator.UpdateClosedOrders();
            creator.UpdateClosedOrders();
            Assert.Equal("closed by Ann Baker (101) at 2026-12-13 20:00:00\n", hub.Read("track", "4003"));

            // The frequent update must upload the open checks and an out-of-stock list holding
            // only item 102.
            creator.UpdateFrequentData();
            var uploads = hub.Files("uploads", "r4").Select(f => Path.GetFileName(f)).ToList();
            Assert.Contains(uploads, f => f.StartsWith("posopenchecks-"));
            Assert.Equal("[\"102\"]", File.ReadAllText(hub.Files("uploads", "r4").First(f => Path.GetFileName(f).StartsWith("posoutofstock-"))));
        }
    }
}
