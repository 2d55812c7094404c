/*
 * Holds one ordered menu item with its options and rewards. Computed views split the options into
 * pizza groups, keyed by group name and portion, and other groups, keyed by group name alone.
 * DisplayName joins size and name and is used by ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoLin.Core
{
    public class OrderItem
    {
        public string MenuItemId { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public decimal BasePrice { get; set; }
        public decimal TotalPrice { get; set; }
        public int Quantity { get; set; }
        public string PosId { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Starts as an empty list so the grouping properties work on a new item. If a caller
        /// assigns null, they throw.
        /// </summary>
        public IEnumerable<ItemOption> Options { get; set; }
        public IEnumerable<OrderItemReward> ItemRewards { get; set; }

        /// <summary>
        /// Recomputed on every read. Options with the same group name but different PizzaPortion
        /// values come out as separate groups.
        /// </summary>
        public IEnumerable<ItemOptionGroup> PizzaGroups
        {
            get
            {
                return Options.Where(o => o.IsPizza)
                                .GroupBy(o => new { GroupName = o.GroupName, PizzaPortion = o.PizzaPortion })
                                    .Select(g => new ItemOptionGroup() { Name = g.Key.GroupName, PizzaPortion = g.Key.PizzaPortion, Options = g.ToList() });
            }
        }

        public IEnumerable<ItemOptionGroup> NonPizzaGroups
        {
            get
            {
                // A null GroupName forms its own group, whose Name is null.
                return Options.Where(o => !o.IsPizza)
                                .GroupBy(o => o.GroupName)
                                    .Select(g => new ItemOptionGroup() { Name = g.Key, Options = g.ToList() });
            }
        }

        public IEnumerable<ItemOption> NonPizzaOptions
        {
            get
            {
                return Options.Where(o => !o.IsPizza);
            }
        }

        public string NoteDisplay
        {
            get
            {
                // Blank or whitespace notes give null instead of "".
                return !string.IsNullOrWhiteSpace(Notes) ? Notes : null;
            }
        }

        public string DisplayName
        {
            get
            {
                // A blank size drops out. Size "Large" and name "Pizza" give "Large Pizza", and no
                // size gives "Pizza", because Trim removes the leading space.
                var n = string.Empty;
                if (!string.IsNullOrWhiteSpace(Size))
                    n += Size;
                n += " " + Name;

                return n.Trim();
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    
        public OrderItem()
        {
            Options = new List<ItemOption>();
        }
    }
}
