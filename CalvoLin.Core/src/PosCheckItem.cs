/*
 * One item on a POS check: its ids, name, notes, level, base price, and the modifiers attached to
 * it.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class PosCheckItem
    {
        public string id { get; set; }
        public string display_id { get; set; }
        public string name { get; set; }
        public string notes { get; set; }
        public string level { get; set; }
        public decimal base_price { get; set; }
        public List<PosCheckModifier> modifiers { get; set; }
    }
}
