/*
 * Turns one order into a Simphony check in this order: it creates the check, adds the order's
 * contents, may print and apply payment, then stores the check number in order.PosId. Failures are
 * reported through OnError and the method returns false, so exceptions never leave ProcessOrder.
 */
using System;
using CalvoLin.Core;
using NLog;

namespace CalvoLin.MicrosSimphony
{
	/// <summary>
	/// Enters orders into MICROS Simphony through the EGateway POS API.
	/// </summary>
	public class MicrosSimphonyOrderCreator : IOrderCreator
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		public event EventHandler<OrderCreationEventArgs> OnError;
		public event EventHandler<OrderCreationEventArgs> OnMessage;

		public MicrosSettings Settings { get; set; }

		public bool ProcessOrder(Order order)
		{
			try
			{
				var p = new POSInterface(Settings);
				Message("Creating check for order " + order.Id);
				var check = p.CreateNewCheck(order, order.CustomerAddress);
				// A null check or a check number of 0 or less counts as failure, and nothing more
				// is sent.
				if (check == null || check.CheckNum <= 0)
				{
					Error("The POS did not create a check for order " + order.Id);
					return false;
				}

				check = p.AddToOrder(check, order, Settings);

				// When OnlyPrintCheckOnDelivery is set, only delivery orders print. For example, a
				// pickup order with that setting on gives print = false.
				var print = !Settings.OnlyPrintCheckOnDelivery || order.IsDelivery;
				// Paid is compared as text, so any value other than "0" applies the payment.
				if (order.Paid != "0")
				{
					if (print && Settings.PrintPrepaidBeforeApplyingPayment)
					{
						p.PrintCheck(check, Settings.PrintId);
						// Clearing print stops the same check from printing again after payment.
						print = false;
					}
					p.NotifyPayment(check, Settings, order);
				}

				if (print)
					p.PrintCheck(check, Settings.PrintId);

				// PosId is set only after every step succeeds.
				order.PosId = check.CheckNum.ToString();
				Message("Order " + order.Id + " entered as check " + check.CheckNum);
				return true;
			}
			catch (Exception ex)
			{
				logger.ErrorException("Error creating Simphony check for order " + order.Id, ex);
				Error("Error creating check for order " + order.Id + ": " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Uploads the revenue center's open check count; -1 (no answer) is not sent.
		/// </summary>
		public void UpdateFrequentData()
		{
			var count = new POSInterface(Settings).GetOpenChecks();
			if (count >= 0)
				new PosMenuUploader(Settings.RestaurantId, Settings.Secret).UploadData("posopenchecks", count);
		}

		private void Error(string message)
		{
			if (OnError != null)
				OnError(this, new OrderCreationEventArgs(message));
		}

		private void Message(string message)
		{
			if (OnMessage != null)
				OnMessage(this, new OrderCreationEventArgs(message));
		}
	}
}
