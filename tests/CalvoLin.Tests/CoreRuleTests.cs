/*
 * Checks, without the hub, how OrderFetcher.MaterializeOrder turns order JSON into an Order, and
 * how Order and OrderItem derive their display and grouping properties. Each test builds JSON from
 * Minimal by appending fields and the closing brace. It then asserts defaults for absent fields,
 * fields given either as strings or as numbers, parsing that does not depend on culture, and
 * values derived from several fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using CalvoLin.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvoLin.Tests
{
    public class CoreRuleTests
    {
        private static Order Materialize(string json)
        {
            return OrderFetcher.MaterializeOrder(JToken.Parse(json));
        }

        /// <summary>
        /// Minimal has no closing brace, so each test appends its own fields and then "}". subtotal
        /// is among its fields, and leaving it out makes materializing throw, as checked below.
        /// </summary>
        private const string Minimal = "{\"id\": \"1\", \"subtotal\": 1, \"total_amount\": 1, \"due_timestamp\": 0, \"items\": []";

        [Fact]
        public void MaterializeOrderFillsDefaultsForMissingFields()
        {
            // With these fields absent, Tip, PendingCapture, Fields, CheckInfoLines and ShortId
            // take their defaults. A non-numeric "time" of "soon" gives a PrepTime of 30.
            var order = Materialize(Minimal + ", \"type\": \"takeout\", \"time\": \"soon\"}");
            Assert.Equal(0m, order.Tip);
            Assert.Equal(30, order.PrepTime);
            Assert.Equal("takeout", order.DisplayType);
            Assert.Equal("", order.Fields);
            Assert.False(order.PendingCapture);
            Assert.Null(order.CheckInfoLines);
            Assert.Equal(0, order.ShortId);
            // This JSON is Minimal without subtotal, so a missing subtotal is expected to throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Materialize("{\"id\": \"1\", \"total_amount\": 1, \"due_timestamp\": 0, \"items\": []}"));
        }

        [Fact]
        public void MaterializeOrderReadsTheBranchesOfItsFields()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // A machine whose decimal separator is a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // Under de-DE, "2.5" must still become 2.5 and not 25, so string amounts are expected
            // to be parsed independently of the thread's culture.
            var order = Materialize(Minimal + ", \"pending_capture\": false, \"tip\": \" \", \"delivery_fee\": \"2.5\", \"display_type\": \" \", \"type\": \"delivery\", \"submitted\": 3600, \"payments\": {\"gc\": 4}," +
                " \"items\": [{\"quantity\": \"2\", \"price\": 1, \"total_price\": 2, \"options\": [{\"name\": \"A\", \"price\": \"\", \"quantity\": \"2\"}, {\"name\": \"B\", \"price\": \"1.50\", \"quantity\": 3}]}]}");
            // The culture is restored before the assertions, so the comparisons and later tests
            // run in the machine's own culture.
            Thread.CurrentThread.CurrentCulture = culture;
            Assert.True(order.PendingCapture);
            // A tip of only whitespace gives 0, and a display_type of only whitespace falls back
            // to the type, "delivery".
            Assert.Equal(0m, order.Tip);
            Assert.Equal(2.5m, order.DeliveryFee);
            Assert.Equal("delivery", order.DisplayType);
            Assert.Equal(4m, order.GiftCardAmount);
            // submitted is in Unix seconds: 3600 is 01:00 UTC on 1 January 1970, shown in local
            // time.
            Assert.Equal(new DateTime(1970, 1, 1, 1, 0, 0, DateTimeKind.Utc).ToLocalTime(), order.Submitted);
            var item = order.Items.Single();
            Assert.Equal(2, item.Quantity);
            Assert.Null(item.ItemRewards);
            // An empty option price gives 0. The option quantity given as the string "2" is
            // expected to come out as 1, while the number 3 is kept; the item's own quantity, also
            // the string "2", comes out as 2.
            Assert.Equal(new[] { 0m, 1.50m }, item.Options.Select(o => o.Price));
            Assert.Equal(new[] { 1, 3 }, item.Options.Select(o => o.Quantity));
        }

        [Fact]
        public void DerivedOrderPropertiesComeFromTheirFields()
        {
            // The due time is 18:00 today. Helpers converts it to Unix seconds, which replace the
            // zero due_timestamp in Minimal.
            var due = DateTime.Today.AddHours(18);
            var order = Materialize(Minimal.Replace("\"due_timestamp\": 0", "\"due_timestamp\": " + (long)Helpers.DateTimeToUnixTimestamp(due)) +
                ", \"type\": \"delivery\", \"delivery_type\": \"dsp\", \"time\": 20, \"card\": {\"type\": \"master\", \"last4\": \"0004\"}," +
                " \"active_coupons\": [{\"code\": \"A\", \"amount\": 1.5}, {\"code\": \"B\", \"amount\": 2}], \"courses\": [{\"id\": \"c1\"}, {\"id\": \"c9\"}]," +
                " \"all_fields\": \"Gate: 1\\nFloor: 2\", \"pos_check_info_lines\": \"one\\r\\ntwo\", \"dine_in\": true}");
            Assert.True(order.IsDelivery);
            Assert.True(order.IsDSPDelivery);
            Assert.True(order.IsAdvanceOrder);
            Assert.True(order.IsAdvanceForToday);
            // FireTime is the due time minus "time" in minutes, so 18:00 gives 17:40.
            Assert.Equal(due.AddMinutes(-20), order.FireTime);
            Assert.Equal("ADVANCE " + due.ToString("ddd M/d h:mm tt"), order.AdvanceDisplayString);
            Assert.Equal("master", order.CardType);
            Assert.Equal("0004", order.CardDigits);
            // Coupon codes are joined with ", " and their amounts summed, 1.5 + 2 = 3.5.
            // CurrentCourseId is the last course listed, c9.
            Assert.Equal("A, B", order.CouponCode);
            Assert.Equal(3.5m, order.CouponTotal);
            Assert.Equal("c9", order.CurrentCourseId);
            Assert.True(order.IsDineIn);
            // all_fields is split on "\n", and pos_check_info_lines on "\r\n".
            Assert.Equal(new[] { "Gate: 1", "Floor: 2" }, order.CheckoutFields);
            Assert.Equal(new[] { "one", "two" }, order.PosCheckInfoLinesList);

            // delivery_type "dsp" does not make a takeout order a DSP delivery. With a zero
            // due_timestamp the order is not an advance order and its display string is empty, and
            // absent card, coupons and courses give null, 0 and null.
            var plain = Materialize(Minimal + ", \"type\": \"takeout\", \"delivery_type\": \"dsp\"}");
            Assert.False(plain.IsDSPDelivery);
            Assert.False(plain.IsAdvanceOrder);
            Assert.Equal("", plain.AdvanceDisplayString);
            Assert.Null(plain.CardType);
            Assert.Equal(0m, plain.CouponTotal);
            Assert.Null(plain.CurrentCourseId);
        }

        [Fact]
        public void OrderItemGroupsOptionsAndNamesItself()
        {
            // A Size of only whitespace is left out of DisplayName. Once Size is set to "Large",
            // it is put in front of the name.
            var item = new OrderItem()
            {
                Name = "Pizza",
                Size = " ",
                Options = new[]
                {
                    new ItemOption() { Name = "Ham", GroupName = "Top", PizzaPortion = "Left" },
                    new ItemOption() { Name = "Egg", GroupName = "Top", PizzaPortion = "Right" },
                    new ItemOption() { Name = "Olive", GroupName = "Top", PizzaPortion = "Left" },
                    new ItemOption() { Name = "Coke", GroupName = "Drink" }
                }
            };
            Assert.Equal("Pizza", item.DisplayName);
            // PizzaGroups groups the options that have a PizzaPortion by that portion, in
            // first-seen order (Left before Right), and keeps each option's order within its group
            // (Ham, Olive). Options without a portion form NonPizzaGroups by GroupName.
            Assert.Equal(new[] { "Left:Ham,Olive", "Right:Egg" }, item.PizzaGroups.Select(g => g.PizzaPortion + ":" + string.Join(",", g.Options.Select(o => o.Name))));
            Assert.Equal("Drink", item.NonPizzaGroups.Single().Name);
            // OptionName puts the portion before the option's name. An option without a portion
            // gives just its name.
            Assert.Equal("Left Ham", item.Options.First().OptionName);
            Assert.Equal("Coke", item.NonPizzaOptions.Single().OptionName);
            item.Size = "Large";
            Assert.Equal("Large Pizza", item.DisplayName);
        }
    }
}
