/*
 * Turns one web order into an order in a COM point-of-sale application, then optionally records
 * its payment and prints it. The COM objects are created by ProgID and driven through dynamic
 * calls. The steps run in a fixed order: silence the application, resolve the customer, open the
 * order, add items with their modifiers and notes, add fees, discount, tip and checkout fields,
 * save, settle, restore visibility and print. Several COM calls are tried again with other
 * argument types (single then double, int then long, with or without a trailing flag) when a
 * signature is rejected. Failures before the save return false, and exceptions inside the main
 * block are rethrown after the application is made visible again.
 */
using System;
using System.Linq;
using CalvoLin.Core;
using NLog;
using VBA;

namespace CalvoLin.POS.Aldelo
{
    public partial class AldeloOrderCreator : IOrderCreator
    {
        /// <summary>
        /// Returns false when the customer cannot be resolved, the order cannot be opened, a long
        /// item note or the convenience fee cannot be added, or the first save fails; other
        /// failures inside the main block surface as exceptions.
        /// </summary>
        public bool ProcessOrder(Order order)
        {
            // The API object is kept in the _api field and replaced on every call; these two lines
            // sit outside any try, so a failure to resolve or create the COM class propagates
            // straight to the caller.
            Type apiType = Type.GetTypeFromProgID("AFR38.CAPIMethods");
            _api = Activator.CreateInstance(apiType);

            // Preload and initialize
            try
            {
                // A preload failure is only traced, and processing goes on with the same API
                // object.
                _api.PreloadApplication();
            }
            catch (Exception ex)
            {
                logger.TraceException("Error preloading API", ex);
            }
            
            // Make window (hwnd) no longer accessible
            try
            {
                // Silencing is needed before the order is built; each exit path after this point
                // calls MakeApplicationSilent(false) to undo it.
                _api.MakeApplicationSilent(true);
            }
            catch (Exception ex)
            {
                Error("Exception: " + ex.Message);
            }

            // Find or make new customer
            int customerId = 0;
            // An exception here leaves customerId at 0, so it is handled by the same check as a
            // lookup that returns 0.
            try
            {
                customerId = FindOrUpdateCustomer(order, false);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Creating or locating customer failed", ex);
                Error("Creating or locating customer failed; " + ex.Message);
            }
            
            if (customerId == 0)
            {
                _api.MakeApplicationSilent(false);
                Error("Error creating or updating customer, stopping order.");
                return false;
            }

            // The delivery charge is converted to single precision for NewOrder; with
            // sendDeliveryFeeToDeliveryComp set, a fee of 3.50 is also sent as the comp fee of
            // 3.50, otherwise that argument is 0.
            float deliveryFee = (float) order.DeliveryFee;
            float deliveryCompFee = sendDeliveryFeeToDeliveryComp ? deliveryFee : 0;
            Type orderEntryType = Type.GetTypeFromProgID("AFR38.COrderEntry");
            dynamic orderEntry = Activator.CreateInstance(orderEntryType);

            // The active-order collection is read before the new order exists and is later passed
            // by ref to the kitchen and bar print calls.
            object activeOrders = orderEntry.GetActiveOrderTransactionIndexes();
            // Counting is only for the trace log, so any failure here is ignored.
            try
            {
                logger.Trace("Active order count: " + ((dynamic)activeOrders).Count());
            }
            catch(Exception)
            {
            }

            // Only the exact lowercase string "delivery" maps to 4; "Delivery" or any other value
            // gets 2.
            int type = order.Type == "delivery" ? 4 : 2;
            try
            {
                Message("Creating order with delivery charge: " + deliveryFee);
                orderEntry.NewOrder(type, employeeId, false, 0, customerId, deliveryFee, deliveryCompFee, String.Empty, String.Empty);
            }
            catch (Exception ex)
            {
                _api.MakeApplicationSilent(false);
                Error("Error creating new order: " + ex.Message);
                logger.ErrorException("Error creating new order", ex);
                return false;
            }
            try
            {
                // Advance orders get both a date-time string in the current culture's "G" format
                // and the raw FireTime for the hold information.
                orderEntry.SetSpecificCustomerName(order.CustomerName);
                if (order.IsAdvanceOrder)
                {
                    string fireTime = order.FireTime.ToString("G");
                    orderEntry.SetOrderDateTime(fireTime);
                    orderEntry.SetHoldOrderInfo(order.FireTime);
                    Message("Setting hold date: " + fireTime);
                }
            
                // One transaction object is created for the whole order and passed by ref to every
                // MenuItemIncrement call below.
                Type transactionType = Type.GetTypeFromProgID("AFR38.COrderTransaction");
                object trans = Activator.CreateInstance(transactionType);

                // A note item id of 0 or less turns off all item notes, short or long.
                int noteItemId = GetNoteItemId(false);
            
                foreach (OrderItem item in order.Items)
                {
                    // Items that already carry a POS id use the configured price setting; items
                    // matched by name below always use the web price.
                    bool useWebPrice = useWebPrices;
                    if (string.IsNullOrWhiteSpace(item.PosId))
                    {
                        // An item without a POS id is looked up by name; when that fails the item
                        // is reported and left out of the order, and processing goes on with the
                        // next item.
                        int itemPosId = GetItemId(item.Name, false);
                        if (itemPosId > 0)
                        {
                            item.PosId = itemPosId.ToString();
                            useWebPrice = true;
                            // The size is kept as text in the notes, since the matched item id
                            // carries no size; size "L" with notes "no onions" becomes "Size: L -
                            // no onions", and size "0" adds nothing.
                            if (!string.IsNullOrWhiteSpace(item.Size) && item.Size != "0")
                            {
                                if (!string.IsNullOrWhiteSpace(item.Notes))
                                {
                                    item.Notes = "Size: " + item.Size + " - " + item.Notes;
                                }
                                else
                                {
                                    item.Notes = "Size: " + item.Size;
                                }
                            }
                        }
                        else
                        {
                            Error("Pos ID not configured in web system for item: " + item.Name);
                            continue;
                        }
                    }
                    // A POS id that is not an integer throws here, which leaves the order unsaved
                    // through the outer catch.
                    int posId = Convert.ToInt32(item.PosId);
                    object quantity = (float) item.Quantity;
                    // Price is dynamic so the same variable can carry a single first and a double
                    // in the retry.
                    dynamic price = Convert.ToSingle(item.BasePrice);
                    // When the COM call rejects single-precision quantity and price with
                    // ArgumentException, the same add is tried once with doubles; a second
                    // rejection passes the member name to LogMethodInfo and rethrows.
                    try
                    {
                        AddItem(order, orderEntry, ref trans, item, useWebPrice, posId, ref quantity, price);
                    }
                    catch (ArgumentException)
                    {
                        quantity = (double) item.Quantity;
                        price = Convert.ToDouble(item.BasePrice);
                        try
                        {
                            AddItem(order, orderEntry, ref trans, item, useWebPrice, posId, ref quantity, price);
                        }
                        catch (ArgumentException)
                        {
                            LogMethodInfo(orderEntryType, "MenuItemIncrement");
                            throw;
                        }
                    }
                    orderEntry.UpdateGuestReceipt();
                
                    // Notes of at most 40 characters are set directly on the item's own line;
                    // longer ones are added as separate note items after the options.
                    if (!string.IsNullOrWhiteSpace(item.Notes) && noteItemId > 0 && item.Notes.Length <= 40)
                    {
                        orderEntry.SetShortNote(orderEntry.GetLastTransactionIndex(), item.Notes);
                        orderEntry.UpdateGuestReceipt();
                    }

                    // Modifiers are attached to the last transaction index, which still points at
                    // the item because long-note items are only added after this loop.
                    foreach (ItemOption option in item.Options)
                    {
                        // Each unit of an option's quantity adds the modifier once, so quantity 2
                        // adds it twice and quantity 0 adds nothing.
                        for (int i = 0; i < option.Quantity; i++)
                        {
                            if (string.IsNullOrWhiteSpace(option.PosId))
                            {
                                // Only the text after the last colon is looked up: "Cheese: Extra"
                                // becomes "Extra", and "a:b:c" becomes "c".
                                string lookupName = option.Name.Contains(":") ? option.Name.Split(':').Last().Trim() : option.Name;
                                var id = Convert.ToInt32(_api.GetModifierIDFromText(lookupName));

                                if (id > 0)
                                {
                                    orderEntry.AddModifierToTransaction(orderEntry.GetLastTransactionIndex(), id, (float) option.Price, false);
                                }
                                else
                                {
                                    // An option name unknown to the POS gets a new modifier; only
                                    // if that also yields no id is the option reported and
                                    // skipped.
                                    id = CreateModifier(lookupName);
                                    if (id > 0)
                                    {
                                        orderEntry.AddModifierToTransaction(orderEntry.GetLastTransactionIndex(), id, (float) option.Price, false);
                                    }
                                    else
                                    {
                                        Error("POS ID not configured in web system for option: " + option.Name + " on item: " + item.Name);
                                    }
                                }
                            }
                            else
                            {
                                int optionPosId = Convert.ToInt32(option.PosId);
                            
                                // With POS option prices, an empty string is passed in place of
                                // the price; otherwise the web price is sent as a single.
                                if (usePosOptionPrices)
                                {
                                    orderEntry.AddModifierToTransaction(orderEntry.GetLastTransactionIndex(), optionPosId, String.Empty, false);
                                }
                                else
                                {
                                    orderEntry.AddModifierToTransaction(orderEntry.GetLastTransactionIndex(), optionPosId, (float)option.Price, false);
                                }
                                orderEntry.UpdateGuestReceipt();
                            }
                        }
                    }
                
                    if (!string.IsNullOrWhiteSpace(item.Notes) && noteItemId > 0 && item.Notes.Length > 40)
                    {
                        // Each chunk becomes its own note item, created with the item's quantity
                        // variable and the shared transaction, then labelled with SetShortNote on
                        // that new line.
                        foreach (string note in SplitString(item.Notes, 40))
                        {
                            // Aldelo needs notes split in substrings of 40 or less characters
                            try
                            {
                                if (orderEntry.MenuItemIncrement(noteItemId, 0, false, ref quantity, false,
                                    String.Empty, 0, -1, ref trans) != true)
                                {
                                    Error("Error adding custom checkout field notes to order.");
                                    // Returning here leaves the order unsaved; the application is
                                    // made visible again, as the catch-all handler below does on
                                    // exceptions.
                                    _api.MakeApplicationSilent(false);
                                    return false;
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception from adding a note item passes the member name to
                                // LogMethodInfo and is rethrown to the outer catch.
                                LogMethodInfo(orderEntryType, "MenuItemIncrement");
                                throw;
                            }
                            
                            orderEntry.SetShortNote(orderEntry.GetLastTransactionIndex(), note);
                            orderEntry.UpdateGuestReceipt();
                        }
                    }
                }

                // Add convenience fee
                if (convenienceFeeId > 0)
                {
                    // The fee item is added with amount 1 as a single first, and as a double after
                    // an ArgumentException; a false result stops the order unsaved.
                    try
                    {
                        object amount = 1f;
                        if (orderEntry.MenuItemIncrement(convenienceFeeId, 0, false, ref amount, false,
                                String.Empty, 0, -1, ref trans) != true)
                        {
                            Error("Error adding convenience fee to order.");
                            _api.MakeApplicationSilent(false);
                            return false;
                        }
                    }
                    catch (ArgumentException)
                    {
                        // Only this second attempt is reached through ArgumentException; an
                        // exception thrown here logs the member and is rethrown.
                        try
                        {
                            object amount = 1d;
                            if (orderEntry.MenuItemIncrement(convenienceFeeId, 0, false, ref amount, false,
                                String.Empty, 0, -1, ref trans) != true)
                            {
                                Error("Error adding convenience fee to order.");
                                _api.MakeApplicationSilent(false);
                                return false;
                            }
                        }
                        catch (Exception)
                        {
                            LogMethodInfo(orderEntryType, "MenuItemIncrement");
                            throw;
                        }
                    }
                    catch (Exception)
                    {
                        // Any other exception from the first attempt goes straight to logging and
                        // rethrow, without the double retry.
                        LogMethodInfo(orderEntryType, "MenuItemIncrement");
                        throw;
                    }

                    orderEntry.UpdateGuestReceipt();
                }

                // A coupon total of zero or less adds no discount; a positive one is applied as a
                // cash discount under the configured employee.
                if (order.CouponTotal > 0)
                {
                    orderEntry.SetCashDiscountAmount((float)order.CouponTotal, employeeId);
                    orderEntry.UpdateGuestReceipt();
                }

                if (order.Tip > 0)
                {
                    // The tip goes through as a double, unlike the single-precision amounts used
                    // elsewhere.
                    orderEntry.SetCashGratuity(Convert.ToDouble(order.Tip));
                    orderEntry.UpdateGuestReceipt();
                }

                // Each checkout field is entered in chunks of up to 40 characters, each chunk as a
                // note item. A failed add here is reported and its chunk skipped, so no other line's
                // note is overwritten, but processing continues, unlike item notes.
                if (!string.IsNullOrWhiteSpace(order.Fields))
                {
                    // The guard tests order.Fields, while the chunks come from
                    // order.CheckoutFields.
                    foreach (string orderFields in order.CheckoutFields)
                    {
                        foreach (string field in SplitString(orderFields, 40))
                        {
                            try
                            {
                                object noteQuantity = 1f;
                                if (orderEntry.MenuItemIncrement(noteItemId, 0, false, ref noteQuantity, false,
                                    String.Empty, 0, -1, ref trans) != true)
                                {
                                    Error("Error adding custom checkout field notes to order.");
                                    continue;
                                }
                            }
                            catch (ArgumentException)
                            {
                                // The double retry mirrors the fee logic; its continue also skips
                                // the SetShortNote for that chunk.
                                try
                                {
                                    object noteQuantity = 1d;
                                    if (orderEntry.MenuItemIncrement(noteItemId, 0, false, ref noteQuantity, false,
                                        String.Empty, 0, -1, ref trans) != true)
                                    {
                                        Error("Error adding custom checkout field notes to order.");
                                        continue;
                                    }
                                }
                                catch (Exception)
                                {
                                    LogMethodInfo(orderEntryType, "MenuItemIncrement");
                                    throw;
                                }
                            }
                            catch (Exception)
                            {
                                LogMethodInfo(orderEntryType, "MenuItemIncrement");
                                throw;
                            }

                            // The note text is written to the last transaction index, which is the
                            // note item just added.
                            orderEntry.SetShortNote(orderEntry.GetLastTransactionIndex(), field);
                            orderEntry.UpdateGuestReceipt();
                        }

                    }
                }

                bool showDialog = false;
                // A save failure is reported and stops the order before payment and printing.
                if (orderEntry.SaveOrder(false, ref showDialog))
                {
                    // The POS order id is copied back to the web order, and a failure there is
                    // ignored because the order is already saved.
                    string orderId = orderEntry.GetOrderID().ToString();
                    try
                    {
                        CommonDataUpdater.SetPosId(order, orderId);
                    }
                    catch (Exception)
                    { }
                    // The amount due is shown in the current culture's currency format.
                    Message("Order Saved. Order Id: " + orderId + ", " + orderEntry.GetAmountDue().ToString("c"));
                }
                else
                {
                    Error("Order Save Failed for Order Id " + order.Id);
                    _api.MakeApplicationSilent(false);
                    return false;
                }

                // Any Paid value other than the exact string "0", including null, leads to
                // settlement.
                if (order.Paid != "0")
                {
                    int cardType = 9; // Use 9 for cash

                    // With processCreditAsAtm set, every payment is recorded as type 9; otherwise
                    // visa, master, american_express and discover map to 3, 4, 5 and 6, and any
                    // other card type stays 9.
                    if (!processCreditAsAtm) 
                    {
                        switch (order.CardType)
                        {
                            case "visa":
                                cardType = 3;
                                break;
                            case "master":
                                cardType = 4;
                                break;
                            case "american_express":
                                cardType = 5;
                                break;
                            case "discover":
                                cardType = 6;
                                break;
                        }
                    }
                
                    // Settlement uses its own COM objects: an employee file loaded for the order's
                    // employee is passed by ref to LoadOrder, and then the full order total is
                    // recorded as a single-precision payment.
                    Type settleType = Type.GetTypeFromProgID("AFR38.CSettleOrder");
                    dynamic settleOrder = Activator.CreateInstance(settleType);

                    Type employeeFileType = Type.GetTypeFromProgID("AFR38.CEmployeeFile");
                    object employeeFile = Activator.CreateInstance(employeeFileType);

                    // Load data
                    ((dynamic)employeeFile).LoadData(orderEntry.GetEmployeeID(), false);
                    settleOrder.LoadOrder(orderEntry.GetOrderID(), ref employeeFile, false);
                    settleOrder.ReceivedPayment(cardType, (float) order.Total);

                    if (closeCreditChecks)
                    {
                        // Closing the check depends on its own setting, separate from the status
                        // change below.
                        settleOrder.CloseCheck(false, 0, 0, String.Empty, true);
                    }

                    if (settleCreditChecks)
                    {
                        // The status is written on the order header, and the second SaveOrder
                        // below stores it; that save's result is not checked.
                        orderEntry.GetOrderHeader().OrderStatus = 2;
                    }

                    bool doPrint = false;
                    orderEntry.SaveOrder(false, ref doPrint);
                }

                // The application is made visible again before printing, so print failures happen
                // with it visible; the outer catch repeats this call anyway.
                _api.MakeApplicationSilent(false);

                // Each print type is controlled by its own setting, and any combination may run.
                if (autoPrintGuestReceipt)
                {
                    orderEntry.PrintGuestReceipt(false, false, 1);
                }
            
                // Kitchen printing tries nine call shapes in turn: the active-order collection
                // with int, long, int again, long plus false and int plus false, then an empty
                // collection with int, long, long plus false and int plus false. Each catch moves
                // on to the next shape.
                if (autoPrintKitchen)
                {
                    VBA.Collection emptyCollection = new VBACollection();
                    try
                    {
                        try
                        {
                            logger.Trace("Calling PrintKitchenReceipt");
                            orderEntry.PrintKitchenReceipt(ref activeOrders, 0);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                logger.Trace("Calling PrintKitchenReceipt with 2015 interface");
                                orderEntry.PrintKitchenReceipt(ref activeOrders, 0L);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    logger.Trace("COM exception caught calling PrintKitchenReceipt with 2015 interface");
                                    orderEntry.PrintKitchenReceipt(ref activeOrders, 0);
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        logger.Trace(
                                            "COM exception caught calling PrintKitchenReceipt with 2015 interface, trying with boolean + long");
                                        orderEntry.PrintKitchenReceipt(ref activeOrders, 0L, false);
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            logger.Trace(
                                                "COM exception caught calling PrintKitchenReceipt with 2015 interface, trying with boolean + int");
                                            orderEntry.PrintKitchenReceipt(ref activeOrders, 0, false);
                                        }
                                        catch (Exception)
                                        {
                                            try
                                            {
                                                logger.Trace("Calling PrintKitchenReceipt 2");
                                                orderEntry.PrintKitchenReceipt(ref emptyCollection, 0);
                                            }
                                            catch (Exception)
                                            {
                                                try
                                                {
                                                    logger.Trace("Calling PrintKitchenReceipt with 2015 interface 2");
                                                    orderEntry.PrintKitchenReceipt(ref emptyCollection, 0L);
                                                }
                                                catch (Exception)
                                                {
                                                    try
                                                    {
                                                        logger.Trace(
                                                            "COM exception caught calling PrintKitchenReceipt with 2015 interface, trying with boolean + long 2");
                                                        orderEntry.PrintKitchenReceipt(ref emptyCollection, 0L, false);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        logger.Trace(
                                                            "COM exception caught calling PrintKitchenReceipt with 2015 interface, trying with boolean + int 2");
                                                        orderEntry.PrintKitchenReceipt(ref emptyCollection, 0, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Only a failure of the last shape reaches this handler, which passes the
                        // member name to LogMethodInfo and rethrows.
                        LogMethodInfo(orderEntryType, "PrintKitchenReceipt");
                        throw;
                    }
                }
                // Bar printing tries the empty collection with an int, then with a long, and then
                // the active-order collection with an int, always passing true.
                if (autoPrintBar)
                {
                    VBA.Collection emptyCollection = new VBACollection();
                    try
                    {
                        try
                        {
                            orderEntry.PrintBarReceipt(ref emptyCollection, 0, true);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                orderEntry.PrintBarReceipt(ref emptyCollection, 0L, true);
                            }
                            catch (Exception)
                            {
                                orderEntry.PrintBarReceipt(ref activeOrders, 0, true);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        LogMethodInfo(orderEntryType, "PrintBarReceipt");
                        throw;
                    }
                }
                if (autoPrintPackager)
                {
                    try
                    {
                        // A failed packager or pizza print, like the earlier prints, is rethrown
                        // after logging, so the method throws even though the order is already
                        // saved.
                        orderEntry.OutputPackagerReceipt(false, 1);
                    }
                    catch (Exception)
                    {
                        LogMethodInfo(orderEntryType, "OutputPackagerReceipt");
                        throw;
                    }
                }
                if (autoPrintPizza)
                {
                    try
                    {
                        orderEntry.PrintPizzaLabels(false);
                    }
                    catch (Exception)
                    {
                        LogMethodInfo(orderEntryType, "PrintPizzaLabels");
                        throw;
                    }
                }
            }
            catch (Exception)
            {
                // Restoring visibility is best effort, and its own failure is swallowed so the
                // original exception is the one rethrown.
                try
                {
                    _api.MakeApplicationSilent(false);
                }
                catch (Exception)
                {
                }
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }

            // A true result covers skipped items and unmatched options, which are only reported
            // through Error.
            return true;
            
        }
    }
}
