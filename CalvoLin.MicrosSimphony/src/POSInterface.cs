/*
 * Builds guest checks from online orders and posts them to a Simphony POS through its SOAP web
 * service at the given IP on port 8080. GetMenuItemList turns an order into menu items with
 * condiments. It checks each POS id against sets of valid item and option numbers, which are
 * loaded once per instance from paged configuration queries. A new check is posted first; later
 * calls add payments, discounts, charges, tips or a print tender to that same check object. Every
 * check post goes through SendCheckTransactionsWithRetry, which repeats the call until the POS
 * reports success or the attempts run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NLog;
using System.Xml;
using CalvoLin.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference;
using System.Threading;

namespace CalvoLin.MicrosSimphony
{
	public class POSInterface
	{
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Page size for configuration queries, and also the step that StartIndex advances after
		/// each page that held matches.
		/// </summary>
		private const int MAX_RECORD_COUNT = 5000;
		/// <summary>
		/// Upper bound on calls per transaction in SendCheckTransactionsWithRetry. With its 500 ms
		/// pause after each call, a transaction that always fails spends about 5 seconds sleeping.
		/// </summary>
		private const int NUMBER_OF_RETRY = 10;
		/// <summary>
		/// Splits a PosId into object number and menu level.
		/// </summary>
		private const string levelSeparator = "~~~~";

		private readonly MicrosSettings settings;
		private readonly SimphonyPosAPIWebSoapClient simphonyPosAPIWebSoapClient;
		/// <summary>
		/// Used only for the numeric suffix of new check ids.
		/// </summary>
		private readonly Random random;
		/// <summary>
		/// Each set is fetched from the POS on the first access to Value and then kept for the life
		/// of this instance. Menu changes made on the POS afterwards are not seen until a new
		/// instance is built.
		/// </summary>
		private readonly Lazy<HashSet<string>> validMenuItemObjectNumbers;
		private readonly Lazy<HashSet<string>> validOptionObjectNumbers;
		private readonly string ipAddress = "127.0.0.1";

		public POSInterface(MicrosSettings Settings, string IPAddress = "127.0.0.1")
		{
			settings = Settings;
			ipAddress = IPAddress;
			random = new Random();

			// The limits are raised to the maximum so that large configuration pages are not
			// rejected by the binding's much smaller default message size.
			BasicHttpBinding binding = new BasicHttpBinding
			{
				MaxBufferSize = int.MaxValue,
				MaxReceivedMessageSize = int.MaxValue
			};

			var endPoint = new EndpointAddress($"http://{ipAddress}:8080/EGateway/SimphonyPosApiWeb.asmx");

			simphonyPosAPIWebSoapClient = new SimphonyPosAPIWebSoapClient(binding, endPoint);

			// The constructor makes no network call. The POS is first queried when GetMenuItemList
			// needs one of these sets.
			validMenuItemObjectNumbers = new Lazy<HashSet<string>>(() => loadValidMenuItemObjectIds());
			validOptionObjectNumbers = new Lazy<HashSet<string>>(() => loadValidOptionObjectIds());
		}

		/// <summary>
		/// Asks the POS to price the order without posting a check. It sends the same items and
		/// order type that CreateNewCheck would, but no service charge, discount or tender. A
		/// failed result is only logged, and the response is returned either way.
		/// </summary>
		internal SimphonyPosApi_TotalsResponse CalculateCheckSubtotals(Order order)
		{
			List<SimphonyPosApi_MenuItem> items = GetMenuItemList(order, settings);
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			SimphonyPosApi_TotalsResponse pTotalsResponse = new SimphonyPosApi_TotalsResponseEx();
			// Delivery orders use the delivery order type and all others use takeout. DSP
			// deliveries switch to their own type only when one is configured above zero.
			short orderTypeObjectNumber = order.IsDelivery ? settings.DeliveryOrderTypeId : settings.TakeoutOrderTypeId;
			if (order.IsDSPDelivery && settings.DSPDeliveryOrderTypeId > 0)
			{
				orderTypeObjectNumber = settings.DSPDeliveryOrderTypeId;
			}

			var ppMenuItems = items.ToArray();
			// The totals are written back into pTotalsResponse through the ref parameter.
			simphonyPosAPIWebSoapClient.CalculateTransactionTotals("", ref ppMenuItems, ref pComboMeals, ref pServiceChg, ref pSubTotalDiscount
				, settings.RevenueCenterId, orderTypeObjectNumber, settings.EmployeeId, ref pTotalsResponse);

			LogOperationResponse(pTotalsResponse.OperationalResult, "CalculateTransactionTotals");

			return pTotalsResponse;
		}

		/// <summary>
		/// Posts the order as a new check. The guest check object is passed by ref, so whatever the
		/// service writes into it is what the caller receives and later hands to the add-to-check
		/// methods.
		/// </summary>
		internal SimphonyPosApi_GuestCheck CreateNewCheck(Order order, string deliveryAddress)
		{
			// One-element arrays that the service may replace through the ref parameters.
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };

			var pGuestCheck = new SimphonyPosApi_GuestCheck();
			pGuestCheck.CheckStatusBits = 0;
			var items = GetMenuItemList(order, settings);
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();

			pTmedDetail.TmedObjectNum = settings.ServiceId;
			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			short orderTypeObjectNumber = order.IsDelivery ? settings.DeliveryOrderTypeId : settings.TakeoutOrderTypeId;
			if (order.IsDSPDelivery && settings.DSPDeliveryOrderTypeId > 0)
			{
				orderTypeObjectNumber = settings.DSPDeliveryOrderTypeId;
			}

			// Only advance orders due today get a fire time, and only when the setting is on.
			// Status bit 16 is set together with CheckDateToFire.
			if (settings.SetFireTimeForAdvanceOrders && order.IsAdvanceOrder && order.IsAdvanceForToday)
			{
				pGuestCheck.CheckStatusBits |= 16;
				if (settings.AdditionalFireTime > 0)
				{
					// For example, a fire time of 18:00 with AdditionalFireTime 15 gives 17:45. If
					// 17:45 has already passed, the current time is used. The else branch does not
					// clamp order.FireTime.
					var fireTime = order.FireTime.AddMinutes(-1 * settings.AdditionalFireTime);
					if (fireTime < DateTime.Now) fireTime = DateTime.Now;
					pGuestCheck.CheckDateToFire = fireTime;
				}
				else
				{
					pGuestCheck.CheckDateToFire = order.FireTime;
				}
			}

			// The name keeps at most its first 12 characters. Random.Next(100, 999) adds a suffix
			// from 100 to 998, so two orders with the same name can still get the same id.
			var customerName = order.CustomerName.Length > 12 ? order.CustomerName.Substring(0, 12) : order.CustomerName;
			pGuestCheck.CheckEmployeeObjectNum = settings.EmployeeId;
			pGuestCheck.CheckOrderType = orderTypeObjectNumber;
			pGuestCheck.CheckRevenueCenterID = settings.RevenueCenterId;
			pGuestCheck.CheckGuestCount = 1;
			pGuestCheck.CheckTableObjectNum = 0;
			pGuestCheck.EventObjectNum = 0;
			pGuestCheck.CheckID = customerName + " " + random.Next(100, 999).ToString();
			pGuestCheck.CheckNum = 0;
			pGuestCheck.CheckSeq = 0;
			pGuestCheck.PCheckInfoLines = order.PosCheckInfoLinesList.ToArray();
			// Only one service charge fits on the transaction. A DSP order whose DSP fee id is
			// zero gets no fee at all; it does not fall back to the regular delivery fee id.
			if (order.IsDelivery && order.DeliveryFee > 0)
			{
				if (order.IsDSPDelivery)
				{
					if (settings.DSPDeliveryFeeServiceId > 0)
					{
						SetServiceCharge(pServiceChg, settings.DSPDeliveryFeeServiceId, order.DeliveryFee, "Online Delivery Fee");
					}
				}
				else if (settings.DeliveryFeeServiceId > 0)
				{
					SetServiceCharge(pServiceChg, settings.DeliveryFeeServiceId, order.DeliveryFee, "Online Delivery Fee");
				}
			}

			// The marker items are appended after all order items, so they are the last entries on
			// the check.
			if (settings.AdvanceOrderItemId > 0 && order.IsAdvanceOrder)
			{
				var mItem = createMenuItem(settings.AdvanceOrderItemId, string.Empty, order.AdvanceDisplayString, 1, string.Empty);
				items.Add(mItem);
			}

			// Any Paid value other than the exact string "0" counts as paid.
			if (settings.OnlinePaymentItemId > 0 && order.Paid != "0")
			{
				var mItem = createMenuItem(settings.OnlinePaymentItemId, string.Empty, order.CardType + " " + order.CardDigits, 1, string.Empty);
				items.Add(mItem);
			}

			// The coupon becomes a subtotal discount, with its amount written with two decimals.
			if (settings.CouponDiscountId > 0 && order.CouponTotal > 0)
			{
				var reference = $"Online Coupon ({order.CouponCode})";
				SetDiscount(pSubTotalDiscount, settings.CouponDiscountId, order.CouponTotal.ToString("F2"), reference);
			}

			var ppMenuItems = items.ToArray();
			SendCheckTransactionsWithRetry(PosApiTransactionType.PostTransactionEx, "", ref pGuestCheck, ref ppMenuItems, ref pComboMeals,
				ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines, ref ppVoucherOutput);

			return pGuestCheck;
		}

		/// <summary>
		/// Adds one tender line to an existing check, with an optional service charge. The caller's
		/// check is modified in place, its info lines are cleared so they are not sent again, and
		/// the same object is returned.
		/// </summary>
		internal SimphonyPosApi_GuestCheck LogPayment(SimphonyPosApi_GuestCheck check, int paymentObjNum, string paymentAmount,
			int svcChargeObjNum = 0, string svcChargeAmount = "")
		{
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };
			var items = new SimphonyPosApi_MenuItem[] { };

			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();

			check.PCheckInfoLines = new string[] { "" };
			pTmedDetail.TmedReference = "Online Payment";
			pTmedDetail.TmedObjectNum = paymentObjNum;
			pTmedDetail.TmedPartialPayment = paymentAmount;

			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			// With svcChargeObjNum at zero, the service charge keeps object number 0 and the
			// amount string is ignored.
			if (svcChargeObjNum > 0)
			{
				pServiceChg.SvcChgObjectNum = svcChargeObjNum;
				pServiceChg.SvcChgAmountOrPercent = svcChargeAmount;
			}

			SendCheckTransactionsWithRetry(PosApiTransactionType.AddToExistingCheckEx, "", ref check,
				ref items, ref pComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse,
				ref ppCheckPrintLines, ref ppVoucherOutput);

			return check;
		}

		/// <summary>
		/// Adds printId as a tender object with no amount. A printId of zero returns the check
		/// untouched without calling the POS.
		/// </summary>
		internal SimphonyPosApi_GuestCheck PrintCheck(SimphonyPosApi_GuestCheck check, int printId)
		{
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };
			var items = new SimphonyPosApi_MenuItem[] { };
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();
			if (printId == 0)
				return check;

			check.PCheckInfoLines = new string[] { "" };
			pTmedDetail.TmedReference = "Mobile Device";
			pTmedDetail.TmedObjectNum = printId;
			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			SendCheckTransactionsWithRetry(PosApiTransactionType.AddToExistingCheckEx, "", ref check,
				ref items, ref pComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse,
				ref ppCheckPrintLines, ref ppVoucherOutput);

			return check;
		}


		/// <summary>
		/// Posts a subtotal discount with the given number, amount and reference to an existing
		/// check, with settings.ServiceId as the tender object.
		/// </summary>
		internal SimphonyPosApi_GuestCheck AddSubtotalDiscount(SimphonyPosApi_GuestCheck check, int serviceId, int objNum, string amount, string reference)
		{
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };
			var items = new SimphonyPosApi_MenuItem[] { };
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();

			check.PCheckInfoLines = new string[] { "" };
			pTmedDetail.TmedReference = "Mobile Device";
			pTmedDetail.TmedObjectNum = settings.ServiceId;
			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			SetDiscount(pSubTotalDiscount, objNum, amount, reference);

			SendCheckTransactionsWithRetry(PosApiTransactionType.AddToExistingCheckEx, "", ref check,
				ref items, ref pComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse,
				ref ppCheckPrintLines, ref ppVoucherOutput);

			return check;
		}

		/// <summary>
		/// Posts one service charge with the given number, amount and reference to an existing
		/// check, with settings.ServiceId as the tender object.
		/// </summary>
		internal SimphonyPosApi_GuestCheck AddServiceCharge(SimphonyPosApi_GuestCheck check, int serviceId, int objNum, string amount, string reference)
		{
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };
			var items = new SimphonyPosApi_MenuItem[] { };
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();

			check.PCheckInfoLines = new string[] { "" };
			pTmedDetail.TmedObjectNum = settings.ServiceId;
			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			pServiceChg.SvcChgObjectNum = objNum;
			pServiceChg.SvcChgAmountOrPercent = amount;
			pServiceChg.SvcChgReference = reference;

			SendCheckTransactionsWithRetry(PosApiTransactionType.AddToExistingCheckEx, "", ref check,
				ref items, ref pComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse,
				ref ppCheckPrintLines, ref ppVoucherOutput);

			return check;
		}

		/// <summary>
		/// Uses the settings argument, not the field. The item list stays empty, so the only thing
		/// this can add is a tip service charge. With no tip, the call is still made with service
		/// charge 0.
		/// </summary>
		internal SimphonyPosApi_GuestCheck AddToOrder(SimphonyPosApi_GuestCheck check, Order order, MicrosSettings settings)
		{
			string[] ppCheckPrintLines = { "" };
			string[] ppVoucherOutput = { "" };
			var items = new List<SimphonyPosApi_MenuItem>();
			var pComboMeals = new SimphonyPosApi_ComboMeal[] { };
			var pServiceChg = new SimphonyPosApi_SvcCharge { SvcChgObjectNum = 0 };
			var pSubTotalDiscount = new SimphonyPosApi_Discount { DiscObjectNum = 0 };
			var pTmedDetail = new SimphonyPosApi_TmedDetailItemEx();
			var pTotalsResponse = new SimphonyPosApi_TotalsResponse();

			check.PCheckInfoLines = new string[] { "" };
			pTmedDetail.TmedObjectNum = settings.ServiceId;
			pTmedDetail.TmedEPayment = new SimphonyPosApi_EPayment
			{
				AccountDataSource = EAccountDataSource.SOURCE_UNDEFINED,
				AccountType = EAccountType.ACCOUNT_TYPE_UNDEFINED,
				IssueNumber = 0,
				PaymentCommand = EPaymentDirective.NO_E_PAYMENT
			};

			AddTip(items, pServiceChg, order, settings);
			var ppMenuItems = items.ToArray();

			SendCheckTransactionsWithRetry(PosApiTransactionType.AddToExistingCheckEx, "", ref check, ref ppMenuItems, ref pComboMeals
				, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines
				, ref ppVoucherOutput);

			return check;
		}

		/// <summary>
		/// Returns the number of open checks in the revenue center. It returns -1 when the response
		/// has no summary array, which includes a failed call, and 0 when the array is empty.
		/// </summary>
		internal int GetOpenChecks()
		{
			var pOpenChecks = new SimphonyPosApi_OpenChecks();
			simphonyPosAPIWebSoapClient.GetOpenChecksByRVC("", settings.EmployeeId, settings.RevenueCenterId, ref pOpenChecks);
			LogOperationResponse(pOpenChecks.OperationalResult, "Get Open Checks");
			if (pOpenChecks.CheckSummary != null)
			{
				logger.Debug(JsonConvert.SerializeObject(pOpenChecks));
				var count = pOpenChecks.CheckSummary.Length;
				logger.Debug("Number of Open Check is " + count);
				return count;
			}
			return -1;
		}

		/// <summary>
		/// Success is checked before each attempt, so a response that already reports success on
		/// entry causes no call. After NUMBER_OF_RETRY failures the method returns without
		/// throwing, and the last response stays in pTotalsResponse. Each retry resends the whole
		/// transaction.
		/// </summary>
		internal void SendCheckTransactionsWithRetry(PosApiTransactionType type, string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck,
			ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pServiceChg,
			ref SimphonyPosApi_Discount pSubTotalDiscount, ref SimphonyPosApi_TmedDetailItemEx pTmedDetail,
			ref SimphonyPosApi_TotalsResponse pTotalsResponse, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput)
		{
			for (int i = 0; (i < NUMBER_OF_RETRY); i++)
			{
				if (pTotalsResponse?.OperationalResult?.Success == true)
				{
					return;
				}

				switch (type)
				{
					case PosApiTransactionType.AddToExistingCheckEx:
						simphonyPosAPIWebSoapClient.AddToExistingCheckEx(vendorCode, ref pGuestCheck, ref ppMenuItems, ref ppComboMeals, ref pServiceChg
							, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines, ref ppVoucherOutput);
						break;
					case PosApiTransactionType.PostTransactionEx:
						simphonyPosAPIWebSoapClient.PostTransactionEx(vendorCode, ref pGuestCheck, ref ppMenuItems, ref ppComboMeals, ref pServiceChg
							, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines, ref ppVoucherOutput);
						break;
					default:
						logger.Error("Unkown Transaction Type was passed in SendCheckTransactionsWithRetry");
						return;
				}

				LogOperationResponse(pTotalsResponse.OperationalResult, type.ToString());
				// The pause also follows a successful call. The next pass then sees success and
				// returns, so even the first success costs 500 ms.
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Passes the request straight to the service. The detail arrives through the ref
		/// parameter.
		/// </summary>
		internal void GetCheck(SimphonyPosApi_CheckDetailRequest getCheck, ref SimphonyPosApi_CheckDetailResponse getCheckResponse)
		{
			simphonyPosAPIWebSoapClient.GetCheckDetail(getCheck, ref getCheckResponse);
		}

		/// <summary>
		/// Picks one tip service charge, in this order: takeout tip for "takeout" orders, then the
		/// DSP tip for DSP deliveries, then the delivery tip. A takeout order with no takeout tip
		/// id falls through to the later branches, so it can get a delivery tip id. The Type match
		/// is case sensitive.
		/// </summary>
		static void AddTip(List<SimphonyPosApi_MenuItem> ppMenuItems, SimphonyPosApi_SvcCharge pSvcCharge, Order order, MicrosSettings settings)
		{
			if (order.Tip <= 0) return;

			if (order.Type == "takeout")
			{
				if (settings.TakeoutTipServiceId > 0) // takeout tip
				{
					SetServiceCharge(pSvcCharge, settings.TakeoutTipServiceId, order.Tip, "Online Tip");
					return;
				}
			}

			if (order.IsDSPDelivery)
			{
				if (settings.DSPDeliveryTipServiceId > 0) // dsp tip
				{
					SetServiceCharge(pSvcCharge, settings.DSPDeliveryTipServiceId, order.Tip, "Online Delivery Tip");
					return;
				}
			}

			if (settings.DeliveryTipServiceId > 0) // delivery tip
			{
				SetServiceCharge(pSvcCharge, settings.DeliveryTipServiceId, order.Tip, "Online Delivery Tip");
			}
		}

		/// <summary>
		/// Builds one menu item entry per unit ordered, each with its condiments. Items that fail
		/// validation with no exception item configured are left out.
		/// </summary>
		private List<SimphonyPosApi_MenuItem> GetMenuItemList(Order order, MicrosSettings settings)
		{
			var menuItemList = new List<SimphonyPosApi_MenuItem>();
			// Once any item maps to the exception item, this stays true for the rest of the loop.
			// Items before the first invalid one keep POS prices.
			var overriddenPricesWithExceptionItem = settings.OverridePosPrices;
			foreach (var item in order.Items)
			{
				// An item whose PosId is blank or absent from the POS menu becomes the exception
				// item when one is configured, with the item name carried as its reference. If no
				// exception item is configured, the item is silently dropped from the check. The
				// number before the level separator is the one checked. The item keeps its own
				// PosId, so a later call on the same order sees the same id.
				var itemPosId = item.PosId;
				// The first access to the set here triggers the configuration download from the
				// POS.
				if (string.IsNullOrWhiteSpace(itemPosId) || !validMenuItemObjectNumbers.Value.Contains(itemPosId.Split(new string[] { levelSeparator }, StringSplitOptions.None)[0]))
				{
					if (settings.ExceptionItemId > 0)
					{
						itemPosId = settings.ExceptionItemId.ToString();
						// From here on items are priced from the order, as the exception item is.
						overriddenPricesWithExceptionItem = true;
						item.Notes = item.Name;
					}
					else
					{
						continue;
					}
				}

				// For a valid item, item.Notes is sent unchanged as the reference.
				int menuLevel = 1;
				// A PosId may carry a menu level after the separator, e.g. "1234~~~~2" gives
				// object number 1234 at level 2. Without the separator the level is 1.
				if (itemPosId.Contains(levelSeparator))
				{
					var posIdArray = itemPosId.Split(new string[] { levelSeparator }, StringSplitOptions.RemoveEmptyEntries);
					itemPosId = posIdArray[0];
					// Text after the separator must be a number. "1234~~~~" leaves a single entry,
					// and reading index 1 then throws.
					menuLevel = int.Parse(posIdArray[1]);
				}

				// A non-numeric PosId throws FormatException here and stops the whole list. The
				// exception item id is always numeric.
				int itemNumber = int.Parse(itemPosId);
				// Quantity 3 gives three separate entries, each with its own copy of the
				// condiments. A quantity of zero or less adds nothing.
				for (int i = 0; i < item.Quantity; i++)
				{
					// "F" uses the current culture's decimal digits and separator. An empty string
					// leaves no override, so the POS price applies.
					var price = overriddenPricesWithExceptionItem ? item.BasePrice.ToString("F") : string.Empty;
					logger.Trace("Adding item number: " + itemNumber + " Price: " + price);

					var mi = createMenuItem(itemNumber, price, item.Notes, menuLevel, string.Empty);
					var condiments = new List<SimphonyPosApi_MenuItemDefinition>();
					foreach (var option in item.Options)
					{
						for (int m = 0; m < option.Quantity; m++)
						{
							// This flag is reset for every option unit, so one exception option
							// does not change the pricing of the others.
							var overridePriceWithExceptionOption = settings.OverridePosPrices;
							var exceptionOptionName = string.Empty;
							// Options follow the same rule as items. Invalid ones map to the
							// exception option, priced from the order and referenced by name;
							// otherwise they are skipped. The option keeps its own PosId, so
							// every unit of the item, and every call, maps it the same way.
							var optionPosId = option.PosId;
							if (string.IsNullOrWhiteSpace(optionPosId) || !validOptionObjectNumbers.Value.Contains(optionPosId.Split(new string[] { levelSeparator }, StringSplitOptions.None)[0]))
							{
								if (settings.ExceptionOptionId > 0)
								{
									optionPosId = settings.ExceptionOptionId.ToString();
									exceptionOptionName = option.OptionName;
									overridePriceWithExceptionOption = true;
								}
								else
								{
									continue;
								}
							}

							// Runs after the validity check, so skipped options never get a
							// prefix. For example, "Sauce: Extra Ranch" gives optName "extra
							// ranch", and a key "Extra" matches "extra ". The prefix's object
							// number is then added as an unpriced condiment just before the
							// option. When several keys match, the dictionary's key order decides
							// which one is used.
							if (settings.ModifierPrefixes != null && !string.IsNullOrWhiteSpace(option.Name))
							{
								string optionFullNameWithCategory = option.Name.ToLower();
								string optName = option.Name.Contains(":")
									? option.Name.Split(':').Last().Trim().ToLower()
									: option.Name.ToLower();

								var prefix = settings.ModifierPrefixes.Keys
									.FirstOrDefault(k => optName.StartsWith(k.ToLower() + " ") ||
										optionFullNameWithCategory.StartsWith(k.ToLower() + " ") ||
										optionFullNameWithCategory.StartsWith(k.ToLower() + ":"));

								if (prefix != null)
								{
									var number = settings.ModifierPrefixes[prefix];
									var flavorModifier = createCondiment(number, string.Empty, string.Empty, 1, string.Empty);
									condiments.Add(flavorModifier);
								}
							}

							// The exception option carries the order's price; other options carry
							// one only when OverridePosPrices is set.
							var optionPrice = overridePriceWithExceptionOption ? option.Price.ToString("F") : string.Empty;
							logger.Trace("Adding option number: " + optionPosId + " Price: " + optionPrice);

							int optionMenuLevel = 1;
							if (optionPosId.Contains(levelSeparator))
							{
								var posIdArray = optionPosId.Split(new string[] { levelSeparator }, StringSplitOptions.RemoveEmptyEntries);
								optionPosId = posIdArray[0];
								optionMenuLevel = int.Parse(posIdArray[1]);
							}
							var condiment = createCondiment(int.Parse(optionPosId),
								optionPrice, exceptionOptionName, optionMenuLevel, string.Empty);
							condiments.Add(condiment);
						}
					}

					// The condiments keep the option order, each prefix condiment directly before
					// the option it belongs to.
					mi.Condiments = condiments.ToArray();
					menuItemList.Add(mi);
				}
			}

			return menuItemList;

		}

		/// <summary>
		/// An empty price leaves MiOverridePrice unset, so the POS price is used. An empty discount
		/// object is always attached.
		/// </summary>
		static SimphonyPosApi_MenuItemDefinition createCondiment(int number, string price, string reference, int menuLevel, string weight)
		{
			var condiment = new SimphonyPosApi_MenuItemDefinition { ItemDiscount = new SimphonyPosApi_Discount() };
			condiment.MiObjectNum = number;
			if (!string.IsNullOrEmpty(price))
				condiment.MiOverridePrice = price;
			condiment.MiMenuLevel = menuLevel;
			condiment.MiReference = reference;
			condiment.MiWeight = weight;
			return condiment;
		}

		/// <summary>
		/// Starts with an empty condiment array, which is all that the marker items ever get.
		/// </summary>
		static SimphonyPosApi_MenuItem createMenuItem(int number, string price, string reference, int menuLevel, string weight)
		{
			var menuItem = new SimphonyPosApi_MenuItem
			{
				Condiments = new SimphonyPosApi_MenuItemDefinition[0],
				MenuItem = new SimphonyPosApi_MenuItemDefinition { ItemDiscount = new SimphonyPosApi_Discount() }
			};

			menuItem.MenuItem.MiObjectNum = number;
			menuItem.MenuItem.MiMenuLevel = menuLevel;
			if (!string.IsNullOrEmpty(price))
				menuItem.MenuItem.MiOverridePrice = price;
			menuItem.MenuItem.MiReference = reference;
			menuItem.MenuItem.MiWeight = weight;

			return menuItem;
		}

		/// <summary>
		/// Logs at Debug level only, including failures, and reports nothing back. Callers cannot
		/// tell the outcome from this method.
		/// </summary>
		static void LogOperationResponse(SimphonyPosApi_OperationalResult result, string endpointName)
		{
			if (result == null)
			{
				logger.Debug(endpointName + " failed with no response");
				return;
			}

			if (result.Success)
			{
				logger.Debug(endpointName + " succeeded...");
			}
			else
			{
				var message = $"{endpointName} failed. Error Code: {result.ErrorCode}, Error Message: {result.ErrorMessage}";
				logger.Debug(message);
			}
			return;
		}

		/// <summary>
		/// Greedy word wrap. For "aa bbb cc" with a limit of 5, the parts are "aa ", "bbb " and "cc
		/// ". The check ignores the trailing space, so a part can reach lineLimit + 1 characters. A
		/// first word longer than the limit leaves an empty first part, and double spaces produce
		/// empty words.
		/// </summary>
		internal static IList<string> SplitIntoParts(string sentence, int lineLimit)
		{
			var words = sentence.Split(' ');
			IList<string> parts = new List<string>();
			parts.Add(string.Empty);
			var currentLine = 0;
			foreach (var word in words)
			{ 
				if (parts[currentLine].Length + word.Length > lineLimit)
				{
					currentLine += 1;
					parts.Add(string.Empty);
				}
				parts[currentLine] += word + " ";
			}
			
			return parts;
		}

		/// <summary>
		/// Only the length is checked. "5551234567" becomes "555-123-4567", "5551234" becomes
		/// "555-1234", and any other length is returned as it is.
		/// </summary>
		private static string FormatPhone(string phone)
		{
			if (phone.Length == 10)
			{
				string areaCode = phone.Substring(0, 3);
				string prefix = phone.Substring(3, 3);
				string suffix = phone.Substring(6);
				return $"{areaCode}-{prefix}-{suffix}";
			}
			else if (phone.Length == 7)
			{
				string prefix = phone.Substring(0, 3);
				string suffix = phone.Substring(3);
				return $"{prefix}-{suffix}";
			}
			return phone;
		}

		/// <summary>
		/// The amount is written with "F", which takes its decimal digits from the current culture.
		/// </summary>
		static void SetServiceCharge(SimphonyPosApi_SvcCharge pSvcCharge, int svcChargeObjectNum, decimal amount, string reference)
		{
			pSvcCharge.SvcChgObjectNum = svcChargeObjectNum;
			pSvcCharge.SvcChgAmountOrPercent = amount.ToString("F");
			pSvcCharge.SvcChgReference = reference;
		}

		/// <summary>
		/// The amount or percent string is passed through as given, with no formatting.
		/// </summary>
		static void SetDiscount(SimphonyPosApi_Discount simphonyPosApi_Discount, int number, string priceOrPercent, string reference)
		{
			simphonyPosApi_Discount.DiscObjectNum = number;
			simphonyPosApi_Discount.DiscAmountOrPercent = priceOrPercent;
			simphonyPosApi_Discount.DiscReference = reference;
		}

		private SimphonyPosApi_ConfigInfoRequest createConfigInfoRequest()
		{
			var pConfigInfoRequest = new SimphonyPosApi_ConfigInfoRequest();
			pConfigInfoRequest.EmployeeObjectNumber = settings.EmployeeId;
			pConfigInfoRequest.RVCObjectNumber = settings.RevenueCenterId;

			return pConfigInfoRequest;
		}

		/// <summary>
		/// Pages through one configuration type, starting at index 1 in steps of 5000. Every
		/// matching element is collected under a single &lt;data&gt; root. For example, 12000
		/// records are read at 1, 5001 and 10001, and the page at 15001 has no match, which ends
		/// the loop. An unsupported type returns an empty string.
		/// </summary>
		public string GetConfiguration(EConfigurationInfoType eConfigurationInfoType, string elementTagName)
		{
			var pConfigInfoRequest = createConfigInfoRequest();
			var configTypeList = new List<SimphonyPosApi_ConfigInfo>();
			var pConfigInfo = new SimphonyPosApi_ConfigInfo();

			pConfigInfo.ConfigurationInfoTypeID = eConfigurationInfoType;
			pConfigInfo.MaxRecordCount = MAX_RECORD_COUNT;
			pConfigInfo.StartIndex = 1;
			configTypeList.Add(pConfigInfo);

			pConfigInfoRequest.ConfigurationInfo = configTypeList.ToArray();

			int totalRecordCount = 0;

			XmlDocument resultXml = new XmlDocument();
			resultXml.LoadXml("<data></data>");
			while (true)
			{
				SimphonyPosApi_ConfigInfoResponse configInfoResponse = new SimphonyPosApi_ConfigInfoResponse();

				simphonyPosAPIWebSoapClient.GetConfigurationInfoEx(pConfigInfoRequest, ref configInfoResponse);

				// A failure partway through still returns the rows already collected from earlier
				// pages.
				if (configInfoResponse.OperationalResult.Success)
				{
					bool dataFound = false;
					string configData;
					switch (eConfigurationInfoType)
					{
						case EConfigurationInfoType.MENUITEMDEFINITIONS:
							configData = configInfoResponse.MenuItemDefinitions;
							break;
						case EConfigurationInfoType.FAMILYGROUP:
							configData = configInfoResponse.FamilyGroups;
							break;
						case EConfigurationInfoType.MENUITEMPRICE:
							configData = configInfoResponse.MenuItemPrice;
							break;
						case EConfigurationInfoType.MENUITEMCLASS:
							configData = configInfoResponse.MenuItemClass;
							break;
						case EConfigurationInfoType.MENULEVEL:
							configData = configInfoResponse.MenuLevel;
							break;
						case EConfigurationInfoType.MENUITEMSLU:
							configData = configInfoResponse.MenuItemSlu;
							break;
						case EConfigurationInfoType.MENUITEMMASTERS:
							configData = configInfoResponse.MenuItemMasters;
							break;
						case EConfigurationInfoType.SERVINGPERIODS:
							configData = configInfoResponse.ServingPeriod;
							break;
						default:
							logger.Error("Simphony POSInterface unsupported Configuration type was passed in GetConfiguration");
							return "";
					}

					if (!string.IsNullOrWhiteSpace(configData))
					{
						XmlDocument xmlDoc = new XmlDocument();
						// With no resolver, the parser does not fetch DTDs or external entities
						// named in the response.
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml(configData);
						// Matches elements with this tag name at any depth of the page.
						XmlNodeList nodeList = xmlDoc.GetElementsByTagName(elementTagName);

						if (nodeList != null && nodeList.Count > 0)
						{
							dataFound = true;
							totalRecordCount += nodeList.Count;
							foreach (XmlNode node in nodeList)
							{
								XmlNode importNode = resultXml.ImportNode(node, true);
								// Json.NET writes an element marked json:Array as an array, even a single one.
								((XmlElement)importNode).SetAttribute("Array", "http://james.newtonking.com/projects/json", "true");
								resultXml.DocumentElement.AppendChild(importNode);
							}
						}
					}

					if (!dataFound)
					{
						break;
					}
					else
					{
						// ToArray copies references, so advancing StartIndex here also changes the
						// request's ConfigurationInfo entries.
						IncrementStartIndex(configTypeList.ToArray(), MAX_RECORD_COUNT);
					}
				}
				else
				{
					logger.Debug(configInfoResponse.OperationalResult.ErrorMessage);
					break;
				}
			}

			logger.Debug("GetConfiguration completed successfully.");
			logger.Debug(elementTagName + " - count - " + totalRecordCount);

			// All matched elements sit under one <data> root, and the loaders below read that
			// "data" object; each table in it is an array, as every element carries json:Array.
			// With no match there is no table, and null is returned, as callers skip it.
			return totalRecordCount == 0 ? null : JsonConvert.SerializeXmlNode(resultXml);
		}

		/// <summary>
		/// Collects the MiMasterObjNum of every menu item definition as a string. That is the form
		/// compared with the number before the separator in a PosId.
		/// </summary>
		public HashSet<string> loadValidMenuItemObjectIds()
		{
			HashSet<string> set = new HashSet<string>();
			string menuItemList = GetConfiguration(EConfigurationInfoType.MENUITEMDEFINITIONS, "DbMenuItemDefinition");
			if (menuItemList != null && menuItemList.Length > 0)
			{
				JObject jsonData = (JObject)JObject.Parse(menuItemList).GetValue("data");
				IList<JToken> list = (JArray)jsonData.GetValue("DbMenuItemDefinition");
				foreach (var menuItem in list)
				{
					JObject m = (JObject)menuItem;
					set.Add(m.GetValue("MiMasterObjNum").ToString());
				}
			}

			logger.Debug("loadValidMenuItemObjectIds size: " + set.Count);
			return set;
		}

		/// <summary>
		/// A menu item class counts as a condiment class when its MemberOfCondiments string holds
		/// any '1'. Definitions in those classes make up the valid option set. This fetches the
		/// menu item definitions again, separately from loadValidMenuItemObjectIds.
		/// </summary>
		public HashSet<string> loadValidOptionObjectIds()
		{
			HashSet<string> categories = new HashSet<string>();
			HashSet<string> itemsReturned = new HashSet<string>();

			var optCat = GetConfiguration(EConfigurationInfoType.MENUITEMCLASS, "DbMenuItemClass");
			if (optCat != null && optCat.Length > 0)
			{
				JObject jsonData = (JObject)JObject.Parse(optCat).GetValue("data");
				IList<JToken> list = (JArray)jsonData.GetValue("DbMenuItemClass");
				foreach (var menuItem in list)
				{
					JObject m = (JObject)menuItem;
					if (convertBinaryToArray(m.GetValue("MemberOfCondiments").ToString()).Length > 0)
					{
						categories.Add(m.GetValue("ObjectNumber").ToString());
					}
				}
			}

			var menuItemList = GetConfiguration(EConfigurationInfoType.MENUITEMDEFINITIONS, "DbMenuItemDefinition");
			if (menuItemList != null && menuItemList.Length > 0)
			{
				JObject jsonData = (JObject)JObject.Parse(menuItemList).GetValue("data");
				IList<JToken> list = (JArray)jsonData.GetValue("DbMenuItemDefinition");
				foreach (var menuItem in list)
				{
					JObject m = (JObject)menuItem;
					if (categories.Contains(m.GetValue("MenuItemClassObjNum").ToString()))
					{
						itemsReturned.Add(m.GetValue("MiMasterObjNum").ToString());
					}
				}
			}

			logger.Debug("loadValidOptionObjectIds size: " + itemsReturned.Count);
			return itemsReturned;
		}

		/// <summary>
		/// Returns the 1-based positions of each '1'. For example, "0101" gives [2, 4]. Any other
		/// character counts as not set.
		/// </summary>
		private static int[] convertBinaryToArray(string input)
		{
			List<int> output = new List<int>();
			var chars = input.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] == '1')
				{
					output.Add(i + 1);
				}
			}
			return output.ToArray();
		}

		/// <summary>
		/// Records payment on the check as tenders. For example, a total of 30.00 with a 10.00 gift
		/// card logs 10.00 on the gift tender and 20.00 on the card tender. With card reporting on,
		/// it then adds 0.00 on the prepaid tender. A gift card at or above the total leaves no
		/// card payment. Every list entry is the same check object.
		/// </summary>
		internal List<SimphonyPosApi_GuestCheck> NotifyPayment(SimphonyPosApi_GuestCheck check, MicrosSettings settings, Order order)
		{
			var checks = new List<SimphonyPosApi_GuestCheck>();
			int tenderType = settings.PrepaidTenderTypeId;
			decimal total = order.Total;
			if (settings.EnableCreditCardReporting)
			{
				// A card type outside these four keeps the prepaid tender.
				switch (order.CardType)
				{
					case "visa":
						tenderType = settings.VisaTenderTypeId;
						break;
					case "master":
						tenderType = settings.MasterTenderTypeId;
						break;
					case "american_express":
						tenderType = settings.AmexTenderTypeId;
						break;
					case "discover":
						tenderType = settings.DiscoverTenderTypeId;
						break;
				}
			}

			if (order.GiftCardAmount > 0 && settings.GiftCardTenderTypeId > 0)
			{
				var logPaymentCheck = LogPayment(check, settings.GiftCardTenderTypeId, order.GiftCardAmount.ToString("F2"));
				checks.Add(logPaymentCheck);
				total -= order.GiftCardAmount;
			}

			if (total > 0)
			{
				var logPaymentCheck = LogPayment(check, tenderType, total.ToString("F2"));
				checks.Add(logPaymentCheck);
			}

			if (settings.EnableCreditCardReporting)
			{
				var logPaymentCheck = LogPayment(check, settings.PrepaidTenderTypeId, "0.00");
				checks.Add(logPaymentCheck);
			}
			return checks;
		}

		/// <summary>
		/// Moves every query to the next page. For example, a StartIndex of 1 becomes 5001.
		/// </summary>
		private static void IncrementStartIndex(SimphonyPosApi_ConfigInfo[] configTypeList, int maxRecordCount)
		{
			foreach (var configType in configTypeList)
			{
				configType.StartIndex += maxRecordCount;
			}
		}
	}
}
