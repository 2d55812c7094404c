/*
 * Declares contracts for refreshing point-of-sale data and for processing orders, reporting errors
 * and messages through events.
 */
using System;
namespace CalvoLin.Core
{
    public interface IDataUpdater {
        void UpdatePosData();
    }

    public interface IOrderCreator {
        event EventHandler<OrderCreationEventArgs> OnError;
        event EventHandler<OrderCreationEventArgs> OnMessage;
        bool ProcessOrder(Order order);
    }
}
