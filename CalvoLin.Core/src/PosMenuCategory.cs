/*
 * A POS menu category holding its items, modifiers and menu items; AddItem files each new entry
 * into one of the first two lists by its condiment flag.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class PosMenuCategory
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<PosItem> items { get; set; }
        public List<PosItem> modifiers { get; set; }
        public List<MenuItem> menu_items { get; set; }

        /// <summary>
        /// Condiments go to the modifiers, everything else to the items.
        /// </summary>
        public void AddItem(string id, string name, string price, bool isCondiment)
        {
            var item = new PosItem() { id = id, name = name, price = price };
            // AddItem does not create the lists, so items and modifiers must be set beforehand or
            // this line throws; the price stays text.
            if (isCondiment)
                modifiers.Add(item);
            else
                items.Add(item);
        }
    }
}
