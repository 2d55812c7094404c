namespace CalvoLin.Core
{
    public class ItemOption
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string PosId { get; set; }
        public int Quantity { get; set; }
        public string GroupName { get; set; }
        public string PizzaPortion { get; set; }

        /// <summary>
        /// An option is a pizza topping when it is placed on a portion of the pizza.
        /// </summary>
        public bool IsPizza
        {
            get { return !string.IsNullOrWhiteSpace(PizzaPortion); }
        }

        /// <summary>
        /// The name as the POS shows it: a pizza topping carries its portion, e.g. "Left Half Onions".
        /// </summary>
        public string OptionName
        {
            get { return IsPizza ? PizzaPortion + " " + Name : Name; }
        }
    }
}
