/*
 * Mirrors one check read from the POS: its id, open and close timestamps, number, name, order
 * type, revenue center, money totals, open flag and line items.
 */
using System.Collections.Generic;

namespace CalvoLin.Core
{
    public class PosCheck
    {
        public long id { get; set; }
        public long open_timestamp { get; set; }
        /// <summary>
        /// Nullable, so a check can carry no close timestamp at all.
        /// </summary>
        public long? close_timestamp { get; set; }
        public string check_number { get; set; }
        public string check_name { get; set; }
        public string order_type { get; set; }
        public string revenue_center { get; set; }
        public decimal subtotal { get; set; }
        public decimal tax { get; set; }
        public decimal auto_svc_total { get; set; }
        public decimal other_svc_total { get; set; }
        public decimal total_amount { get; set; }
        public bool is_open { get; set; }
        public List<PosCheckItem> items { get; set; }
    }
}
