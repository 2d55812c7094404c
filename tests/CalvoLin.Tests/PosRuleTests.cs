/*
 * Checks rules of the Focus, Aldelo and POSitouch code and of the shared Settings that need no POS
 * host. These cover which modifiers FocusXmlCleaner removes, Aldelo's text splitting, the
 * POSitouch end-date filter and the moving of processed exports, and secret lookup and validity.
 * The settings test writes settings.js through PosTests.UseSettings, replacing the
 * Settings.Instance that the other tests of the collection load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CalvoLin.POS;
using CalvoLin.POS.Aldelo;
using CalvoLin.POS.Focus;
using CalvoLin.POS.POSitouch;
using Xunit;

namespace CalvoLin.Tests
{
    [Collection("orderhub")]
    public class PosRuleTests
    {
        public PosRuleTests(OrderHub hub)
        {
        }

        [Fact]
        public void FocusCleanerDropsSubstituteExtraAndNoModifiers()
        {
            var xml = new FocusXmlCleaner().CleanFocusXml("<Order>\u001e<Item><Modifier><PLU>Onion-Sub</PLU></Modifier><Modifier><MenuItemPLU>Bacon-Extra</MenuItemPLU></Modifier>" +
                "<Modifier><PLU>Tomato-No</PLU></Modifier><Modifier><PLU>Cheese</PLU></Modifier></Item><Note>Sub-Sub</Note></Order>");
            Assert.DoesNotContain("Onion", xml);
            Assert.DoesNotContain("Bacon", xml);
            Assert.DoesNotContain("Tomato", xml);
            Assert.DoesNotContain("\u001e", xml);
            Assert.Contains("<PLU>Cheese</PLU>", xml);
            Assert.Contains("<Note>Sub-Sub</Note>", xml);

            // A -Sub value on the item's own MenuItemPLU, outside any Modifier, must not take the
            // note or the modifier after it with it.
            xml = new FocusXmlCleaner().CleanFocusXml("<Order><Item><Modifier><PLU>Cheese</PLU></Modifier><MenuItemPLU>Crust-Sub</MenuItemPLU><Note>keep</Note><Modifier><PLU>Ham</PLU></Modifier></Item></Order>");
            Assert.Contains("<Note>keep</Note>", xml);
            Assert.Contains("Ham", xml);
            // A -Extra modifier holding a nested -Sub modifier and a note goes as a whole, leaving
            // only Cheese. Whitespace is stripped so formatting does not affect the comparison.
            xml = new FocusXmlCleaner().CleanFocusXml("<Order><Item><Modifier><PLU>Bacon-Extra</PLU><Modifier><PLU>Onion-Sub</PLU></Modifier><Note>x</Note></Modifier><Modifier><PLU>Cheese</PLU></Modifier></Item></Order>");
            Assert.Equal("<Order><Item><Modifier><PLU>Cheese</PLU></Modifier></Item></Order>", xml.Replace("\r", "").Replace("\n", "").Replace(" ", ""));
        }

        [Fact]
        public void AldeloSplitsTextByLengthAndAtSpaces()
        {
            // Seven characters in pieces of 3 give abc, def and g, and empty input gives no
            // pieces.
            Assert.Equal(new[] { "abc", "def", "g" }, AldeloOrderCreator.SplitString("abcdefg", 3));
            Assert.Empty(AldeloOrderCreator.SplitString("", 3));
            // The private SplitByLength breaks at spaces and collapses the double space. "ring
            // the bell twice" at 10 gives "ring the" and "bell twice".
            var byLength = (IEnumerable<string>)typeof(AldeloOrderCreator).GetMethod("SplitByLength", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "ring  the bell twice", 10 });
            Assert.Equal(new[] { "ring the", "bell twice" }, byLength.ToList());
            // A word longer than the limit is cut at the limit: "abcdefghijkl mn" at 5 gives
            // abcde, fghij and then "kl mn".
            byLength = (IEnumerable<string>)typeof(AldeloOrderCreator).GetMethod("SplitByLength", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "abcdefghijkl mn", 5 });
            Assert.Equal(new[] { "abcde", "fghij", "kl mn" }, byLength.ToList());
        }

        [Fact]
        public void PositouchMenuKeepsItemsWithoutAPastEndDate()
        {
            var folder = OrderHub.NewFolder();
            var export = Path.Combine(folder, "IndataDbf.xml");
            // Each item's MajorCategory equals its id, so every item names a different category.
            Func<string, string, string> item = (id, end) => "<MenuItem><ItemNumber>" + id + "</ItemNumber><Description>Item " + id + "</Description><EndDate>" + end + "</EndDate><MajorCategory>" + id + "</MajorCategory></MenuItem>";
            // End dates are empty, all zero, zero month and day, a real past date, three days
            // ahead, and text that is not a date. Only item 4, with the real past date, must be
            // left out.
            File.WriteAllText(export, "<IndataDbf>" + item("1", "") + item("2", "00/00/0000") + item("3", "00/00/2000") + item("4", "01/01/2001") + item("5", DateTime.Today.AddDays(3).ToString("MM/dd/yyyy")) + item("6", "soon") + "</IndataDbf>");
            var pos = new CalvoLin.POS.POSitouch.POS(new PositouchSettings());
            var categories = pos.GetMenuItems(export, true);
            Assert.Equal(new[] { "1", "2", "3", "5", "6" }, categories.SelectMany(c => c.items).Select(i => i.id));
            // The kept items must come in a single category despite their different MajorCategory
            // values.
            Assert.Single(categories);
            File.WriteAllText(export, "<IndataDbf/>");
            // An export processed with true is moved into Processed. The first run already left
            // IndataDbf.xml there, so this one must be named IndataDbf (1).xml.
            pos.GetMenuItems(export, true);
            Assert.True(File.Exists(Path.Combine(folder, "Processed", "IndataDbf (1).xml")));
            // Called with false after the export has been moved away, it must return null.
            Assert.Null(pos.GetMenuItems(export, false));
        }

        [Fact]
        public void SettingsGiveEachRestaurantItsSecretAndNeedAnOrdersFolderForFilePosTypes()
        {
            // r3 has its own secret. r2's blank secret and the unlisted r9 both fall back to the
            // main secret8.
            PosTests.UseSettings("{\"RestaurantId\": \"r8\", \"Secret\": \"secret8\", \"AdditionalRestaurantSettings\": [{\"RestaurantId\": \"r3\", \"Secret\": \"secret3\"}, {\"RestaurantId\": \"r2\", \"Secret\": \" \"}]}");
            Assert.Equal("secret3", Settings.Instance.GetSecret("r3"));
            Assert.Equal("secret8", Settings.Instance.GetSecret("r2"));
            Assert.Equal("secret8", Settings.Instance.GetSecret("r9"));
            Assert.Equal("focus", Settings.Instance.PosType);
            // The entry with the blank secret is the invalid one.
            Assert.Equal(new[] { true, false }, Settings.Instance.AdditionalRestaurantSettings.Select(s => s.IsValid));
            // r8 resolves to the focus type, which makes the settings invalid without an
            // OrdersPath. Adding /tmp makes them valid.
            Assert.False(Settings.Instance.IsValid);
            PosTests.UseSettings("{\"RestaurantId\": \"r8\", \"Secret\": \"secret8\", \"OrdersPath\": \"/tmp\"}");
            Assert.True(Settings.Instance.IsValid);
            // Settings with no secret are invalid.
            PosTests.UseSettings("{\"RestaurantId\": \"r2\"}");
            Assert.False(Settings.Instance.IsValid);
            // The saved POS type stays when it can't be looked up.
            PosTests.UseSettings("{\"PosType\": \"focus\", \"RestaurantId\": \"r8\"}");
            Assert.Equal("focus", Settings.Instance.PosType);
        }
    }
}
