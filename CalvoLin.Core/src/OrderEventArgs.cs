/*
 * Event arguments carrying one Order to handlers; the private setter fixes it at construction.
 */
using System;

namespace CalvoLin.Core
{
    public class OrderEventArgs : EventArgs
    {
        public Order Order { get; private set; }

        public OrderEventArgs(Order order)
        {
            this.Order = order;
        }
    }
}
