/*
 * Describes a menu option group: its selection limits, how many options are free, three selection
 * flags, and the option values it offers.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class OptionGroup
    {
        public string id { get; set; }
        public string name { get; set; }
        public int max { get; set; }
        public int min { get; set; }
        public int free_opts { get; set; }
        public bool multiselect { get; set; }
        public bool complex { get; set; }
        public bool quantities { get; set; }
        public List<OptionValue> options { get; set; }
    }
}
