/*
 * One selectable option value: its POS id, name, price as text, default and disabled flags, and
 * text-keyed prices and cpos maps.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class OptionValue
    {
        public string pos { get; set; }
        public string name { get; set; }
        public string price { get; set; }
        public bool is_default { get; set; }
        public bool is_disabled { get; set; }
        public Dictionary<string, string> prices { get; set; }
        public Dictionary<string, string> cpos { get; set; }
    }
}
