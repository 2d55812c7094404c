/*
 * Records a reward applied to an ordered item: its ids, name, key, POS id, amount, unit discount
 * and quantity discounted.
 */
namespace CalvoLin.Core
{
    public class OrderItemReward
    {
        public string OrderedItemId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Key { get; set; }
        public string PosId { get; set; }
        public decimal Amount { get; set; }
        public decimal UnitDiscount { get; set; }
        public int QuantityDiscounted { get; set; }
    }
}
