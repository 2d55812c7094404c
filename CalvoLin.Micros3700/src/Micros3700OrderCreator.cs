using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CalvoLin.Core;
using NLog;

namespace CalvoLin.Micros3700
{
	/// <summary>
	/// Enters orders into MICROS 3700 through the RES POS API. Checks it made stay watched until
	/// they close, so the close can be reported to the back end once (SendOrderEventOnCheckClose).
	/// </summary>
	public class Micros3700OrderCreator : IOrderCreator
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();
		public event EventHandler<OrderCreationEventArgs> OnError;
		public event EventHandler<OrderCreationEventArgs> OnMessage;

		/// <summary>
		/// Check sequence to online order id, for the checks not yet seen closed.
		/// </summary>
		private readonly Dictionary<string, string> openChecks = new Dictionary<string, string>();

		public MicrosSettings Settings { get; set; }

		private POSInterface GetPosInterface()
		{
			return new POSInterface("127.0.0.1",
				string.IsNullOrWhiteSpace(Settings.DbUsername) ? "custom" : Settings.DbUsername,
				string.IsNullOrWhiteSpace(Settings.DbPassword) ? "custom" : Settings.DbPassword);
		}

		public bool ProcessOrder(Order order)
		{
			try
			{
				var p = GetPosInterface();
				Message("Creating check for order " + order.Id);
				var check = p.CreateNewCheck(Settings, order, order.CustomerAddress);
				if(check == null || check.CheckSeq <= 0)
				{
					Error("The POS did not create a check for order " + order.Id);
					return false;
				}

				check = p.AddToOrder(check, order, Settings);

				var print = !Settings.OnlyPrintCheckOnDelivery || order.IsDelivery;
				if(order.Paid != "0")
				{
					if(print && Settings.PrintPrepaidBeforeApplyingPayment)
					{
						p.PrintCheck(check, Settings.PrintId);
						print = false;
					}
					p.NotifyPayment(check, Settings, order);
				}

				if(print)
					p.PrintCheck(check, Settings.PrintId);

				order.PosId = check.CheckSeq.ToString();
				if(Settings.SendOrderEventOnCheckClose)
				{
					lock(openChecks)
						openChecks[order.PosId] = order.Id;
				}

				Message("Order " + order.Id + " entered as check " + check.CheckNum);
				return true;
			}
			catch(Exception ex)
			{
				logger.ErrorException("Error creating MICROS 3700 check for order " + order.Id, ex);
				Error("Error creating check for order " + order.Id + ": " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Reports each watched check that has closed to the back end, once, with who closed it.
		/// </summary>
		public void UpdateClosedOrders()
		{
			List<string> watched;
			lock(openChecks)
				watched = openChecks.Keys.ToList();
			if(!watched.Any())
				return;

			var p = GetPosInterface();
			foreach(var checkSeq in p.GetClosedChecks(watched).ToList())
			{
				string orderId;
				lock(openChecks)
				{
					if(!openChecks.TryGetValue(checkSeq, out orderId))
						continue;
					openChecks.Remove(checkSeq);
				}

				var info = p.GetClosedCheckInfo(checkSeq);
				var status = "closed";
				if(info != null)
					status += " by " + info["first_name"] + " " + info["last_name"] + " (" + info["employee_num"] + ") at " + info["closed_time"];

				using(var client = new WebClient())
				{
					client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
					client.UploadString(SecurityHelper.GetUrlBase() + "api/orders/track/" + orderId + "?secret=" + Settings.Secret, "status=" + Uri.EscapeDataString(status));
				}
				Message("Order " + orderId + ": check " + checkSeq + " " + status);
			}
		}

		/// <summary>
		/// Uploads the revenue center's open check count and the items out of stock.
		/// </summary>
		public void UpdateFrequentData()
		{
			var p = GetPosInterface();
			var uploader = new PosMenuUploader(Settings.RestaurantId, Settings.Secret);
			uploader.UploadData("posopenchecks", p.GetOpenChecks(Settings.RevenueCenterId));
			uploader.UploadData("posoutofstock", p.GetOutOfStockItems().ToList());
		}

		private void Error(string message)
		{
			if(OnError != null)
				OnError(this, new OrderCreationEventArgs(message));
		}

		private void Message(string message)
		{
			if(OnMessage != null)
				OnMessage(this, new OrderCreationEventArgs(message));
		}
	}
}
