/*
 * Finds or creates the Aldelo records that online orders are filed under: a menu category and a
 * menu group, both named 'Online Ordering', and one menu item per online item name. Each lookup
 * runs a query through the COM API, parses the XML it returns and takes the first matching ID
 * element. When no row is found, it inserts one and calls itself once more with isSecondCall set.
 * If the row is still missing on that second call, it logs and throws. GetItemId also makes sure
 * the online category exists, and for items already in that category it rewrites their tax and
 * notification settings.
 */
using Newtonsoft.Json;
using CalvoLin.Core;
using System;
using System.Linq;
using System.Xml.Linq;
using NLog;

namespace CalvoLin.POS.Aldelo
{
    public partial class AldeloOrderCreator : IOrderCreator
    {
        /// <summary>
        /// isSecondCall ends the recursion, so a second miss after the insert throws instead of
        /// looping.
        /// </summary>
        private int GetOnlineCategory(bool isSecondCall = false)
        {
            var catsRes = _api.ExecuteGetXmlReturn("SELECT MenuCategoryID from MenuCategories where MenuCategoryText = 'Online Ordering'");
            var catsXml = (string)_api.ToXml(catsRes);

            var catIdEl = XElement.Parse(catsXml).Descendants("MenuCategoryID").FirstOrDefault();

            if (catIdEl == null)
            {
                if (isSecondCall)
                {
                    logger.Error("Error creating online category");
                    throw new Exception("Error creating online category");
                }

                // The new category is inserted with its inactive flag set and a fresh GUID, and
                // the recursive call then reads back the ID the database assigned.
                _api.ExecuteSQL("insert into MenuCategories (MenuCategoryText, MenuCategoryInActive, RowGUID) values ('Online Ordering', True, '" + Guid.NewGuid().ToString() + "')");
                return GetOnlineCategory(true);
            }

            return (int)catIdEl;
        }

        private int GetOnlineGroup(bool isSecondCall = false)
        {
            var groupsRes = _api.ExecuteGetXmlReturn("SELECT MenuGroupID from MenuGroups where MenuGroupText = 'Online Ordering'");
            var groupsXml = (string)_api.ToXml(groupsRes);

            var mgIdEl = XElement.Parse(groupsXml).Descendants("MenuGroupID").FirstOrDefault();

            if (mgIdEl == null)
            {
                if (isSecondCall)
                {
                    logger.Error("Error creating menu group");
                    throw new Exception("Error creating menu group");
                }

                // This follows the same pattern as the category: insert with DisplayIndex -1, the
                // inactive flag set and a fresh GUID, then query again for the assigned ID.
                _api.ExecuteSQL("insert into MenuGroups (MenuGroupText, DisplayIndex, MenuGroupInActive, RowGUID) values ('Online Ordering', -1, True, '" + Guid.NewGuid().ToString() + "')");
                return GetOnlineGroup(true);
            }

            return (int)mgIdEl;
        }

        private int GetItemId(string name, bool isSecondCall = false)
        {
            //only do this on the first pass
            if (!isSecondCall)
            {
                // Names are cut to 22 characters before escaping, so "Extra Large Pepperoni Pizza"
                // is looked up as "Extra Large Pepperoni " with its trailing space. The recursive
                // call passes the name already cut and escaped, which is why this step runs only
                // on the first pass.
                name = name.Length > 22 ?
                name.Substring(0, 22).EscapeQueryParam() :
                name.EscapeQueryParam();
            }

            var itemRes = _api.ExecuteGetXmlReturn("SELECT * from MenuItems where MenuItemText = '" + name + "'");
            var itemXml = (string)_api.ToXml(itemRes);

            XElement itemObj = XElement.Parse(itemXml);
            var itemIdEl = itemObj.Descendants("MenuItemID").FirstOrDefault();

            // This runs on every lookup, so the online category is created even when the item
            // already exists.
            int onlineCategoryId = GetOnlineCategory();

            if (itemIdEl == null)
            {
                if (isSecondCall)
                {
                    logger.Error("Error creating item");
                    throw new Exception("Error creating item");
                }

                // This is the notification value used when no printer mapping key appears in the
                // name.
                int printer = 2;
                //check printer mappings
                if (printerMappings != null && printerMappings.Any(m => name.ToLower().Contains(m.Key.ToLower())))
                {
                    // Mapping keys match as case-insensitive substrings of the item name, and the
                    // first match in dictionary enumeration order wins. For example, the name
                    // "Large Pizza" with the key "pizza" mapped to 3 gets notification 4.
                    printer = printerMappings.FirstOrDefault(m => name.ToLower().Contains(m.Key.ToLower())).Value + 1;
                }

                //need to insert the item before we have the GUID, so need to reselect
                int onlineGroupId = GetOnlineGroup();

                // The item is inserted inactive and taxable, with a default price of 0, under the
                // online category and group.
                var query = "insert into MenuItems (MenuItemText, MenuCategoryID, MenuGroupID, DisplayIndex, DefaultUnitPrice, MenuItemNotification, MenuItemTaxable, MenuItemInActive, MenuItemType, RowGUID) values ('" + name + "', " + onlineCategoryId.ToString() + ", " + onlineGroupId.ToString() + ", -1, 0, " + printer.ToString() + ", True, True, 1, '" + Guid.NewGuid().ToString() + "')";

                _api.ExecuteSQL(query);
                return GetItemId(name, true);
            }
            else //verify category and route settings
            {
                // Only items in the online category have their settings rewritten, and items filed
                // under any other category are returned unchanged.
                int onlineItemCategory = (int)itemObj.Descendants("MenuCategoryID").FirstOrDefault();
                if (onlineItemCategory == onlineCategoryId)
                {
                    int index = 2;
                    //check printer mappings
                    if (printerMappings != null && printerMappings.Any(m => name.ToLower().Contains(m.Key.ToLower())))
                    {
                        index = printerMappings.FirstOrDefault(m => name.ToLower().Contains(m.Key.ToLower())).Value + 1;
                    }

                    int id = (int)itemIdEl;

                    // Taxable and the mapped notification value are applied again on every lookup,
                    // so changes to printer mappings reach items created earlier.
                    var query = string.Format("update MenuItems set MenuItemTaxable = True, MenuItemNotification = {0} where MenuItemID = {1}", index, id);

                    _api.ExecuteSQL(query);
                }

                return (int)itemIdEl;
            }
        }
    }
}
