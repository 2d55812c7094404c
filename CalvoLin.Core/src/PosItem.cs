/*
 * Holds one POS item's fields as lowercase string properties. ToString shows its name, for example
 * when listed.
 */
namespace CalvoLin.Core
{
    public class PosItem
    {
        public string id { get; set; }
        public string name { get; set; }
        public string price { get; set; }
        public string p2 { get; set; }
        public string major_category { get; set; }
        public string minor_category { get; set; }

        public override string ToString()
        {
            return name;
        }
    }
}
