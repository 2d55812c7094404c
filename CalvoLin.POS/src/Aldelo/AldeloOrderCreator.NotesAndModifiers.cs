/*
 * Finds or creates the menu item that carries order notes, creates menu modifiers by name, and
 * trims customer phone numbers for storage. GetNoteItemId looks up the 'Note' item. If it is
 * missing, it inserts an inactive 'Online Ordering' category and group and a 'Note' item linked to
 * both, then calls itself once more to read the new id. CreateModifier inserts a row and then
 * reads its id back by the same truncated text.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CalvoLin.Core;
using NLog;

namespace CalvoLin.POS.Aldelo
{    
    public partial class AldeloOrderCreator : IOrderCreator
    {
        /// <summary>
        /// The flag allows only one round of creation: if the item is still missing on the second
        /// call, an exception is thrown instead of recursing again.
        /// </summary>
        private int GetNoteItemId(bool isSecondCall = false)
        {
            dynamic result = _api.ExecuteGetXmlReturn("SELECT * from MenuItems where MenuItemText = 'Note'");
            string xmlString = (string)result.ToXml();
            XElement element = XElement.Parse(xmlString);
            // When several rows match, only the first MenuItemID returned is used.
            XElement menuItemId = element.Descendants("MenuItemID").FirstOrDefault();

            if (menuItemId == null)
            {
                if (isSecondCall)
                {
                    logger.Error("Error creating notes");
                    throw new Exception("Error creating notes");
                }
                // Each insert gets a fresh GUID as its RowGUID, and the new category and group are
                // inserted inactive.
                _api.ExecuteSQL("insert into MenuCategories (MenuCategoryText, MenuCategoryInActive, RowGUID) values ('Online Ordering', True, '" + Guid.NewGuid().ToString() + "')");

                // The id is read back by text, so if several categories share this text, the first
                // one returned is linked.
                var getCat = _api.ExecuteGetXmlReturn("SELECT MenuCategoryID from MenuCategories where MenuCategoryText = 'Online Ordering'");
                string categoryXml = (string)getCat.ToXml();
                XElement categoryElement = XElement.Parse(categoryXml);
                XElement menuCategoryId = categoryElement.Descendants("MenuCategoryID").FirstOrDefault();
                if (menuCategoryId == null)
                {
                    logger.Error("Error creating notes, adding category failed");
                    throw new Exception("Error creating notes, adding category failed");
                }                

                _api.ExecuteSQL("insert into MenuGroups (MenuGroupText, DisplayIndex, MenuGroupInActive, RowGUID) values ('Online Ordering', -1, True, '" + Guid.NewGuid().ToString() + "')");

                var getGroup = _api.ExecuteGetXmlReturn("SELECT MenuGroupID from MenuGroups where MenuGroupText = 'Online Ordering'");
                string groupXml = (string)getGroup.ToXml();
                XElement groupElement = XElement.Parse(groupXml);
                XElement menuGroupId = groupElement.Descendants("MenuGroupID").FirstOrDefault();
                if (menuGroupId == null)
                {
                    logger.Error("Error creating notes, adding group failed");
                    throw new Exception("Error creating notes, adding group failed");
                }
                // These explicit XElement-to-int conversions throw if the element's value is not
                // an integer.
                int categoryId = (int)menuCategoryId;
                int groupId = (int)menuGroupId;

                string sqlDefaultDataForInsert = "insert into MenuItems (MenuItemText, MenuCategoryID, MenuGroupID, DisplayIndex, DefaultUnitPrice, MenuItemNotification, MenuItemInActive, MenuItemType, RowGUID) values ('Note', " +
                                categoryId.ToString() +
                                ", " +
                                groupId.ToString() +
                                ", -1, 0, 2, True, 1, '" + Guid.NewGuid().ToString() + "')";

                _api.ExecuteSQL(sqlDefaultDataForInsert);


                // Re-reads the id after the insert, with creation disabled for this second
                // attempt.
                return GetNoteItemId(true);
            }
                        
            return (int)menuItemId;
        }

        private string EscapeName(string name)
        {
            // Doubling single quotes lets the name sit inside a SQL string literal, e.g. O'Brien
            // becomes O''Brien.
            return name.Replace("'", "''");
        }

        private int CreateModifier(string name)
        {
            // Names are cut to 24 characters, so a 30-character name keeps only its first 24. The
            // same cut, unescaped text is used for the lookup, so it matches the stored value.
            name = name.Length > 24 ? name.Substring(0, 24) : name;
            
            string sqlDefaultDataForInsert = "insert into MenuModifiers (MenuModifierText, RowGUID) values ('" +
                            EscapeName(name) + "', '" + Guid.NewGuid().ToString() + "')";

            _api.ExecuteSQL(sqlDefaultDataForInsert);

            return Convert.ToInt32(_api.GetModifierIDFromText(name));
        }

        private string CustomerPhone(Order order)
        {
            // A null phone gives an empty string, and the digits-only result is cut to 15
            // characters.
            if (order.CustomerPhone == null)
                return string.Empty;
            string result = order.CustomerPhone.RemoveNonDigits();
            return result.Length > 15 ? result.Substring(0, 15) : result;
        }
    }
}
