/*
 * Groups item options under one name and an optional shared pizza portion.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class ItemOptionGroup
    {
        public string Name { get; set; }
        public string PizzaPortion { get; set; }
        public List<ItemOption> Options { get; set; }
    }
}
