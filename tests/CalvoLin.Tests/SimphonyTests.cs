/*
 * Exercises the MICROS Simphony data updater and order creator directly, without the service,
 * using settings that PosFactory returns for restaurant r5. Results are read back from two places:
 * Requests collects the XML request bodies that the POS host process saved under its data folder,
 * and hub.Files reads what reached the back end. Both folders persist across the collection, so
 * later tests see requests and uploads from earlier ones.
 */
using System.IO;
using System.Linq;
using CalvoLin.Core;
using CalvoLin.MicrosSimphony;
using CalvoLin.POS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvoLin.Tests
{
    [Collection("orderhub")]
    public class SimphonyTests
    {
        private readonly OrderHub hub;
        private readonly PosHostsRunner pos;

        public SimphonyTests(OrderHub hub, PosHostsRunner pos)
        {
            this.hub = hub;
            this.pos = pos;
        }

        private string[] Requests(string operation)
        {
            // Saved request files end in "-<operation>.xml". Sorting by path gives a fixed order,
            // and callers take Last as the most recent request.
            return Directory.GetFiles(Path.Combine(pos.Data, "simphony"), "*-" + operation + ".xml").OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void UpdatePosDataUploadsTheConfigurationToS3()
        {
            new MicrosSimphonyDataUpdater(PosFactory.GetPosSettings<MicrosSettings>("r5", "secret5")).UpdatePosData();
            var upload = JObject.Parse(File.ReadAllText(hub.Files("s3", "orderhub-menus", "r5").Single()));
            // The upload must be one JSON object with exactly these seven keys, in this order.
            // Each value is itself a JSON string, which the next line parses a second time.
            Assert.Equal(new[] { "menu_item_definitions", "family_groups", "menu_item_prices", "menu_item_classes", "menu_levels", "menu_item_slu", "menu_item_masters" }, upload.Properties().Select(p => p.Name));
            Assert.Equal("Cheese Pizza", (string)JObject.Parse((string)upload["menu_item_definitions"])["data"]["DbMenuItemDefinition"][0]["Name1"]);
        }

        [Fact]
        public void ProcessOrderPostsPaidAndUnpaidChecks()
        {
            var settings = PosFactory.GetPosSettings<MicrosSettings>("r5", "secret5");
            var paid = Micros3700Tests.SampleOrder("5001", "r5");
            // The paid sample order from the Micros3700 tests is reused; ProcessOrder must report
            // success.
            Assert.True(new MicrosSimphonyOrderCreator() { Settings = settings }.ProcessOrder(paid));
            var post = Requests("PostTransactionEx").Last();
            Assert.Contains("<MiObjectNum>900</MiObjectNum>", post);
            Assert.Contains("<MiReference>Soda</MiReference>", post);
            Assert.Contains("<MiObjectNum>202</MiObjectNum>", post);
            // Payments are sent as separate AddToExistingCheckEx requests against the check number
            // stored in paid.PosId, so only requests naming that check are kept.
            var adds = Requests("AddToExistingCheckEx").Where(r => r.Contains("<CheckNum>" + paid.PosId + "</CheckNum>")).ToList();
            Assert.Contains(adds, r => r.Contains("<TmedObjectNum>201</TmedObjectNum>") && r.Contains("<TmedPartialPayment>29.60</TmedPartialPayment>"));
            Assert.Contains(adds, r => r.Contains("<TmedObjectNum>1</TmedObjectNum>") && r.Contains("<TmedReference>Mobile Device</TmedReference>"));

            var unpaid = OrderFetcher.MaterializeOrder(JObject.Parse("{\"id\": \"5002\", \"restaurant\": \"r5\", \"type\": \"takeout\", \"paid\": \"0\", \"customer_name\": \"Grace\", \"subtotal\": 9, \"total_amount\": 9.8, \"due_timestamp\": 0," +
                " \"items\": [{\"name\": \"Salad\", \"quantity\": 1, \"pos\": \"103\", \"price\": 9, \"total_price\": 9, \"options\": []}, {\"name\": \"Mystery\", \"quantity\": 1, \"pos\": \"777\", \"price\": 1, \"total_price\": 1, \"options\": []}]}"));
            // With ExceptionItemId set to 0, the item with pos 777 must be left out of the posted
            // check while item 103 is kept, as the checks below require.
            settings.ExceptionItemId = 0;
            Assert.True(new MicrosSimphonyOrderCreator() { Settings = settings }.ProcessOrder(unpaid));
            // Distinct PosIds show that each order was given its own check.
            Assert.NotEqual(paid.PosId, unpaid.PosId);
            post = Requests("PostTransactionEx").Last();
            Assert.Contains("<MiObjectNum>103</MiObjectNum>", post);
            Assert.DoesNotContain("<MiObjectNum>777</MiObjectNum>", post);
            // No request naming "Online Payment" may be sent for the unpaid check.
            Assert.DoesNotContain(Requests("AddToExistingCheckEx"), r => r.Contains("<CheckNum>" + unpaid.PosId + "</CheckNum>") && r.Contains("Online Payment"));
        }

        [Fact]
        public void UpdateFrequentDataReportsTheOpenChecks()
        {
            var settings = PosFactory.GetPosSettings<MicrosSettings>("r5", "secret5");
            var creator = new MicrosSimphonyOrderCreator() { Settings = settings };
            Assert.True(creator.ProcessOrder(Micros3700Tests.SampleOrder("5003", "r5")));
            // The uploaded file's whole content is the count. The last file whose name starts with
            // posopenchecks- is read.
            creator.UpdateFrequentData();
            // Every check posted in this run is still open at the stand-in.
            var count = int.Parse(File.ReadAllText(hub.Files("uploads", "r5").Last(f => Path.GetFileName(f).StartsWith("posopenchecks-"))));
            // The count is compared with all saved posts, not only this test's, so checks posted
            // by earlier tests in the run are included.
            Assert.Equal(Requests("PostTransactionEx").Length, count);
        }
    }
}
