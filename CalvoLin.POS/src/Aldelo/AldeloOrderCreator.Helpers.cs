/*
 * Helper members for an order creator that drives a register through late-bound calls. AddItem
 * adds one menu item to an open order, either at a supplied base price or without one. Error and
 * Message turn text into events for any subscribers. GetEmployee, GetMenuItem and GetMenuModifier
 * pass a query to GetXmlData and lazily yield id and text pairs from each DataRow of the XML
 * result. SplitString cuts text into fixed-size chunks, and LogMethodInfo writes a type's dispatch
 * methods to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NLog;
using CalvoLin.Core;

namespace CalvoLin.POS.Aldelo
{
    public partial class AldeloOrderCreator : IOrderCreator
    {

        #region Properties

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Private

        /// <summary>
        /// Failures are reported through Error and are not thrown, so the caller carries on with
        /// the next item.
        /// </summary>
        private void AddItem(Order order, dynamic _oe, ref Object outTran, OrderItem item, bool useWebPrice, int itemId, ref object qty, dynamic basePrice)
        {
            if (useWebPrice)
            {
                // qty and outTran are passed by ref because the register call writes them back. A
                // false return is reported through Error, and no price is adjusted, since the last
                // line is then another item's; the receipt is still updated.
                if (_oe.MenuItemIncrement(itemId, 0, false, ref qty, false, string.Empty, 0, basePrice, ref outTran) != true)
                    Error(String.Format("Error adding item {0} to order {1}", item.PosId, order.Id));
                else
                    _oe.AdjustItemPrice(_oe.GetLastTransactionIndex(), basePrice);


                // Update guest check to review any changes to order.
                _oe.UpdateGuestReceipt();
            }
            else
            {
                // Unlike the first branch, this passes -1 in the price slot, makes no price
                // adjustment and leaves the guest receipt as it is.
                if (_oe.MenuItemIncrement(itemId, 0, false, ref qty, false, string.Empty, 0, -1, ref outTran) != true)
                    Error(String.Format("Error adding item {0} to order {1}", item.PosId, order.Id));
            }
        }

        #endregion

        /// <summary>
        /// Lazy chunking: "abcdefg" with length 3 yields "abc", "def", "g"; the last chunk takes
        /// whatever remains. Text of exactly 6 characters yields just "abc" and "def", and empty
        /// text yields nothing.
        /// </summary>
        public static IEnumerable<String> SplitString(string text, int length)
        {
            for (int i = 0; i < text.Length; i += length)
            {
                if (i + length < text.Length)
                    yield return text.Substring(i, length);
                else
                    yield return text.Substring(i);
            }
        }

        #region IOrderCreator

        /// <summary>
        /// With no handler attached, the message is dropped silently.
        /// </summary>
        public void Error(string message)
        {
            if (OnError != null)
            {
                OnError(this, new OrderCreationEventArgs(message));
            }
        }

        public void Message(string message)
        {
            if (OnMessage != null)
            {
                OnMessage(this, new OrderCreationEventArgs(message));
            }
        }

        /// <summary>
        /// Any exception, whether from building the instance or from reading its methods, is
        /// swallowed, so this logging never stops the caller. One log line is written per method,
        /// tagged with the restaurant id, which is null when Settings is null.
        /// </summary>
        void LogMethodInfo(Type type, string methodName)
        {
            try
            {
                dynamic obj = Activator.CreateInstance(type);
                Type dispatchType = DispatchUtility.GetType(obj, true);
                var restaurantId = Settings?.RestaurantId;
                var methods = dispatchType.GetMethods();

                foreach (var method in methods)
                {
                    logger.Info("Aldelo Method Info - Restaurant: {0}, Method: {1}, Info: {2}", restaurantId, methodName, method.ToString());
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Because this is an iterator, the query runs only when enumeration starts, and it runs
        /// again on every fresh enumeration. A null XML result gives an empty sequence.
        /// </summary>
        static IEnumerable<Tuple<int, string>> GetEmployee()
        {
            var xml = GetXmlData("SELECT EmployeeID, (FirstName + ' ' + LastName) AS EmployeeName FROM EmployeeFiles WHERE EmployeeInActive=False");
            if (xml == null)
                yield break;

            var employeeRows = xml.Descendants("DataRow");
            foreach (var dataRow in employeeRows)
            {
                var employeeId = dataRow.Descendants("EmployeeID").FirstOrDefault();

                
                var employeeName = dataRow.Descendants("EmployeeName").FirstOrDefault();
                // Rows missing either element are skipped rather than failing the whole list.
                if (employeeId == null || employeeName == null) continue;

                // The explicit XElement casts read the element's text, so a non-numeric EmployeeID
                // throws during enumeration.
                yield return new Tuple<int, string>((int)employeeId, (string)employeeName);
            }
        }

        static IEnumerable<Tuple<int, string>> GetMenuItem()
        {
            var xml = GetXmlData("SELECT MenuItemID, MenuItemText FROM MenuItems WHERE (MenuItemType='1') AND (MenuItemInActive=False)");
            if (xml == null)
                yield break;

            var itemRows = xml.Descendants("DataRow");
            foreach (var dataRow in itemRows)
            {
                var itemId = dataRow.Descendants("MenuItemID").FirstOrDefault();

                var itemText = dataRow.Descendants("MenuItemText").FirstOrDefault();
                if (itemId == null || itemText == null) continue;

                // Only rows with both an id and a text are yielded, in document order.
                yield return new Tuple<int, string>((int)itemId, (string)itemText);
            }
        }

        static IEnumerable<Tuple<int, string>> GetMenuModifier()
        {
            // Only the id and text of each row are read; the rest of the row plays no part in the
            // result.
            var xml = GetXmlData("SELECT MenuModifierID, MenuModifierText, AdditionalCost FROM MenuModifiers WHERE MenuModifierInActive=False");
            if (xml == null)
                yield break;

            var modifierRows = xml.Descendants("DataRow");
            foreach (var dataRow in modifierRows)
            {
                var modifierId = dataRow.Descendants("MenuModifierID").FirstOrDefault();
                var modifierText = dataRow.Descendants("MenuModifierText").FirstOrDefault();
                if (modifierId == null || modifierText == null) continue;

                yield return new Tuple<int, string>((int)modifierId, (string)modifierText);
            }
        }

        #endregion
    }
}
