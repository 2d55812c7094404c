/*
 * Connects to a Micros 9700 POS in two ways: a TransactionServices6 web-service client that posts
 * orders as checks, and direct SQL Server queries against the POS database that read menu items,
 * discounts, printers, revenue centers, tenders, workstations, tables, users and the core version.
 * The constructor builds the service client and reads its interface version. CreateAllInOneCheck
 * stamps every request with that version. Each read method opens its own connection through
 * OpenDatabase into the shared conn field and closes it through CloseDatabase. Several of them are
 * iterator methods, so their query runs only when the caller enumerates the result. Errors are
 * logged with the method name and then rethrown.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using CalvoLin.Core;
using NLog;
using CalvoLin.POS.Micros9700TS6;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CalvoLin.POS.Micros9700 {
    class PosInterface {
        /// <summary>
        /// Service client used for heartbeats and posting checks; it is null when no service URL is
        /// configured, and RefreshApi replaces it.
        /// </summary>
        private TransactionServices6 api;
        /// <summary>
        /// Interface version reported by the service at construction, copied into every request
        /// header; it stays empty if the first heartbeat fails.
        /// </summary>
        private string strMICROSAPIVersion;
        /// <summary>
        /// One connection shared by all database methods; each OpenDatabase call replaces it, so
        /// only one query method should use it at a time.
        /// </summary>
        private SqlConnection conn;
        private Micros9700Settings settings;

        internal PosInterface(Micros9700Settings settings) {
            strMICROSAPIVersion = String.Empty;
            try {
                this.settings = settings;
                // RefreshApi must run first so that api is either a fresh client or null before
                // the heartbeat check.
                RefreshApi();
                if (api != null) {
                    if (api.HeartBeat()) {
                        strMICROSAPIVersion = api.GetVersion().InterfaceVersion;
                    }
                }
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface..ctor(this = {{{1}}}, {{{2}}})", e.GetType().Name, this, settings);
                throw;
            }
        }

        /// <summary>
        /// Builds a connection string from the settings with SQL authentication and opens it. It
        /// returns false instead of throwing on any failure, so callers simply skip their query and
        /// yield nothing. MultipleActiveResultSets lets more than one reader be open on the same
        /// connection.
        /// </summary>
        bool OpenDatabase() {
            try {
                conn = new SqlConnection();
                conn.ConnectionString = "Data Source=" + settings.DbServer + ";Initial Catalog=" + settings.DbName + ";User Id=" + settings.DbUserName + ";Password=" + settings.DbPassword + ";MultipleActiveResultSets=True";
                conn.Open();
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Closes and disposes the shared connection and swallows every exception, including the
        /// one thrown when conn was never created.
        /// </summary>
        void CloseDatabase() {
            try {
                conn.Close();
                conn.Dispose();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Tries to bring the shared connection back to a usable state: a Broken connection is
        /// closed and reopened, and a Closed one is reopened, with each step's errors ignored. If
        /// anything else throws here, such as reading State while conn is still null, the
        /// connection is rebuilt from scratch through CloseDatabase and OpenDatabase.
        /// </summary>
        void CheckDB() {
            try {
                if (conn.State == ConnectionState.Broken) {
                    try {
                        conn.Close();
                    } catch {
                    }
                    try {
                        conn.Open();
                    } catch {
                    }
                } else if (conn.State == ConnectionState.Closed) {
                    try {
                        conn.Open();
                    } catch {
                    }
                }
            } catch {
                CloseDatabase();
                OpenDatabase();
            }
        }

        /// <summary>
        /// Posts one order as a complete check, with header, guest data, menu items, condiments and
        /// an optional prepaid tender, in a single transaction. It returns the POS check number as
        /// a string when the order is accepted. It returns null when there is no client, the
        /// heartbeat fails, or all three attempts are rejected. Exceptions are logged and rethrown.
        /// </summary>
        internal string CreateAllInOneCheck(Order order) {
            try {

                if (api != null) {
                    if (api.HeartBeat()) {

                        var request = new PostTransactionRequest();
                        request.RequestHeader = new RequestHeader();
                        request.RequestHeader.ClientName = settings.Workstation;
                        request.RequestHeader.InterfaceVersion = strMICROSAPIVersion;

                        request.CheckHeaderRequest = new CheckHeaderRequest();
                        // The autofire time is set only when both date and ETA are present; they
                        // are joined with a space and parsed with the current culture. Otherwise
                        // the time is set to now but marked as not specified, so it is not sent as
                        // a real value.
                        if (!String.IsNullOrWhiteSpace(order.OrderDate) && !String.IsNullOrWhiteSpace(order.ETA)) {
                            request.CheckHeaderRequest.CheckAutofireTime = DateTime.Parse(order.OrderDate + " " + order.ETA);
                            request.CheckHeaderRequest.CheckAutofireTimeSpecified = true;
                        } else {
                            request.CheckHeaderRequest.CheckAutofireTime = DateTime.Now;
                            request.CheckHeaderRequest.CheckAutofireTimeSpecified = false;
                        }
                        // The order's short id becomes the check id, and the guest count is fixed
                        // at one.
                        request.CheckHeaderRequest.CheckId = order.ShortId.ToString();
                        request.CheckHeaderRequest.GuestCount = 1;
                        request.CheckHeaderRequest.GuestCountSpecified = true;

                        // Every guest text field starts as an empty string, and real values from
                        // the order overwrite it only when they are not blank.
                        request.CheckHeaderRequest.GuestInformation = new GuestInformation();
                        request.CheckHeaderRequest.GuestInformation.Address1 = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.Address2 = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.Address3 = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.FirstName = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.LastName = String.Empty;
                        if (!String.IsNullOrWhiteSpace(order.CustomerAddress)) {
                            request.CheckHeaderRequest.GuestInformation.Address1 = order.CustomerAddress;
                        }
                        if (!string.IsNullOrWhiteSpace(order.CustomerName)) {
                            // The name is split on spaces and the first two parts become first and
                            // last name. For example, "Ana Maria Lopez" gives FirstName "Ana" and
                            // LastName "Maria", and the third part is dropped. A single word sets
                            // only FirstName.
                            var name_parts = order.CustomerName.Split(new [] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (name_parts.Length > 0) request.CheckHeaderRequest.GuestInformation.FirstName = name_parts[0];
                            if (name_parts.Length > 1) request.CheckHeaderRequest.GuestInformation.LastName = name_parts[1];
                        }
                        request.CheckHeaderRequest.GuestInformation.GUID = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.ID = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.PhoneNum = order.CustomerPhone;
                        request.CheckHeaderRequest.GuestInformation.UserText1 = "Order Type: " + order.Type;
                        request.CheckHeaderRequest.GuestInformation.UserText2 = String.Empty;
                        request.CheckHeaderRequest.GuestInformation.UserText3 = String.Empty;
                        
                        // Only the exact, case-sensitive type "delivery" uses the delivery order
                        // type; any other value, including null, uses the takeout order type.
                        request.OrderTypeNumber = order.Type == "delivery" ? settings.DeliveryOrderTypeId : settings.TakeoutOrderTypeId;

                        // The array is sized for every item, every option, and one more slot when
                        // Paid is set and is not "0". For example, two items with three options in
                        // total and Paid "1" give 2 + 3 + 1 = 6 slots.
                        int numberOfItems = order.Items.Count() + order.Items.SelectMany(i => i.Options).Count();
                        if (!string.IsNullOrWhiteSpace(order.Paid) && order.Paid != "0") numberOfItems++;

                        request.CheckDetailEntries = new Object[numberOfItems];
                        // Running index into CheckDetailEntries, advanced after each entry so that
                        // items, their condiments and the tender appear in order.
                        int c = 0;

                        foreach (var item in order.Items) {
                            // Each item becomes a MenuItem at price level 1. Quantity is converted
                            // to Int16 and PosId is parsed as a long, so a PosId that is not
                            // numeric throws a FormatException and the whole post fails.
                            request.CheckDetailEntries[c++] = new MenuItem {
                                Count = Convert.ToInt16(item.Quantity),
                                ItemNumber = long.Parse(item.PosId),
                                PriceLevel = 1,
                                Price = item.TotalPrice,
                                ReferenceEntry = item.Name
                            };

                            // Options with a blank PosId are left out. Each remaining option
                            // becomes a condiment with count 1, placed right after its parent
                            // item.
                            foreach (var option in item.Options.Where(o => !string.IsNullOrWhiteSpace(o.PosId))) {
                                var condiment = new Condiment {
                                    Count = 1,
                                    ItemNumber = long.Parse(option.PosId),
                                    PriceLevel = 1,
                                    Price = option.Price,
                                    ReferenceEntry = option.Name
                                };
                                request.CheckDetailEntries[c++] = condiment;
                            }
                        }

                        // The tender is added only when the order is paid and a prepaid tender id
                        // above zero is configured. It carries the order total and tip.
                        if (!string.IsNullOrWhiteSpace(order.Paid) && order.Paid != "0" && settings.PrepaidTenderTypeId > 0) {
                            var cash = new CashTender { Amount = order.Total, TenderMediaNumber = settings.PrepaidTenderTypeId, TipAmount = order.Tip };
                            request.CheckDetailEntries[c++] = cash;
                        }

                        // Up to three attempts are made. After each rejection the method waits 500
                        // ms, including after the last one, before it falls through to return
                        // null.
                        for (int i = 0; i < 3; i++) {
                            var response = api.PostTransaction(request);
                            if (response.OrderAccepted) {
                                // After an accepted post, the shared database connection is
                                // reopened if it was closed or broken.
                                CheckDB();
                                return response.CheckHeaderResponse.CheckNumber.ToString();
                            } else {
                                foreach (var error in response.OperationResult.Errors) {
                                    // The error text is lower-cased before matching. A rejection
                                    // saying the client name is already in use recreates the
                                    // service client, so the next attempt runs on a new instance.
                                    if (error.ErrorText.ToLower().Contains("client name") && error.ErrorText.ToLower().Contains("already in use")) {
                                        RefreshApi();
                                    }
                                }
                                System.Threading.Thread.Sleep(500);
                            }
                        }
                    }
                }

                return null;
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.CreateAllInOneCheck(this = {{{1}}}, {{{2}}})", e.GetType().Name, this, order);
                throw;
            }
        }

        /// <summary>
        /// Disposes any current client and creates a new one for the configured service URL. With a
        /// blank URL, api stays null, and the methods that post orders return null without calling
        /// the service.
        /// </summary>
        internal void RefreshApi() {
            try {
                if (api != null) {
                    api.Dispose();
                    api = null;
                }

                if (!String.IsNullOrWhiteSpace(settings.ServiceUrl))
                    api = new TransactionServices6(settings.ServiceUrl);
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.RefreshApi(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Builds the menu from two queries on one connection. The first reads non-condiment items,
        /// using a left join to Condiment where CondimentID is null. The second reads condiment
        /// items, where CondimentID is not null. Both group rows into categories by family group
        /// name. If the database cannot be opened, an empty list is returned.
        /// </summary>
        internal List<PosMenuCategory> GetMenuItems() {
            try {
                var cats = new List<PosMenuCategory>();

                if (OpenDatabase()) {
                    // Rows are ordered by object number, then by auto and main menu level indexes
                    // in descending order, so categories are created in the order in which their
                    // first item appears.
                    string query = "Select aml.AutoMenuLvlIndex, mml.MenuLvlIndex, mim.ObjectNumber, mid.MenuItemDefID, st.StringText, fg.FamGrpID, fgst.StringText As CategoryName, mip.Price, hu.RevCtrID From microsdb.Menu_Item_Master mim (nolock) Join microsdb.Menu_Item_Definition mid (nolock) On mim.MenuItemMasterID = mid.MenuItemMasterID Join  microsdb.Menu_Item_class mic (nolock) On mid.MenuItemClassID = mic.MenuItemClassID Left Join microsdb.Condiment c (nolock) On mic.MenuItemClassID = c.MenuItemClassID Join microsdb.HIERARCHY_STRUCTURE hs (nolock) On mic.HierStrucID = hs.HierStrucID Join microsdb.HIERARCHY_Unit hu (nolock) On hs.HierUnitID = hu.HierUnitID Join microsdb.Menu_Item_Price mip (nolock) On mid.MenuItemDefID = mip.MenuItemDefID Left Join microsdb.Main_Menu_Level mml with(nolock) On mip.HierStrucID = mml.HierStrucID And mip.MenuLvlIndex = mml.MenuLvlIndex And mml.IsDeleted = 0 And mml.IsVisible = 1 Left Join microsdb.Auto_Menu_Level aml with (nolock) On aml.MainMenuLvlID = mml.MenuLvlIndex And aml.IsDeleted = 0 And aml.IsVisible = 1 Join microsdb.String_Table st (nolock) On mim.NameID = st.StringNumberID Join microsdb.Family_Group fg (nolock) On mim.FamGrpID = fg.FamGrpID Join microsdb.String_Table fgst (nolock) On fg.NameID = fgst.StringNumberID Where mim.IsDeleted = 0 and mim.IsVisible = 1 and st.IsDeleted = 0 and st.IsVisible = 1 and c.CondimentID is null Order By mim.objectnumber, aml.AutoMenuLvlIndex desc, mml.MenuLvlIndex desc";

                    using (SqlCommand cmd = new SqlCommand(query, conn)) {
                        using (SqlDataReader r = cmd.ExecuteReader()) {
                            while (r.Read()) {
                                var itemId = r["MenuItemDefID"].ToString();
                                var itemNumber = r["ObjectNumber"].ToString();
                                var itemName = r["StringText"].ToString();
                                var familyGroup = r["FamGrpID"].ToString();
                                var categoryName = r["CategoryName"].ToString();
                                var price = r["Price"].ToString();
                                var revenueId = r["RevCtrID"].ToString();

                                // Categories are matched by exact name with a linear search in
                                // cats; it is shared by both passes, so the second pass adds to
                                // the categories the first pass created.
                                var cat = cats.FirstOrDefault(c => c.name == categoryName);
                                if (cat == null) {
                                    cat = new PosMenuCategory {
                                        items = new List<PosItem>(),
                                        modifiers = new List<PosItem>(),
                                        name = categoryName
                                    };
                                    cats.Add(cat);
                                }

                                // The menu item definition id, not the object number, becomes the
                                // item id; the price is passed on as the database text.
                                cat.items.Add(new PosItem {
                                    id = Convert.ToInt32(itemId),
                                    name = itemName,
                                    price = price
                                });
                            }
                        }
                    }

                    // This query leaves out the menu level joins and the ordering, so modifiers
                    // are kept in whatever order the server returns them.
                    query = "SELECT mim.ObjectNumber, mid.MenuItemDefID, st.StringText, fg.FamGrpID, fgst.StringText as CategoryName, mip.Price, hu.RevCtrID FROM microsdb.Menu_Item_Master mim (nolock) INNER JOIN  microsdb.Menu_Item_Definition mid (nolock) on mim.MenuItemMasterID = mid.MenuItemMasterID INNER JOIN  microsdb.Menu_Item_class mic (nolock) on mid.MenuItemClassID = mic.MenuItemClassID LEFT JOIN microsdb.Condiment c (nolock) on mic.MenuItemClassID = c.MenuItemClassID INNER JOIN microsdb.HIERARCHY_STRUCTURE hs (nolock) on mic.HierStrucID = hs.HierStrucID INNER JOIN microsdb.HIERARCHY_Unit hu (nolock) on hs.HierUnitID = hu.HierUnitID INNER JOIN microsdb.Menu_Item_Price mip (nolock) on mid.MenuItemDefID = mip.MenuItemDefID INNER JOIN microsdb.String_Table st (nolock) on mim.NameID = st.StringNumberID INNER JOIN microsdb.Family_Group fg (nolock) on mim.FamGrpID = fg.FamGrpID INNER JOIN microsdb.String_Table fgst (nolock) on fg.NameID = fgst.StringNumberID WHERE mim.IsDeleted = 0 and mim.IsVisible = 1 and st.IsDeleted = 0 and st.IsVisible = 1 and c.CondimentID is not null";
                    using (SqlCommand cmd = new SqlCommand( query, conn)) {
                        using (SqlDataReader r = cmd.ExecuteReader()) {
                            while (r.Read()) {
                                var itemId = r["MenuItemDefID"].ToString();
                                var itemNumber = r["ObjectNumber"].ToString();
                                var itemName = r["StringText"].ToString();
                                var familyGroup = r["FamGrpID"].ToString();
                                var categoryName = r["CategoryName"].ToString();
                                var price = r["Price"].ToString();
                                var revenueId = r["RevCtrID"].ToString();

                                var cat = cats.FirstOrDefault(c => c.name == categoryName);
                                if (cat == null) {
                                    // A category that has only condiments is created here, and its
                                    // items list stays empty.
                                    cat = new PosMenuCategory {
                                        items = new List<PosItem>(),
                                        modifiers = new List<PosItem>(),
                                        name = categoryName
                                    };
                                    cats.Add(cat);
                                }

                                cat.modifiers.Add(new PosItem {
                                    id = Convert.ToInt32(itemId),
                                    name = itemName,
                                    price = price
                                });
                            }
                        }
                    }

                    CloseDatabase();
                }
                
                return cats;

            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetMenuItems(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Returns discounts keyed by object number; a missing revenue center is turned into 0 in
        /// SQL, but only the key and name columns are read.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetDiscountTypes() {
            try {
                return this.GetNamedItems("SELECT d.ObjectNumber, st.StringText, isnull(hu.RevCtrID, 0) as RevCtrID  FROM microsdb.Discount d (nolock) INNER JOIN microsdb.HIERARCHY_STRUCTURE hs (nolock) on d.HierStrucID = hs.HierStrucID inner join microsdb.Hierarchy_Unit hu (nolock) on hs.HierUnitID = hu.HierUnitID INNER JOIN microsdb.String_Table st (nolock) on d.NameID = st.StringNumberID WHERE st.IsDeleted = 0 and st.IsVisible = 1", "ObjectNumber", "StringText");
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetDiscountTypes(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Order devices are keyed by their id, and the device name comes from the header string.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetPrinters() {
            try {
                return GetNamedItems( "SELECT od.OrderDeviceID, st.StringText FROM microsdb.STRING_TABLE st (nolock) INNER JOIN microsdb.ORDER_DEVICE od (nolock) ON st.StringNumberID = od.HeaderID", "OrderDeviceID", "StringText");
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetPrinters(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Revenue centers are keyed by id, with the name taken from the linked hierarchy unit.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetRevenueCenters()
        {
            try {
                return GetNamedItems("SELECT rc.RevCtrID, st.StringText FROM microsdb.Revenue_Center rc (nolock) INNER JOIN microsdb.Hierarchy_Unit hu (nolock) on rc.RevCtrID = hu.RevCtrID INNER JOIN microsdb.String_Table st (nolock) on hu.NameID = st.StringNumberID WHERE st.IsDeleted = 0 and st.IsVisible = 1", "RevCtrID", "StringText");
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetRevenueCenters(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Tender media are filtered by type and deleted flag in SQL and keyed by object number.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetTenderTypes() {
            try {
                return GetNamedItems("SELECT st.StringText, tm.ObjectNumber FROM microsdb.STRING_TABLE st (nolock) INNER JOIN microsdb.TENDER_MEDIA tm (nolock) on tm.NameID = st.StringNumberID WHERE tm.TendMedType = 1 and tm.IsDeleted = 0", "ObjectNumber", "StringText");
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetTenderTypes(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Workstations are filtered by type, subtype, deleted flag and a non-null address, keyed
        /// by object number and named by internal name. A workstation linked to several revenue
        /// centers can appear once per link.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetWorkstations() {
            try {
                return GetNamedItems("SELECT ws.ObjectNumber, ws.NameInternal, ws.PcwsAddress, wsr.RevCtrID FROM microsdb.Workstation ws (nolock) INNER JOIN microsdb.Workstation_Rev_Ctr_Touchscrn wsr (nolock) on ws.WorkstationID = wsr.WorkstationID WHERE ws.WkstaType=8 and ws.WkstaSubType=4 and ws.IsDeleted=0 and ws.PcwsAddress is not null", "ObjectNumber", "NameInternal");
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetWorkstations(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Runs a query and yields one id and name pair per row, read from the two named columns.
        /// Both values are trimmed, and a row is skipped when either one is blank. As an iterator,
        /// it opens the connection only on the first MoveNext, and it reaches CloseDatabase only
        /// after the caller enumerates to the end.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetNamedItems(string query, string keyFieldName, string valueFieldName = null) {
            if (OpenDatabase()) {
                using (SqlCommand cmd = new SqlCommand(query, conn)) {
                    using (SqlDataReader r = cmd.ExecuteReader()) {
                        while (r.Read()) {
                            string key = r[keyFieldName].ToString().Trim();
                            string value = r[valueFieldName].ToString().Trim();
                            if (!string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(key))
                                yield return new PosNamedItem() { id = key, name = value };
                        }
                    }
                }
                CloseDatabase();
            }
        }

        /// <summary>
        /// Dining tables that are not deleted and are visible, keyed by table id.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetTables() {
            try {
                return this.GetNamedItems("SELECT dt.DiningTableID, st.StringText, hu.RevCtrID FROM microsdb.Dining_Table dt (nolock) INNER JOIN microsdb.String_Table st (nolock) on dt.NameID = st.StringNumberID INNER JOIN microsdb.Hierarchy_Structure hs (nolock) on dt.HierStrucID = hs.HierStrucID INNER JOIN microsdb.Hierarchy_Unit hu (nolock) on hs.HierUnitID = hu.HierUnitID WHERE st.IsDeleted = 0 and st.IsVisible = 1 and dt.IsDeleted = 0 and dt.IsVisible = 1", "DiningTableID", "StringText" );
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetTables(this = {{{1}}})", e.GetType().Name, this);
                throw;
            }
        }

        /// <summary>
        /// Yields one user per employee that is not deleted and is visible, using the id number as
        /// the username. Like GetNamedItems, this is an iterator and runs only when enumerated.
        /// </summary>
        internal IEnumerable<PosUser> GetUsers() {
            if (OpenDatabase()) {
                using (SqlCommand cmd =
                    new SqlCommand(
                        "SELECT e.EmployeeID, fnst.StringText as FirstName, lnst.StringText as LastName, IdNumber, RevCtrID FROM microsdb.Employee e (nolock) INNER JOIN microsdb.String_Table fnst (nolock) on e.FirstNameID = fnst.StringNumberID INNER JOIN microsdb.String_Table lnst (nolock) on e.LastNameID = lnst.StringNumberID where e.IsDeleted = 0 and e.IsVisible = 1",
                        conn)) {
                    using (SqlDataReader r = cmd.ExecuteReader()) {
                        while (r.Read())
                            yield return new PosUser() {
                                first_name = r["FirstName"].ToString(),
                                id = r["EmployeeID"].ToString(),
                                last_name = r["LastName"].ToString(),
                                username = r["IdNumber"].ToString()
                            };
                    }
                }
            }
            CloseDatabase();
        }

        /// <summary>
        /// Reads the highest version number from the core database table. The first row closes the
        /// connection and returns at once. It returns null when there is no row or the database
        /// cannot be opened. nodeOrder is used only in the warning log.
        /// </summary>
        internal string GetVersion(ref XmlNode nodeOrder) {
            try {
                if (OpenDatabase()) {
                    using (SqlCommand cmd = new SqlCommand("select max(VersionNum) as Version from CoreDB.dbo.CORE_VERSION_DB", conn)) {
                        using (SqlDataReader r = cmd.ExecuteReader()) {
                            while (r.Read()) {
                                string version = r["Version"].ToString();
                                CloseDatabase();
                                return version;
                            }
                        }
                    }
                    CloseDatabase();
                    return null;
                }
                return null;
            } catch (Exception e) {
                LogManager.GetCurrentClassLogger().Warn("{0}: PosInterface.GetVersion(this = {{{1}}}, {{{2}}})", e.GetType().Name, this, nodeOrder);
                throw;
            }
        }


    }
}
