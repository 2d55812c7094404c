/*
 * Carries an item's name, price and POS id as plain data.
 */
namespace CalvoLin.Core
{
    public class ItemPrice
    {
        public string name { get; set; }
        public decimal price { get; set; }
        public string pos { get; set; }
    }
}
