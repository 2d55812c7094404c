/*
 * Checks rules inside the MICROS 3700 and Simphony interfaces that are hard to reach end to end.
 * These cover building ResPosApi transactions, price levels and exception options, where tips and
 * fees go, text splitting, convertBinaryToArray, and PrintCheck's error path. Order builds a small
 * order from a JSON fragment laid over fixed required fields. Invoke calls non-public members by
 * reflection and unwraps their exceptions. Tests that post to the POS host runner take the newest
 * file in its res folder as the request just sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CalvoLin.Core;
using CalvoLin.Micros3700;
using CalvoLin.Micros3700.ResPosApi;
using CalvoLin.POS;
using Newtonsoft.Json.Linq;
using Xunit;
using SimphonyInterface = CalvoLin.MicrosSimphony.POSInterface;
using SimphonySettings = CalvoLin.MicrosSimphony.MicrosSettings;
using CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference;

namespace CalvoLin.Tests
{
    [Collection("orderhub")]
    public class MicrosRuleTests
    {
        private readonly PosHostsRunner pos;

        public MicrosRuleTests(OrderHub hub, PosHostsRunner pos)
        {
            this.pos = pos;
        }

        /// <summary>
        /// The fragment is placed after fixed values: id x, subtotal 1, total 1, due timestamp 0
        /// and a customer name. A test then only writes the fields it checks.
        /// </summary>
        private static Order Order(string json)
        {
            return OrderFetcher.MaterializeOrder(JObject.Parse("{\"id\": \"x\", \"subtotal\": 1, \"total_amount\": 1, \"due_timestamp\": 0, \"customer_name\": \"Rule\", " + json + "}"));
        }

        /// <summary>
        /// The flags match non-public static or instance methods only. GetMethod gives null for a
        /// missing name, which ends in a NullReferenceException, and throws for an overloaded one.
        /// </summary>
        private static object Invoke(Type type, object target, string name, params object[] arguments)
        {
            try
            {
                return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, arguments);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps anything the callee throws in TargetInvocationException.
                // Rethrowing the inner exception lets ThrowsAny and similar asserts see the real
                // error.
                throw ex.InnerException;
            }
        }

        [Fact]
        public void ResPosApiTransactionBuildsItemsWithTheirCondimentsAndDiscounts()
        {
            var transaction = new ResPosApiTransaction();
            // This condiment comes before any menu item, so it has nothing to attach to. It must
            // be dropped, since item 101 ends up with condiment 201 only.
            transaction.AddCondiment(1, "", "", 1, "");
            // The fourth argument is the menu level (2 here) and the last an item discount object
            // number, which 102 uses with 12. Item 101 takes its discount from the AddItemDiscount
            // that follows it instead.
            transaction.AddMenuItem(101, "9.50", "note", 2, "", 0);
            transaction.AddCondiment(201, "", "Pep", 1, "");
            transaction.AddItemDiscount(11, "1.00", "Loyalty");
            transaction.AddMenuItem(102, "", "", 1, "", 12);
            transaction.AddSubtotalDiscount(10, "5.00", "Coupon");
            // These calls fill the arrays the asserts read. With no combo added, ppComboMeals
            // stays empty, and ClearEPaymentStruct leaves a TmedEPayment in place.
            transaction.BuildMenuItemList();
            transaction.BuildComboMealList();
            transaction.ClearEPaymentStruct();

            Assert.Equal(new[] { 101, 102 }, transaction.ppMenuItems.Select(i => i.MenuItem.MiObjectNum));
            Assert.Equal(2, transaction.ppMenuItems[0].MenuItem.MiMenuLevel);
            Assert.Equal(new[] { 201 }, transaction.ppMenuItems[0].Condiments.Select(c => c.MiObjectNum));
            Assert.Empty(transaction.ppMenuItems[1].Condiments);
            Assert.Equal("1.00", transaction.ppMenuItems[0].MenuItem.ItemDiscount.DiscAmountOrPercent);
            Assert.Equal(12, transaction.ppMenuItems[1].MenuItem.ItemDiscount.DiscObjectNum);
            Assert.Equal(10, transaction.pSubtotalDiscount.DiscObjectNum);
            Assert.Empty(transaction.ppComboMeals);
            Assert.NotNull(transaction.pTmedDetailItemEx.TmedEPayment);
        }

        [Fact]
        public void AddToOrderTakesPriceLevelsAndFallsBackToTheExceptionOption()
        {
            var settings = PosFactory.GetPosSettings<CalvoLin.Micros3700.MicrosSettings>("r4", "secret4");
            var p = new CalvoLin.Micros3700.POSInterface();
            // Two pizzas at level 2. Each has option 777, which the POS does not know and which
            // carries a price, and Pepperoni at level 2 with quantity 2.
            var order = Order("\"type\": \"takeout\", \"items\": [{\"name\": \"Pizza\", \"quantity\": 2, \"pos\": \"101~~~~2\", \"price\": 14, \"total_price\": 28, \"options\": [{\"name\": \"Anchovy\", \"pos\": \"777\", \"price\": \"0.75\"}, {\"name\": \"Pepperoni\", \"pos\": \"201~~~~2\", \"quantity\": 2}]}]");
            // The check created here is reused by the payment and delivery steps below.
            var check = p.AddToOrder(p.CreateNewCheck(settings, order, ""), order, settings);
            // Whitespace is stripped and an empty MiWeight pair folded to its short form, so the
            // expected fragments match however the request is laid out.
            var request = File.ReadAllText(Directory.GetFiles(Path.Combine(pos.Data, "res")).OrderBy(f => f).Last()).Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace("<MiWeight></MiWeight>", "<MiWeight/>");
            // Splitting on a fragment yields one more part than it has matches. Two matches give
            // three parts, so count returns 2.
            Func<string, int> count = text => request.Split(new[] { text }, StringSplitOptions.None).Length - 1;
            // Two units of Pizza give two entries of 101 at level 2.
            Assert.Equal(2, count("<MiObjectNum>101</MiObjectNum><MiMenuLevel>2</MiMenuLevel>"));
            // Every unit of the item takes the exception option with its name and price, and the level of each Pepperoni.
            Assert.Equal(2, count("<MiObjectNum>901</MiObjectNum><MiMenuLevel>1</MiMenuLevel><MiOverridePrice>0.75</MiOverridePrice><MiWeight/><MiReference>Anchovy</MiReference>"));
            // Pepperoni quantity 2 on each of two pizzas gives 2 × 2 = 4 entries of 201 at level
            // 2.
            Assert.Equal(4, count("<MiObjectNum>201</MiObjectNum><MiMenuLevel>2</MiMenuLevel>"));

            // A gift card that pays the whole order posts no card payment, so no online service charge either.
            settings.GiftCardTenderTypeId = 202;
            settings.OnlineSvcChargeId = 30;
            Assert.Single(p.NotifyPayment(check, settings, Order("\"paid\": \"1\", \"total_amount\": 28, \"payments\": {\"gc\": 28}, \"items\": []")));

            // A DSP delivery fee goes to the DSP fee service alone, not also to the DSP fee item.
            settings.ExceptionOptionId = 0;
            settings.DSPDeliveryFeeServiceId = 20;
            settings.DSPDeliveryFeeItemId = 911;
            // With ExceptionOptionId now 0, the unknown option 777 must be dropped rather than
            // entered as 901.
            order = Order("\"type\": \"delivery\", \"delivery_type\": \"dsp\", \"delivery_fee\": 3, \"items\": [{\"name\": \"Pizza\", \"quantity\": 1, \"pos\": \"101\", \"price\": 10, \"total_price\": 10, \"options\": [{\"name\": \"Anchovy\", \"pos\": \"777\"}]}]");
            p.AddToOrder(check, order, settings);
            request = File.ReadAllText(Directory.GetFiles(Path.Combine(pos.Data, "res")).OrderBy(f => f).Last());
            Assert.DoesNotContain("<MiObjectNum>901</MiObjectNum>", request);
            Assert.DoesNotContain("<MiObjectNum>911</MiObjectNum>", request);
        }

        [Fact]
        public void TipsAndFeesGoToTheServiceChargeOrTheItemTheSettingsName()
        {
            // A takeout tip goes to service charge 21, a delivery tip to item 910, and a DSP
            // delivery tip to item 911.
            var settings = new CalvoLin.Micros3700.MicrosSettings() { TakeoutTipServiceId = 21, DeliveryTipItemId = 910, DSPDeliveryTipItemId = 911 };
            var p = new CalvoLin.Micros3700.POSInterface();
            // Each call passes a fresh order with tip 3 to the private AddTip on a new
            // transaction. Building the list then shows the tip in either pSvcCharge or
            // ppMenuItems.
            Func<string, ResPosApiTransaction> tip = json =>
            {
                var t = new ResPosApiTransaction();
                Invoke(typeof(CalvoLin.Micros3700.POSInterface), p, "AddTip", t, Order("\"tip\": 3, \"items\": [], " + json), settings);
                t.BuildMenuItemList();
                return t;
            };
            Assert.Equal(21, tip("\"type\": \"takeout\"").pSvcCharge.SvcChgObjectNum);
            Assert.Equal(911, tip("\"type\": \"delivery\", \"delivery_type\": \"dsp\"").ppMenuItems.Single().MenuItem.MiObjectNum);
            Assert.Equal(910, tip("\"type\": \"delivery\"").ppMenuItems.Single().MenuItem.MiObjectNum);
            // With the tip given as 0, no tip item may be added.
            Assert.Empty(tip("\"type\": \"delivery\", \"tip\": 0").ppMenuItems);

            // A Simphony takeout tip with service id 0 is expected to go to DeliveryTipServiceId
            // 21. A DSP delivery tip goes to DSPDeliveryTipServiceId 31.
            var simphony = new SimphonySettings() { TakeoutTipServiceId = 0, DSPDeliveryTipServiceId = 31, DeliveryTipServiceId = 21 };
            Func<string, int> simphonyTip = json =>
            {
                var charge = new SimphonyPosApi_SvcCharge();
                // The Simphony AddTip is static, so the target is null. It writes the chosen
                // service into the charge passed in.
                Invoke(typeof(SimphonyInterface), null, "AddTip", new List<SimphonyPosApi_MenuItem>(), charge, Order("\"tip\": 3, \"items\": [], " + json), simphony);
                return charge.SvcChgObjectNum;
            };
            Assert.Equal(21, simphonyTip("\"type\": \"takeout\""));
            Assert.Equal(31, simphonyTip("\"type\": \"delivery\", \"delivery_type\": \"dsp\""));
        }

        [Fact]
        public void LongLinesAreSplitAtSpaces()
        {
            // Parts break at spaces and each keeps its trailing space, the last included. "Deliver
            // to the " is exactly 15 characters.
            Assert.Equal(new[] { "Deliver to the ", "back door ", "please " }, new CalvoLin.Micros3700.POSInterface().SplitIntoParts("Deliver to the back door please", 15));
            Assert.Equal(new[] { "Deliver to the ", "back door ", "please " }, SimphonyInterface.SplitIntoParts("Deliver to the back door please", 15));
            // convertBinaryToArray gives the 1-based positions of the 1 digits: "0101" has ones at
            // 2 and 4, and all zeros give an empty array.
            Assert.Equal(new[] { 2, 4 }, (int[])Invoke(typeof(SimphonyInterface), null, "convertBinaryToArray", "0101"));
            Assert.Empty((int[])Invoke(typeof(SimphonyInterface), null, "convertBinaryToArray", "0000"));
        }

        [Fact]
        public void AnErrorTheRetryCannotMendIsThrownAtOnce()
        {
            // The folder is created first so the count before the call cannot fail on a missing
            // directory.
            Directory.CreateDirectory(Path.Combine(pos.Data, "res"));
            var before = Directory.GetFiles(Path.Combine(pos.Data, "res")).Length;
            // PrintCheck on a check sequence the POS does not have must throw. Exactly one more
            // request file afterwards shows it was sent once and not repeated.
            Assert.ThrowsAny<Exception>(() => new CalvoLin.Micros3700.POSInterface().PrintCheck(new ResPosAPI_GuestCheck() { CheckSeq = 99999 }, 1));
            Assert.Equal(before + 1, Directory.GetFiles(Path.Combine(pos.Data, "res")).Length);
        }

        [Fact]
        public void SimphonyMenuItemsTakePrefixesAndExceptions()
        {
            var settings = PosFactory.GetPosSettings<SimphonySettings>("r5", "secret5");
            // The prefix Extra in an option name maps to condiment 301.
            settings.ModifierPrefixes = new Dictionary<string, int>() { { "Extra", 301 } };
            var p = new SimphonyInterface(settings);
            // Two pizzas with Extra Cheese and an unknown priced Anchovy, plus an unknown item,
            // Mystery, at price 2.
            var order = Order("\"type\": \"takeout\", \"items\": [{\"name\": \"Pizza\", \"quantity\": 2, \"pos\": \"101~~~~2\", \"price\": 14, \"total_price\": 28, \"options\": [{\"name\": \"Extra Cheese\", \"pos\": \"202~~~~2\"}, {\"name\": \"Anchovy\", \"pos\": \"777\", \"price\": \"0.75\"}]}, {\"name\": \"Mystery\", \"quantity\": 1, \"pos\": \"555\", \"price\": 2, \"total_price\": 2, \"options\": []}]");
            // A second call on the same order, as subtotals before the check take, gives the same list.
            for (var call = 0; call < 2; call++)
            {
                var items = (List<SimphonyPosApi_MenuItem>)Invoke(typeof(SimphonyInterface), p, "GetMenuItemList", order, settings);
                // Each unit of the pizza becomes an entry of 101 at level 2. Mystery (555) becomes
                // exception item 900 at level 1, with its name as reference and its price written
                // as 2.00.
                Assert.Equal(new[] { 101, 101, 900 }, items.Select(i => i.MenuItem.MiObjectNum));
                Assert.Equal(new[] { 2, 2, 1 }, items.Select(i => i.MenuItem.MiMenuLevel));
                Assert.Equal("Mystery", items[2].MenuItem.MiReference);
                Assert.Equal("2.00", items[2].MenuItem.MiOverridePrice);
                // Extra Cheese becomes prefix 301 at level 1, then Cheese 202 at level 2. Anchovy
                // follows as exception option 901 with its name and 0.75.
                Assert.All(items.Take(2), i => Assert.Equal(new[] { 301, 202, 901 }, i.Condiments.Select(c => c.MiObjectNum)));
                Assert.All(items.Take(2), i => Assert.Equal(new[] { 1, 2, 1 }, i.Condiments.Select(c => c.MiMenuLevel)));
                Assert.All(items.Take(2), i => Assert.Equal("Anchovy 0.75", i.Condiments[2].MiReference + " " + i.Condiments[2].MiOverridePrice));
            }
        }
    }
}
