/*
 * One modifier on a POS check item, with its own ids, name, level and price, plus the same fields
 * for the prefix applied to it.
 */
namespace CalvoLin.Core
{
    public class PosCheckModifier
    {
        public string id { get; set; }
        public string display_id { get; set; }
        public string name { get; set; }
        public string level { get; set; }
        public string prefix_id { get; set; }
        public string prefix_display_id { get; set; }
        public string prefix_name { get; set; }
        public string prefix_level { get; set; }
        public decimal price { get; set; }
        public decimal prefix_price { get; set; }
    }
}
