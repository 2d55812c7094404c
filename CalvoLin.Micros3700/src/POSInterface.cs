/*
 * Connects an online order model to a point-of-sale system in two ways. It reads the POS SQL
 * Anywhere database through SAConnection queries to get menus, users, checks, print widths and
 * out-of-stock items, and it writes to checks through the ResPosApiWebService SOAP client.
 * CreateNewCheck opens a check with its header and any fee service charge. The guest check it
 * returns carries the header that AddToOrder and the payment, print, discount and close methods
 * copy through ResPosApiTransaction. Most web calls go through RunApiTransactionWithRetry, which
 * asks HandleResException whether a failure can be retried; that decision can sleep or restart
 * IIS. Instance state is limited to the connection settings, a cached base folder and a random
 * source, and each query method opens its own connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using iAnywhere.Data.SQLAnywhere;
using CalvoLin.Core;
using CalvoLin.Micros3700.ResPosApi;
using NLog;
using Newtonsoft.Json;
using System.Threading;

namespace CalvoLin.Micros3700
{
	/// <summary>
	/// Nearly every method creates its own web service client or database connection and disposes
	/// it before returning. The exceptions are GetConnection, whose caller owns the result, and
	/// IsValidItem, which uses the connection it is given.
	/// </summary>
	public class POSInterface
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Joins a POS object number to a price level, as in "1234~~~~3" for item 1234 at level 3.
		/// GetMenuItems builds such ids, and IsValidItem and AddToOrder split them again, so all
		/// three must keep the same separator.
		/// </summary>
		private const string levelSeparator = "~~~~";

		private readonly string dbPassword = "custom";
		private readonly string dbUserName = "custom";
		private readonly string ipAddress = "127.0.0.1";

		/// <summary>
		/// Caches the base folder after its first use, so the DLL rename and the override file
		/// lookup both work from the same directory.
		/// </summary>
		private string rootPath = null;

		/// <summary>
		/// Supplies the numeric suffix that CreateNewCheck appends to each check ID.
		/// </summary>
		private Random random = new Random();

		/// <summary>
		/// The IP address is stored as given, even when blank. The user name and password replace
		/// the defaults only when they are non-blank after trimming, so passing an empty string
		/// keeps the default value.
		/// </summary>
		public POSInterface(string IPAddress = "127.0.0.1", string DBUserName = "custom", string DBPassword = "custom")
		{
			ipAddress = IPAddress;

			if(DBUserName.Trim() != string.Empty)
				dbUserName = DBUserName.Trim();

			if(DBPassword.Trim() != string.Empty)
				dbPassword = DBPassword.Trim();
		}

		private void FixSqlAnywhereFiles()
		{
			// Uses the cached folder if one is set, and otherwise the application base directory.
			string path = rootPath ?? AppDomain.CurrentDomain.BaseDirectory;

			if(path == null)
				return;

			rootPath = path;

			// When the standard driver DLL is already present, nothing is renamed, so this step
			// does work only on the first call in a fresh install.
			var originalFilePath = Path.Combine(path, "dblgen16.dll");
			if(File.Exists(originalFilePath))
				return;

			// Picks the copy that matches the operating system's bitness and moves it to the
			// standard name. File.Move throws if that copy is also missing, and the exception
			// reaches whichever query or test caused the call.
			var newFileName = Environment.Is64BitOperatingSystem
				? "dblgen16-64.dll" : "dblgen16-32.dll";

			var newFilePath = Path.Combine(path, newFileName);

			File.Move(newFilePath, originalFilePath);
		}

		/// <summary>
		/// Returns the whole text of connectionstring.txt from the base folder, or null when the
		/// file is absent. GetConnection ignores the text if it is only whitespace.
		/// </summary>
		private string GetOverrideConnectionString()
		{
			string path = rootPath ?? AppDomain.CurrentDomain.BaseDirectory;

			if(path == null)
				return null;

			var filePath = Path.Combine(path, "connectionstring.txt");

			if(File.Exists(filePath))
				return File.ReadAllText(filePath);

			return null;
		}

		public bool TestConnection(string connectionString)
		{
			FixSqlAnywhereFiles();

			// The query result is opened and then discarded. Success means only that the
			// connection opened and the employee view was readable. Any failure comes back as an
			// exception, so this method never returns false.
			using(var conn = new SAConnection())
			{
				conn.ConnectionString = connectionString;
				conn.Open();

				using(var sAComm = new SACommand("SELECT Obj, ID, Name_2, Name_1 FROM MICROS.v_emp_def", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
				}
			}

			return true;
		}

		/// <summary>
		/// Returns a connection that is not yet open; the caller must open it and dispose of it.
		/// The driver DLL is renamed first if needed, because the connection cannot be created
		/// without it.
		/// </summary>
		public SAConnection GetConnection()
		{
			FixSqlAnywhereFiles();

			var conn = new SAConnection();

			// On 64-bit systems the string points straight at the database file and its start
			// executable. On 32-bit systems it uses a named data source. In both cases the string
			// carries the configured credentials.
			if(Environment.Is64BitOperatingSystem)
			{
				conn.ConnectionString = "UID=" + dbUserName + ";PWD=" + dbPassword + ";DBN=micros;DBF=D:\\MICROS\\Database\\Data\\micros.db;START=D:\\MICROS\\Common\\Bin\\SrvcStartDB.exe;ASTOP=NO";
			}
			else
			{
				conn.ConnectionString = "Data Source=Micros;UID=" + dbUserName + ";PWD=" + dbPassword + ";";
			}

			// A non-blank override file replaces the built string completely, including the
			// credentials, instead of being merged into it.
			var overrideString = GetOverrideConnectionString();

			if(!string.IsNullOrWhiteSpace(overrideString))
				conn.ConnectionString = overrideString;

			return conn;
		}

		/// <summary>
		/// Returns true when the failure looks temporary and the caller may retry. It decides by
		/// searching the exception's full lowercase text, which includes inner exceptions and the
		/// stack trace. Anything not matched returns false, and the caller then rethrows.
		/// </summary>
		private bool HandleResException(Exception ex)
		{
			logger.InfoException("Handling RES exception; may be able to retry.", ex);

			var exceptionText = ex.ToString().ToLower();

			if(exceptionText.Contains("call open on system"))
			{
				// The "call open on system" case waits one second before a retry.
				Thread.Sleep(1000); // RES may not have been open and ready for the call
				return true;
			}
			else if(exceptionText.Contains("403: access forbidden")
				|| exceptionText.Contains("operation has timed out")
				|| exceptionText.Contains("unable to connect to the remote server")
				|| exceptionText.Contains("no connection could be made because the target machine actively refused it"))
			{
				// Connection, timeout and 403 failures restart IIS before the retry. That restart
				// can block this thread for up to five minutes.
				ResetIIS();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inserts dashes by length only, without checking for digits. For example, "1234567890"
		/// becomes "123-456-7890" and "1234567" becomes "123-4567". Any other length is returned
		/// unchanged.
		/// </summary>
		private string FormatPhone(string phone)
		{
			if(phone.Length == 10)
			{
				string areaCode = phone.Substring(0, 3);
				string prefix = phone.Substring(3, 3);
				string suffix = phone.Substring(6);

				return string.Format("{0}-{1}-{2}", areaCode, prefix, suffix);
			}
			else if(phone.Length == 7)
			{
				string prefix = phone.Substring(0, 3);
				string suffix = phone.Substring(3);

				return string.Format("{0}-{1}", prefix, suffix);
			}
			else
				return phone;
		}

		/// <summary>
		/// Sends a fixed check with two print lines through PostTransactionEx directly. It skips
		/// the retry wrapper, so any failure is thrown on the first attempt.
		/// </summary>
		public void TestPrint()
		{
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = new ResPosApiTransaction();

				posApiTransaction.pGuestCheck = new ResPosAPI_GuestCheck();
				posApiTransaction.pGuestCheck.CheckEmployeeObjectNum = 929;
				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItemEx = new ResPosAPI_TmedDetailItemEx { TmedReference = "Mobile device", TmedObjectNum = 401, TmedPartialPayment = "0.00" };
				posApiTransaction.ppCheckPrintLines = new[] { "Test Print Line 1", "Test Print Line 2" };

				webService.PostTransactionEx(
					ref posApiTransaction.pGuestCheck,
					ref posApiTransaction.ppMenuItems,
					ref posApiTransaction.ppComboMeals,
					ref posApiTransaction.pSvcCharge,
					ref posApiTransaction.pSubtotalDiscount,
					ref posApiTransaction.pTmedDetailItemEx,
					ref posApiTransaction.pTotalsResponse,
					ref posApiTransaction.ppCheckPrintLines,
					ref posApiTransaction.ppVoucherOutput);
			}
		}

		/// <summary>
		/// Builds the header of a new check, its wrapped info lines, an empty tender and an
		/// optional delivery fee service charge, then posts it as a new transaction. The returned
		/// guest check holds the header that later AddToOrder and payment calls copy.
		/// </summary>
		internal ResPosAPI_GuestCheck CreateNewCheck(MicrosSettings settings, Order order, string deliveryAddress)
		{
			// Delivery orders get the delivery order type and all other orders get the takeout
			// type. A DSP delivery switches to its own type only when that setting is above zero.
			short orderTypeId = order.IsDelivery ? settings.DeliveryOrderTypeId : settings.TakeoutOrderTypeId;

			if(order.IsDSPDelivery && settings.DSPDeliveryOrderTypeId > 0)
				orderTypeId = settings.DSPDeliveryOrderTypeId;

			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = new ResPosApiTransaction();

				// Guest Check
				posApiTransaction.pGuestCheck = new ResPosAPI_GuestCheck();

				// A fire time is set only for advance orders due today, and only when the setting
				// is on. Otherwise CheckDateToFire keeps the default value of a new guest check.
				if(settings.SetFireTimeForAdvanceOrders && order.IsAdvanceOrder && order.IsAdvanceForToday)
				{
					if(settings.AdditionalFireTime > 0)
					{
						// AdditionalFireTime is subtracted in minutes. For example, a fire time of
						// 12:30 with 15 gives 12:15. A result that is already in the past is
						// raised to the current time.
						var crmFireTime = order.FireTime.AddMinutes(settings.AdditionalFireTime * -1);

						if(crmFireTime < DateTime.Now)
							crmFireTime = DateTime.Now;

						posApiTransaction.pGuestCheck.CheckDateToFire = crmFireTime;
					}
					else
					{
						posApiTransaction.pGuestCheck.CheckDateToFire = order.FireTime;
					}
				}

				// The name is cut to its first 12 characters. For example, "ABCDEFGHIJKLMN"
				// becomes "ABCDEFGHIJKL", and with the suffix the check ID becomes something like
				// "ABCDEFGHIJKL 537".
				string customerName = order.CustomerName.Length > 12 ? order.CustomerName.Substring(0, 12) : order.CustomerName;

				posApiTransaction.pGuestCheck.CheckEmployeeObjectNum = settings.EmployeeId;
				posApiTransaction.pGuestCheck.CheckOrderType = orderTypeId;
				posApiTransaction.pGuestCheck.CheckRevenueCenterObjectNum = settings.RevenueCenterId;
				posApiTransaction.pGuestCheck.CheckGuestCount = 1;
				posApiTransaction.pGuestCheck.CheckTableObjectNum = 0;
				posApiTransaction.pGuestCheck.CheckStatusBits = 0;

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem();

				// Random.Next excludes its upper bound, so the suffix runs from 100 to 998.
				posApiTransaction.pGuestCheck.CheckID = customerName + " " + random.Next(100, 999).ToString();

				var lines = new List<string>();

				// GetPrintLineWidth opens a separate database connection. The result is raised to
				// at least 24, so a width of 0 from that method still gives usable wrapping.
				var lineLength = GetPrintLineWidth();

				if(lineLength < 24)
					lineLength = 24;

				logger.Trace("Using line length: {0}", lineLength);

				if(order.CheckInfoLines != null)
				{
					foreach(var l in order.CheckInfoLines)
					{
						// Lines that fit are kept as they are. Longer lines are broken at spaces
						// by SplitIntoParts into several info lines.
						if(l.Length <= lineLength)
						{
							lines.Add(l);
							continue;
						}

						lines.AddRange(SplitIntoParts(l, lineLength));
					}
				}

				posApiTransaction.pGuestCheck.pCheckInfoLines = lines.ToArray();

				posApiTransaction.pTmedDetailItem.TmedObjectNum = settings.ServiceId;
				posApiTransaction.pTmedDetailItem.TmedPartialPayment = "0.00";
				posApiTransaction.pTmedDetailItem.TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard();

				// Only one service charge slot exists per transaction. A DSP delivery uses the DSP
				// fee service, or falls back to the regular fee service only when no DSP fee item
				// is configured. A regular delivery uses the regular fee service. When none of
				// these applies, AddToOrder posts the fee as a menu item instead.
				if(order.IsDelivery && order.DeliveryFee > 0)
				{
					if(order.IsDSPDelivery)
					{
						if(settings.DSPDeliveryFeeServiceId > 0)
						{
							SetServiceCharge(posApiTransaction, settings.DSPDeliveryFeeServiceId, order.DeliveryFee, "Online Delivery Fee");
						}
						else if(settings.DSPDeliveryFeeItemId == 0 && settings.DeliveryFeeServiceId > 0)
						{
							SetServiceCharge(posApiTransaction, settings.DeliveryFeeServiceId, order.DeliveryFee, "Online Delivery Fee");
						}
					}
					else if(settings.DeliveryFeeServiceId > 0)
					{
						SetServiceCharge(posApiTransaction, settings.DeliveryFeeServiceId, order.DeliveryFee, "Online Delivery Fee");
					}
				}

				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.PostTransaction);
			}
		}

		/// <summary>
		/// Wraps words greedily. A word moves to a new line when the current line's length,
		/// including its trailing spaces, plus the word's length is over the limit. For example,
		/// with a limit of 10, "aaaa bbbb cccc" gives "aaaa bbbb " and "cccc ". Every word keeps a
		/// trailing space, so a line can be one character over the limit. A first word longer than
		/// the limit leaves an empty first entry.
		/// </summary>
		internal IList<string> SplitIntoParts(string sentence, int lineLimit)
		{
			var words = sentence.Split(new[] { ' ' });
			IList<string> result = new List<string>();
			result.Add(string.Empty);
			int index = 0;

			foreach(var word in words)
			{
				if(result[index].Length + word.Length > lineLimit)
				{
					index++;
					result.Add(string.Empty);
				}

				result[index] += word + " ";
			}

			return result;
		}

		public bool IsValidItem(SAConnection conn, string posId, bool isMainItem)
		{
			if(string.IsNullOrWhiteSpace(posId))
				return false;

			// Only the object number in front of the level separator is checked. The level itself
			// is not checked here.
			if(posId.Contains(levelSeparator))
			{
				var parts = posId.Split(new[] { levelSeparator }, StringSplitOptions.RemoveEmptyEntries);
				posId = parts[0];
			}

			int objNum;
			if(!int.TryParse(posId, out objNum))
				return false;

			// A main item must have a condiment flag of 'F', and an option must have 'T'. The item
			// must also have a name and join to a family group and a report row. A count of zero
			// means the id cannot be posted as the requested kind.
			var query = string.Format("SELECT count(*) as ItemCount FROM MICROS.v_mi_def MI_DEF with (nolock) INNER JOIN MICROS.vsc_fam_grp_def FAM_GRP_DEF with (nolock) on MI_DEF.fam_grp_seq = FAM_GRP_DEF.fam_grp_seq INNER JOIN MICROS.v_mi_def_rpt RPT with (nolock) on MI_DEF.Obj_Num = RPT.MENUITEM_NUMBER Join micros.mi_type_class_def mi_class with (nolock) On MI_DEF.mi_type_seq = mi_class.mi_type_seq Where MI_DEF.name_1 is not NULL and MI_DEF.Obj_Num = {0} and mi_class.ob_mi03_cond = '{1}'", objNum, isMainItem ? "F" : "T");

			logger.Debug("IsValidItem Query: {0}", query);

			using(var sAComm = new SACommand(query, conn))
			{
				return (int)sAComm.ExecuteScalar() > 0;
			}
		}

		/// <summary>
		/// Adds every order line, option, prefix, reward discount, tip, fee, marker item and coupon
		/// to an existing check in one AddToExistingCheck transaction. The header comes from the
		/// check parameter. One connection stays open across the loop so that IsValidItem can reuse
		/// it for every item and option.
		/// </summary>
		internal ResPosAPI_GuestCheck AddToOrder(ResPosAPI_GuestCheck check, Order order, MicrosSettings settings)
		{
			using(var conn = GetConnection())
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				bool overridePrice = settings.OverridePosPrices;

				conn.Open();

				foreach(var item in order.Items)
				{
					// An item with a blank or unknown id is replaced by the exception item, and
					// its name moves into the notes. These changes are written onto the caller's
					// order item. Without an exception item configured, the line is dropped
					// without any error.
					if(string.IsNullOrWhiteSpace(item.PosId) || !IsValidItem(conn, item.PosId, true))
					{
						if(settings.ExceptionItemId > 0)
						{
							item.PosId = settings.ExceptionItemId.ToString();
							overridePrice = true;
							item.Notes = item.Name;
						}
						else
						{
							continue;
						}
					}

					// The level suffix is stripped from the item's PosId in place. For example,
					// "1234~~~~3" becomes item 1234 at level 3. An id with no separator stays at
					// level 1.
					var level = 1;
					if(item.PosId.Contains(levelSeparator))
					{
						var parts = item.PosId.Split(new[] { levelSeparator }, StringSplitOptions.RemoveEmptyEntries);
						item.PosId = parts[0];
						level = int.Parse(parts[1]);
					}

					// The reward counters start again for each order line, so the discounts of one
					// line never affect another.
					var addedItemRewardDiscounts = new Dictionary<string, int>();

					int itemPosId = Convert.ToInt32(item.PosId);

					// Each unit is posted as its own menu item followed by its rewards and
					// options. A quantity of 0 posts nothing for that line.
					for(int i = 0; i < item.Quantity; i++)
					{
						var itemPriceStr = overridePrice ? item.BasePrice.ToString("F") : string.Empty;

						logger.Trace("Adding item number: " + itemPosId.ToString() + " Price: " + itemPriceStr);
						posApiTransaction.AddMenuItem(itemPosId, itemPriceStr, item.Notes, level, string.Empty, 0);

						if(item.ItemRewards != null)
						{
							foreach(var reward in item.ItemRewards)
							{
								if(!addedItemRewardDiscounts.ContainsKey(reward.Key))
									addedItemRewardDiscounts.Add(reward.Key, 0);

								if(i > addedItemRewardDiscounts[reward.Key]) // we have sent a discount for every reward quantity for this iteration through the loop
									continue;

								logger.Trace("Adding item reward, POS ID: " + reward.PosId + " Price: " + reward.UnitDiscount.ToString());
								posApiTransaction.AddItemDiscount(Convert.ToInt32(reward.PosId), reward.UnitDiscount.ToString("F"), reward.Name);
								addedItemRewardDiscounts[reward.Key] += 1;
							}
						}

						// Options repeat inside each item unit. For example, an item with quantity
						// 2 and an option with quantity 3 posts the option six times, three after
						// each item.
						foreach(var o in item.Options)
						{
							for(int j = 0; j < o.Quantity; j++)
							{
								var overrideModifierPrice = settings.OverridePosPrices;

								var modifierName = string.Empty;
								// The option keeps its own PosId, so every unit sees its level and
								// its fallback.
								var optionPosId = o.PosId;

								// An option with a blank or invalid id becomes the exception
								// option, carries its name and forces its price. Without an
								// exception option, only that unit of the option is skipped.
								if(string.IsNullOrWhiteSpace(optionPosId) || !IsValidItem(conn, optionPosId, false))
								{
									if(settings.ExceptionOptionId > 0)
									{
										optionPosId = settings.ExceptionOptionId.ToString();
										modifierName = o.OptionName;
										overrideModifierPrice = true;
									}
									else
									{
										continue;
									}
								}

								// The key match ignores case. A key matches the text after the
								// last colon when followed by a space, or the full name when
								// followed by a space or a colon. For example, key "Extra" matches
								// "Toppings: Extra Cheese". The matching prefix condiment is
								// posted at level 1 with no price, just before the option.
								if(settings.ModifierPrefixes != null && !string.IsNullOrWhiteSpace(o.Name))
								{
									var optionFullNameWithCategory = o.Name.ToLower();
									var optName = o.Name.Contains(":") ? o.Name.Split(':').Last().Trim().ToLower() : o.Name.ToLower();

									var prefixKey = settings.ModifierPrefixes.Keys
										.FirstOrDefault(
											k => (optName.StartsWith(k.ToLower() + " ")
												|| (optionFullNameWithCategory.StartsWith(k.ToLower() + " ")
													|| optionFullNameWithCategory.StartsWith(k.ToLower() + ":"))));

									if(prefixKey != null)
									{
										var posIdPrefix = settings.ModifierPrefixes[prefixKey];
										posApiTransaction.AddCondiment(posIdPrefix, string.Empty, string.Empty, 1, string.Empty);
									}
								}

								// The option's own price is sent only when prices are overridden
								// or the exception option is used. Otherwise the price string is
								// empty.
								var modifierPriceStr = overrideModifierPrice ? o.Price.ToString("F") : string.Empty;

								logger.Trace("Adding option number: " + optionPosId + " Price: " + modifierPriceStr);
								int modLevel = 1;
								// The level is split off after validation and after the prefix.
								// For example, "5678~~~~2" is posted as condiment 5678 at level 2.
								if(optionPosId.Contains(levelSeparator))
								{
									var parts = optionPosId.Split(new[] { levelSeparator }, StringSplitOptions.RemoveEmptyEntries);
									optionPosId = parts[0];
									modLevel = int.Parse(parts[1]);
								}
								posApiTransaction.AddCondiment(Convert.ToInt32(optionPosId), modifierPriceStr, modifierName, modLevel, string.Empty);
							}
						}
					}
				}

				// Within this transaction, only the tip can fill the service charge slot.
				AddTip(posApiTransaction, order, settings);

				// This mirrors the fee choice in CreateNewCheck, so a fee is posted either as a
				// service charge there or as an item here, never both. A regular fee item is used
				// only when no fee service is set, and no item when a DSP fee service is set.
				if(order.IsDelivery && order.DeliveryFee > 0 && !(order.IsDSPDelivery && settings.DSPDeliveryFeeServiceId > 0))
				{
					if(order.IsDSPDelivery && settings.DSPDeliveryFeeItemId > 0)
					{
						posApiTransaction.AddMenuItem(settings.DSPDeliveryFeeItemId, order.DeliveryFee.ToString("F"), string.Empty, 1, string.Empty, 0);
					}
					else if(settings.DeliveryFeeServiceId == 0 && settings.DeliveryFeeItemId > 0)
					{
						posApiTransaction.AddMenuItem(settings.DeliveryFeeItemId, order.DeliveryFee.ToString("F"), string.Empty, 1, string.Empty, 0);
					}
				}

				// The advance-order marker item carries the order's display string as its note,
				// with no price.
				if(settings.AdvanceOrderItemId > 0 && order.IsAdvanceOrder)
					posApiTransaction.AddMenuItem(settings.AdvanceOrderItemId, string.Empty, order.AdvanceDisplayString, 1, string.Empty, 0);

				// Any Paid value other than "0" adds the payment marker item, with the card type
				// and digits as its note.
				if(settings.OnlinePaymentItemId > 0 && order.Paid != "0")
					posApiTransaction.AddMenuItem(settings.OnlinePaymentItemId, string.Empty, order.CardType + " " + order.CardDigits, 1, string.Empty, 0);

				// The coupon is posted as a subtotal discount with two decimals, and its code
				// appears in the reference text.
				if(settings.CouponDiscountId > 0 && order.CouponTotal > 0)
				{
					var reference = string.Format("Online Coupon ({0})", order.CouponCode);
					posApiTransaction.AddSubtotalDiscount(settings.CouponDiscountId, order.CouponTotal.ToString("F2"), reference);
				}

				// These calls follow every Add call above, and the order-level items are all added
				// before the tender is set.
				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem();
				posApiTransaction.pTmedDetailItem.TmedReference = "Mobile Device";
				posApiTransaction.pTmedDetailItem.TmedObjectNum = settings.ServiceId;
				posApiTransaction.pTmedDetailItem.TmedPartialPayment = "0.00";
				posApiTransaction.pTmedDetailItem.TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard();
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCAcctNumber = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTipAmount = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack1Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack2Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCBaseAmount = "";

				// ServiceId is used as the tender with a zero partial payment.
				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.AddToExistingCheck);
			}
		}

		/// <summary>
		/// Does nothing when the tip is zero or negative. In each branch a service charge takes
		/// priority over a menu item, and when neither is configured the tip is not posted.
		/// </summary>
		private void AddTip(ResPosApiTransaction posApiTransaction, Order order, MicrosSettings settings)
		{
			if(order.Tip <= 0)
				return;

			// The type must be exactly "takeout", with case counting. Every other type, including
			// an empty one, is treated as delivery.
			if(order.Type == "takeout")
			{
				if(settings.TakeoutTipServiceId > 0)
				{
					SetServiceCharge(posApiTransaction, settings.TakeoutTipServiceId, order.Tip, "Online Tip");
				}
				else if(settings.TakeoutTipItemId > 0)
				{
					posApiTransaction.AddMenuItem(settings.TakeoutTipItemId, order.Tip.ToString("F"), string.Empty, 1, string.Empty, 0);
				}
			}
			else
			{
				// A DSP delivery with neither DSP setting falls through to the regular delivery
				// tip settings below.
				if(order.IsDSPDelivery)
				{
					if(settings.DSPDeliveryTipServiceId > 0)
					{
						SetServiceCharge(posApiTransaction, settings.DSPDeliveryTipServiceId, order.Tip, "Online Delivery Tip");
						return;
					}
					else if(settings.DSPDeliveryTipItemId > 0)
					{
						posApiTransaction.AddMenuItem(settings.DSPDeliveryTipItemId, order.Tip.ToString("F"), string.Empty, 1, string.Empty, 0);
						return;
					}
				}

				if(settings.DeliveryTipServiceId > 0)
				{
					SetServiceCharge(posApiTransaction, settings.DeliveryTipServiceId, order.Tip, "Online Delivery Tip");
				}
				else if(settings.DeliveryTipItemId > 0)
					posApiTransaction.AddMenuItem(settings.DeliveryTipItemId, order.Tip.ToString("F"), string.Empty, 1, string.Empty, 0);
			}
		}

		/// <summary>
		/// Fills the transaction's single service charge slot, so a later call replaces an earlier
		/// one. The amount uses "F" formatting, which gives the current culture's default number of
		/// decimal places.
		/// </summary>
		private static void SetServiceCharge(ResPosApiTransaction posApiTransaction, int svcChargeObjectNum, decimal amount, string reference)
		{
			posApiTransaction.pSvcCharge.SvcChgObjectNum = svcChargeObjectNum;
			posApiTransaction.pSvcCharge.SvcChgAmountOrPercent = amount.ToString("F");
			posApiTransaction.pSvcCharge.SvcChgReference = reference;
		}

		/// <summary>
		/// Retries only when HandleResException judges the error recoverable, up to 10 attempts.
		/// Any other error is rethrown at once, and so is the tenth attempt's error.
		/// </summary>
		private ResPosAPI_GuestCheck RunApiTransactionWithRetry(ResPosApiWebService posApiWebService, ResPosApiTransaction posApiTransaction, PosApiTransactionType type)
		{
			// The full payload is serialized only for debug logging, once per call and not once
			// per retry.
			logger.Debug("Sending SOAP request to ResPosApiWebService with type: " + type.ToString());
			logger.Debug("pGuestCheck: " + JsonConvert.SerializeObject(posApiTransaction.pGuestCheck) + "\n");
			logger.Debug("ppMenuItems: " + JsonConvert.SerializeObject(posApiTransaction.ppMenuItems) + "\n");
			logger.Debug("ppComboMeals: " + JsonConvert.SerializeObject(posApiTransaction.ppComboMeals) + "\n");
			logger.Debug("pSvcCharge: " + JsonConvert.SerializeObject(posApiTransaction.pSvcCharge) + "\n");
			logger.Debug("pSubtotalDiscount: " + JsonConvert.SerializeObject(posApiTransaction.pSubtotalDiscount) + "\n");
			logger.Debug("pTmedDetailItem: " + JsonConvert.SerializeObject(posApiTransaction.pTmedDetailItem) + "\n");
			logger.Debug("pTotalsResponse: " + JsonConvert.SerializeObject(posApiTransaction.pTotalsResponse) + "\n");
			logger.Debug("ppCheckPrintLines: " + JsonConvert.SerializeObject(posApiTransaction.ppCheckPrintLines) + "\n");
			logger.Debug("ppVoucherOutput: " + JsonConvert.SerializeObject(posApiTransaction.ppVoucherOutput) + "\n");

			int retryCount = 0;
			int maxRetryCount = 10;

			while(retryCount < maxRetryCount)
			{
				try
				{
					// The transaction type picks the web method. The ref arguments let the
					// service's reply replace these fields in place, so a retry sends the fields
					// as the previous attempt left them.
					if(type == PosApiTransactionType.AddToExistingCheck)
					{
						posApiWebService.AddToExistingCheck(
							ref posApiTransaction.pGuestCheck,
							ref posApiTransaction.ppMenuItems,
							ref posApiTransaction.ppComboMeals,
							ref posApiTransaction.pSvcCharge,
							ref posApiTransaction.pSubtotalDiscount,
							ref posApiTransaction.pTmedDetailItem,
							ref posApiTransaction.pTotalsResponse);
					}

					if(type == PosApiTransactionType.PostTransaction)
					{
						posApiWebService.PostTransaction(
							ref posApiTransaction.pGuestCheck,
							ref posApiTransaction.ppMenuItems,
							ref posApiTransaction.ppComboMeals,
							ref posApiTransaction.pSvcCharge,
							ref posApiTransaction.pSubtotalDiscount,
							ref posApiTransaction.pTmedDetailItem,
							ref posApiTransaction.pTotalsResponse);
					}

					if(type == PosApiTransactionType.PostTransactionEx)
					{
						posApiWebService.PostTransactionEx(
							ref posApiTransaction.pGuestCheck,
							ref posApiTransaction.ppMenuItems,
							ref posApiTransaction.ppComboMeals,
							ref posApiTransaction.pSvcCharge,
							ref posApiTransaction.pSubtotalDiscount,
							ref posApiTransaction.pTmedDetailItemEx,
							ref posApiTransaction.pTotalsResponse,
							ref posApiTransaction.ppCheckPrintLines,
							ref posApiTransaction.ppVoucherOutput);
					}

					// Returns the guest check as the service filled it in. This is the value
					// callers pass on to later transactions.
					return posApiTransaction.pGuestCheck;
				}
				catch(Exception ex)
				{
					// The last attempt's error is rethrown even when handled, so a transaction
					// that never went through is not returned as if it had.
					if(HandleResException(ex) && retryCount < maxRetryCount - 1)
					{
						retryCount++;
					}
					else
					{
						throw;
					}
				}
			}

			return posApiTransaction.pGuestCheck;
		}

		/// <summary>
		/// Sends an AddToExistingCheck whose only content is a zero-amount tender, with cashId as
		/// the tender object. Nothing is returned, and a second failure is thrown to the caller.
		/// </summary>
		public void CloseTicket(ResPosAPI_GuestCheck check, int cashId)
		{
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem();
				posApiTransaction.pTmedDetailItem.TmedReference = "Mobile Device";
				posApiTransaction.pTmedDetailItem.TmedObjectNum = cashId;
				posApiTransaction.pTmedDetailItem.TmedPartialPayment = "0.00";
				posApiTransaction.pTmedDetailItem.TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard();
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCAcctNumber = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTipAmount = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack1Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack2Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCBaseAmount = "0.00";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTipAmount = "0.00";

				int retryCount = 0;
				// Allows at most 2 attempts. The second attempt's error is rethrown even when
				// handled, so a check that was not closed is not taken as closed.
				while(retryCount < 2)
				{
					try
					{
						// This call does not go through the retry wrapper. HandleResException
						// still runs first, so the single retry may come after a one-second sleep
						// or an IIS restart.
						webService.AddToExistingCheck(
							ref posApiTransaction.pGuestCheck,
							ref posApiTransaction.ppMenuItems,
							ref posApiTransaction.ppComboMeals,
							ref posApiTransaction.pSvcCharge,
							ref posApiTransaction.pSubtotalDiscount,
							ref posApiTransaction.pTmedDetailItem,
							ref posApiTransaction.pTotalsResponse
						);

						break;
					}
					catch(Exception ex)
					{
						if(!HandleResException(ex) || retryCount == 1)
						{
							throw;
						}

						retryCount++;
					}
				}
			}
		}

		/// <summary>
		/// Runs lazily: the web call happens on the first MoveNext, and the service is disposed
		/// when enumeration ends.
		/// </summary>
		public IEnumerable<MicrosPrintStatus> GetPrintStatus(int[] printJobIds)
		{
			using(var service = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				// The array has one more slot than there are job ids, and the ref argument lets
				// the service replace it.
				ResPosApi.ResPrintAPI_PrintJobStatus[] printStatus = new ResPosApi.ResPrintAPI_PrintJobStatus[printJobIds.Length + 1];
				service.CheckPrintJobStatus(ref printJobIds, ref printStatus);

				for(int i = 0; i < printStatus.Length; i++)
				{
					// Empty slots are skipped, and PrintIndex keeps the slot position, so the
					// indexes the caller sees can have gaps.
					if(printStatus[i] == null)
						continue;

					var job = printStatus[i];

					var convertedStatus = "Unknown";

					switch(job.Status)
					{
						case ResPosApi.ResPrintAPI_Status.JobPending:
							convertedStatus = "JobPending";
							break;
						case ResPosApi.ResPrintAPI_Status.JobComplete:
							convertedStatus = "JobComplete";
							break;
						case ResPosApi.ResPrintAPI_Status.JobAborted:
							convertedStatus = "JobAborted";
							break;
						case ResPosApi.ResPrintAPI_Status.JobSentToBackup:
							convertedStatus = "JobSentToBackup";
							break;
						case ResPosApi.ResPrintAPI_Status.JobFailed:
							convertedStatus = "JobFailed";
							break;
						case ResPosApi.ResPrintAPI_Status.JobNotFound:
							convertedStatus = "JobNotFound";
							break;
					}

					// A status outside the six listed cases is reported as "Unknown" along with
					// the service's messages.
					yield return new MicrosPrintStatus
					{
						PrintIndex = i,
						ConvertedStatus = convertedStatus,
						StatusMessage = job.StatusMsg,
						SystemStatusMessage = job.SystemStatusMsg,
					};
				}
			}
		}

		/// <summary>
		/// Counts the checks still open in the given revenue center number.
		/// </summary>
		public int GetOpenChecks(int revCenterNumber)
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				var query = string.Format("select count(*) as CheckCount from micros.v_r_guest_checks where rvc_number = {0} and flg_check_open = 'T'", revCenterNumber);

				logger.Trace("GetOpenChecks Query: {0}", query);

				using(var sAComm = new SACommand(query, conn))
				{
					return Convert.ToInt32(sAComm.ExecuteScalar().ToString().Trim());
				}
			}
		}

		/// <summary>
		/// Yields the object numbers of items that both track availability and are flagged out of
		/// stock. The connection stays open until enumeration finishes or is disposed.
		/// </summary>
		public IEnumerable<string> GetOutOfStockItems()
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				const string query = @"select mi_def.obj_num from micros.mi_status inner join micros.mi_def on mi_status.mi_seq = mi_def.mi_seq where mi_def.ob_mi31_chk_mi_avail = 'T' and mi_status.ob_mi32_out_of_mi = 'T'";

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						yield return sAReader["obj_num"].ToString();
					}
				}
			}
		}

		/// <summary>
		/// Uses the narrowest configured printer width across all devices, ignoring null and zero
		/// values, so wrapped lines fit every printer.
		/// </summary>
		public int GetPrintLineWidth()
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				const string query = "select min(prntr_cols) from micros.dev_def where prntr_cols is not null and prntr_cols > 0";

				using(var sAComm = new SACommand(query, conn))
				{
					// With no device width the minimum is empty, which gives 0 for the caller to raise.
					int width;
					return int.TryParse(sAComm.ExecuteScalar().ToString().Trim(), out width) ? width : 0;
				}
			}
		}

		/// <summary>
		/// Returns which of the given check sequence numbers are closed. The method is an iterator,
		/// so nothing runs, including the filtering and logging, until the result is enumerated.
		/// </summary>
		public IEnumerable<string> GetClosedChecks(IEnumerable<string> checkNumbers)
		{
			// Keeps only entries that parse as long integers. For example, ["12","ab","34"] gives
			// "12,34".
			var ids = string.Join(",", checkNumbers.Where(n => { long parsed; return long.TryParse(n, out parsed); }));
			var query = string.Format("select chk_seq from micros.chk_dtl where chk_seq in ({0}) and chk_open='F'", ids);

			logger.Trace("In GetClosedChecks, IDs: {0}", ids);

			// When no entry is numeric, enumeration ends here without touching the database. An
			// empty IN list never reaches the query.
			if(string.IsNullOrWhiteSpace(ids) || !checkNumbers.Any())
				yield break;

			using(var conn = GetConnection())
			{
				conn.Open();

				logger.Trace("GetClosedCheck Query: {0}", query);

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						var result = sAReader["chk_seq"].ToString().Trim();
						logger.Trace("Found closed check: {0}", result);
						yield return result;
					}
				}
			}
		}

		/// <summary>
		/// Returns null for a non-numeric sequence or when no row matches. Otherwise it returns the
		/// close time and the employee from the first row only.
		/// </summary>
		public Dictionary<string, string> GetClosedCheckInfo(string checkSequence)
		{
			long checkSeq;
			if(!long.TryParse(checkSequence, out checkSeq))
				return null;

			using(var conn = GetConnection())
			{
				conn.Open();

				// Rows are limited to detail type 'T' and sorted by transaction sequence, newest
				// first, so the first row is the latest such transaction on the check.
				var query = string.Format("select chk.chk_seq, chk.chk_clsd_date_time, emp.emp_seq, emp.obj_num, emp.last_name, emp.first_name from micros.chk_dtl chk inner join micros.v_dtl dtl on chk.chk_seq = dtl.chk_seq inner join micros.trans_dtl trans on dtl.trans_seq = trans.trans_seq inner join micros.emp_def emp on trans.trans_emp_seq = emp.emp_seq where dtl.dtl_type = 'T' and chk.chk_seq = {0} order by trans.trans_seq desc", checkSeq);

				logger.Trace("GetClosedCheckInfo Query: {0}", query);

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						var check = new Dictionary<string, string>();
						check["closed_time"] = sAReader["chk_clsd_date_time"].ToString().Trim();
						check["employee_id"] = sAReader["emp_seq"].ToString().Trim();
						check["employee_num"] = sAReader["obj_num"].ToString().Trim();
						check["last_name"] = sAReader["last_name"].ToString().Trim();
						check["first_name"] = sAReader["first_name"].ToString().Trim();
						return check;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Builds the menu as categories of items, each with per-level prices and option groups. It
		/// reads level names, menu level classes, every item row, condiment memberships and
		/// selection rules, then joins them in memory. The three lookup lists are loaded first,
		/// each over its own connection, and are materialized so that they do not overlap with the
		/// main connection.
		/// </summary>
		public List<PosMenuCategory> GetMenuItems(int revCenterId)
		{
			var posMenuItems = new List<PosMenuCategory>();
			var posCondimentGroups = GetNamedItems("select cond_grp_seq, name from micros.cond_grp_def", "cond_grp_seq").ToList();
			var posCondimentSelections = GetNamedItems("select cond_grp_sel_seq, obj_num, name as Name from micros.cond_grp_sel_def", "cond_grp_sel_seq").ToList();
			var slus = GetNamedItems("select mi_slu_seq, name from micros.mi_slu_def", "mi_slu_seq").ToList();

			var menuLevelChannels = new Dictionary<int, List<int>>();

			using(var conn = GetConnection())
			{
				conn.Open();

				var levelNames = new Dictionary<int, string>();

				// A revenue center number of 0 or less takes the first revenue center row. Level
				// names that are blank become "Level n".
				var query = revCenterId > 0 ? string.Format("SELECT Obj_Num, Name, main_mlvl_1_name, main_mlvl_2_name, main_mlvl_3_name, main_mlvl_4_name, main_mlvl_5_name, main_mlvl_6_name, main_mlvl_7_name, main_mlvl_8_name, main_mlvl_9_name, main_mlvl_10_name FROM MICROS.rvc_def where Obj_Num = {0}", revCenterId) : "SELECT top 1 Obj_Num, Name, main_mlvl_1_name, main_mlvl_2_name, main_mlvl_3_name, main_mlvl_4_name, main_mlvl_5_name, main_mlvl_6_name, main_mlvl_7_name, main_mlvl_8_name, main_mlvl_9_name, main_mlvl_10_name FROM MICROS.rvc_def";
				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					if(sAReader.Read())
					{
						// levelNames gets keys 1 to 10 only, and only when a revenue center row
						// exists.
						for(var i = 1; i <= 10; i++)
						{
							var columnName = string.Format("main_mlvl_{0}_name", i);
							var posLvlName = sAReader[columnName].ToString();

							if(string.IsNullOrWhiteSpace(posLvlName))
								posLvlName = string.Format("Level {0}", i);

							levelNames.Add(i, posLvlName);
						}
					}
				}

				// Maps each menu level class to the levels it has active. A duplicate class
				// sequence would make Add throw.
				using(var sAComm = new SACommand("SELECT * from micros.mlvl_class_def", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						if(sAReader["mlvl_class_seq"] == null || string.IsNullOrWhiteSpace(sAReader["mlvl_class_seq"].ToString()))
							continue;

						var enabledLevels = new List<int>();

						for(var i = 1; i <= 10; i++)
						{
							// The column names differ by level. Level 3 reads
							// "ob_ml03_main_mlvl_3_active", while level 7 reads
							// "ob_ml_main_mlvl_7_active" with no number in the first part.
							var columnTemplate = i < 5 ? "ob_ml{0}_main_mlvl_{1}_active" : "ob_ml_main_mlvl_{1}_active";
							var columnName = string.Format(columnTemplate, i.ToString().PadLeft(2, '0'), i);
							var isActive = sAReader[columnName] != null && sAReader[columnName].ToString() == "T";

							if(isActive)
								enabledLevels.Add(i);
						}

						menuLevelChannels.Add(
							Convert.ToInt32(sAReader["mlvl_class_seq"].ToString()),
							enabledLevels);
					}
				}

				var posOptions = new Dictionary<int, List<OptionValue>>();
				var itemRequiredCondimentMappings = new Dictionary<string, int>();
				var itemAllowedCondimentMappings = new Dictionary<string, int>();
				var condimentAssignments = new Dictionary<int, string>();
				var condimentSluAssignments = new Dictionary<string, int>();
				var itemChannelAssignmentSeqs = new Dictionary<string, List<int>>();

				// Reads one row per item with its category, ten preset prices, condiment flag,
				// multi-price flag and the three condiment link sequences. Rows without a first
				// name are excluded.
				using(var sAComm = new SACommand("SELECT MI_DEF.Obj_Num, MI_DEF.Name_1, MI_DEF.mi_slu_seq, FAM_GRP_DEF.Fam_Grp_Seq, FAM_GRP_DEF.Name, MI_DEF.mlvl_class_seq as MenuLevelClass, isnull(RPT.Preset_Amt_1, '0.00') as Preset_Amt_1, isnull(RPT.Preset_Amt_2, '0.00') as Preset_Amt_2, isnull(RPT.Preset_Amt_3, '0.00') as Preset_Amt_3, isnull(RPT.Preset_Amt_4, '0.00') as Preset_Amt_4, isnull(RPT.Preset_Amt_5, '0.00') as Preset_Amt_5, isnull(RPT.Preset_Amt_6, '0.00') as Preset_Amt_6, isnull(RPT.Preset_Amt_7, '0.00') as Preset_Amt_7, isnull(RPT.Preset_Amt_8, '0.00') as Preset_Amt_8, isnull(RPT.Preset_Amt_9, '0.00') as Preset_Amt_9, isnull(RPT.Preset_Amt_10, '0.00') as Preset_Amt_10, mi_class.ob_mi03_cond as IsCondiment, mi_class.ob_mi19_enable_multi_prices as EnableMultiPrices, cond_grp_mem_seq as CondimentMembershipSeq, cond_req as RequiredCondimentSelectionSeq, cond_allowed as AllowedCondimentSelectionSeq FROM MICROS.v_mi_def MI_DEF with (nolock) INNER JOIN MICROS.vsc_fam_grp_def FAM_GRP_DEF with (nolock) on MI_DEF.fam_grp_seq = FAM_GRP_DEF.fam_grp_seq INNER JOIN MICROS.v_mi_def_rpt RPT with (nolock) on MI_DEF.Obj_Num = RPT.MENUITEM_NUMBER Join micros.mi_type_class_def mi_class with (nolock) On MI_DEF.mi_type_seq = mi_class.mi_type_seq where MI_DEF.name_1 is not NULL", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						var isCondiment = Helpers.SafeBool(sAReader["IsCondiment"].ToString());
						var posId = sAReader["Obj_Num"].ToString();
						var posName = sAReader["Name_1"].ToString();
						var posCatId = sAReader["Fam_Grp_Seq"].ToString();
						var posCatName = sAReader["Name"].ToString();
						var posPrice = sAReader["Preset_Amt_1"].ToString();
						var posCondGroupConnId = sAReader["CondimentMembershipSeq"].ToString();
						var reqCondSelConnId = sAReader["RequiredCondimentSelectionSeq"].ToString();
						var allowedCondSelConnId = sAReader["AllowedCondimentSelectionSeq"].ToString();
						var menuLevelClassAssignmentSeq = sAReader["MenuLevelClass"].ToString();
						var enableMultiPrices = Helpers.SafeBool(sAReader["EnableMultiPrices"].ToString());
						var sluId = sAReader["mi_slu_seq"].ToString();

						// Categories are matched by name, so two family groups with the same name
						// merge into one category with the first group's id.
						var catItem = posMenuItems.FirstOrDefault(c => c.name == posCatName);

						// create category if not exists for item
						if(catItem == null)
						{
							catItem = new PosMenuCategory() { id = posCatId, items = new List<PosItem>(), modifiers = new List<PosItem>(), name = posCatName, menu_items = new List<MenuItem>() };
							posMenuItems.Add(catItem);
						}

						catItem.AddItem(posId, posName, posPrice, isCondiment);

						// Every row is added to the category's flat list. A repeated object number
						// stops here so that its prices and links are built only once.
						if(itemChannelAssignmentSeqs.ContainsKey(posId))
							continue;

						// Because levelNames has no key 0, the base price is always keyed by an
						// empty level name. AddOptionGroupToItem depends on that key.
						var defaultLevelName = levelNames.ContainsKey(0) ? levelNames[0] : "";

						var mItem = new MenuItem() { active = true, pos_id = posId, name = posName, prices = new List<ItemPrice>(), option_groups = new List<OptionGroup>() };
						var condimentOption = new OptionValue()
						{
							pos = posId,
							name = posName,
							prices = new Dictionary<string, string>(),
							cpos = new Dictionary<string, string>(),
							is_default = false,
							is_disabled = false,
							price = posPrice
						};

						// A blank or non-numeric class leaves 0. That usually matches no class and
						// leaves enabledLevels null, which means every level is enabled.
						var defaultLevel = 0;
						if(!string.IsNullOrWhiteSpace(menuLevelClassAssignmentSeq))
							int.TryParse(menuLevelClassAssignmentSeq, out defaultLevel);

						var enabledLevels = menuLevelChannels.ContainsKey(defaultLevel)
							? menuLevelChannels[defaultLevel]
							: null;

						mItem.prices.Add(new ItemPrice() { name = defaultLevelName, price = string.IsNullOrWhiteSpace(posPrice) ? 0 : Convert.ToDecimal(posPrice), pos = posId });
						var condimentLevelOptionPrice = string.IsNullOrWhiteSpace(posPrice) ? "0" : posPrice;
						condimentOption.prices.Add(defaultLevelName, condimentLevelOptionPrice);
						condimentOption.cpos.Add(defaultLevelName, posId);

						var channelAssignment = new List<int>();

						// Level 1 always carries the base price and is kept when the class allows
						// it or no class applies.
						if(enabledLevels == null || enabledLevels.Contains(1))
							channelAssignment.Add(1);

						for(var i = 2; i <= 10; i++)
						{
							if(enabledLevels != null && !enabledLevels.Contains(i))
								continue;

							channelAssignment.Add(i);

							// A level price is added only for multi-price items whose preset at
							// that level is positive. Zero, "0.00", blank and non-numeric values
							// are all skipped.
							if(enableMultiPrices)
							{
								var fieldName = string.Format("Preset_Amt_{0}", i);
								var testPrice = sAReader[fieldName].ToString();
								decimal otherLevelPrice;

								if(!(string.IsNullOrWhiteSpace(testPrice) || testPrice == "0.00" || testPrice == "0" || !decimal.TryParse(testPrice, out otherLevelPrice) || otherLevelPrice <= 0))
								{
									var levelName = levelNames.ContainsKey(i) ? levelNames[i] : string.Format("Level {0}", i);
									// For example, item 1001 with a positive Preset_Amt_3 and
									// level 3 named "Large" gets the id "1001~~~~3" and an entry
									// "<item name> - Large" at that price.
									var levelPosId = posId + levelSeparator + i.ToString();

									var modLevelItem = new PosItem() { id = levelPosId, name = posName + " - " + levelName, price = testPrice };

									if(isCondiment)
									{
										catItem.modifiers.Add(modLevelItem);

										// For condiments, the first level with a given name wins.
										// If two levels share a name, only the first one's price
										// and id are kept.
										if(!condimentOption.prices.ContainsKey(levelName))
										{
											condimentOption.prices.Add(levelName, testPrice);
											condimentOption.cpos.Add(levelName, levelPosId);
										}
									}
									else
									{
										catItem.items.Add(modLevelItem);
										mItem.prices.Add(new ItemPrice() { name = levelName, price = otherLevelPrice, pos = levelPosId });
									}
								}
							}
						}

						// Records the item's levels for AddOptionGroupToItem, and also marks the
						// object number so later rows with it are skipped.
						itemChannelAssignmentSeqs.Add(posId, channelAssignment);

						// A condiment joins the option list of its group-membership sequence. Its
						// SLU id decides which option group it appears under, and the SLU's name
						// becomes that group's name.
						if(isCondiment)
						{
							if(!string.IsNullOrWhiteSpace(posCondGroupConnId))
							{
								var relationshipId = Convert.ToInt32(posCondGroupConnId);

								if(!posOptions.ContainsKey(relationshipId))
									posOptions.Add(relationshipId, new List<OptionValue>());

								posOptions[relationshipId].Add(condimentOption);
							}

							if(!string.IsNullOrWhiteSpace(sluId))
							{
								var itemSluId = Convert.ToInt32(sluId);
								condimentSluAssignments.Add(posId, itemSluId);

								if(!condimentAssignments.ContainsKey(itemSluId))
								{
									var selGroup = slus.FirstOrDefault(d => d.id == sluId);

									if(selGroup != null)
									{
										condimentAssignments.Add(itemSluId, selGroup.name);
									}
								}
							}
						}
						else
						{
							// Only non-condiment items are offered as menu items. Their required
							// and allowed selection sequences are kept for attaching option groups
							// at the end.
							catItem.menu_items.Add(mItem);

							if(!string.IsNullOrWhiteSpace(reqCondSelConnId))
								itemRequiredCondimentMappings.Add(posId, Convert.ToInt32(reqCondSelConnId.Trim()));

							if(!string.IsNullOrWhiteSpace(allowedCondSelConnId))
								itemAllowedCondimentMappings.Add(posId, Convert.ToInt32(allowedCondSelConnId.Trim()));
						}
					}
				}

				// Maps each membership sequence to the condiment group numbers whose flag is "T".
				var mappings = new Dictionary<int, List<int>>();

				using(var sAComm = new SACommand("select * from micros.cond_grp_mem_def", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						var condimentConnId = Convert.ToInt32(sAReader["cond_grp_mem_seq"].ToString());

						// Checks group columns 1 to 256. PadLeft only affects single digits, so
						// group 1 reads "ob_cond_grp_01_mem" and group 100 reads
						// "ob_cond_grp_100_mem".
						for(var i = 1; i < 257; i++)
						{
							var columnName = string.Format("ob_cond_grp_{0}_mem", i.ToString().PadLeft(2, '0'));
							var isPartOfCondGroup = sAReader[columnName].ToString() == "T";

							if(!isPartOfCondGroup)
								continue;

							if(!mappings.ContainsKey(condimentConnId))
								mappings.Add(condimentConnId, new List<int>());

							mappings[condimentConnId].Add(i);
						}
					}
				}

				// Each selection row links a selection sequence to one condiment group, with its
				// min and max and a flag for whether they apply.
				var itemRelationships = new List<CondimentSelectionGroup>();

				using(var sAComm = new SACommand("select cond_grp_sel_seq as SelectionId, cond_grp_seq as GroupId, min_val as Min, max_val as Max, ob_use_min_max as UseMinMax from micros.cond_grp_sel_ext_def", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						itemRelationships.Add(new CondimentSelectionGroup()
						{
							GroupId = Convert.ToInt32(sAReader["GroupId"].ToString()),
							SelectionId = Convert.ToInt32(sAReader["SelectionId"].ToString()),
							Min = Convert.ToInt32(sAReader["Min"].ToString()),
							Max = Convert.ToInt32(sAReader["Max"].ToString()),
							UseMinMax = sAReader["UseMinMax"].ToString() == "T",
						});
					}
				}

				bool shareGroupsByCategory = true;

				var posOptionGroups = new Dictionary<int, List<OptionGroup>>();

				foreach(var relationship in itemRelationships)
				{
					if(!posOptionGroups.ContainsKey(relationship.SelectionId))
						posOptionGroups.Add(relationship.SelectionId, new List<OptionGroup>());

					// A selection whose group number is not in the group list is skipped. Its
					// selection key is still added above with an empty list.
					var group = posCondimentGroups
						.FirstOrDefault(i => i.id == relationship.GroupId.ToString());

					if(group == null)
						continue;

					if(shareGroupsByCategory)
					{
						// Collects the options of every membership sequence that includes this
						// group. Only options with an SLU are kept, and they are grouped by SLU,
						// giving one option group per SLU, identified by the SLU sequence.
						var options = new List<OptionValue>();

						var relationshipIds = mappings.Where(m => m.Value.Contains(relationship.GroupId)).Select(m => m.Key).ToList();

						foreach(var mapping in relationshipIds)
						{
							if(!posOptions.ContainsKey(mapping))
								continue;

							options.AddRange(posOptions[mapping]);
						}

						var sameMenu = options.Where(o => condimentSluAssignments.ContainsKey(o.pos));

						var optionsByMenu = sameMenu.GroupBy(o => condimentSluAssignments[o.pos]);

						foreach(var optMenu in optionsByMenu)
						{
							var optGroupName = condimentAssignments[optMenu.Key];

							// With UseMinMax set, the stored limits apply and multiselect is false
							// only when Max is 1. Without it, the range is 0 to 999 and
							// multiselect is true. The group is complex when its first option has
							// more than one level price.
							var optionGroup = (

							new OptionGroup()
							{
								id = optMenu.Key.ToString(),
								name = optGroupName,
								max = relationship.UseMinMax ? relationship.Max : 999,
								min = relationship.UseMinMax ? relationship.Min : 0,
								multiselect = !relationship.UseMinMax || (relationship.Max != 1),
								options = optMenu.ToList(),
								complex = optMenu.First().prices.Count > 1,
								free_opts = 0,
								quantities = false
							});

							// A selection that reaches the same SLU through several groups keeps
							// only the first option group with that id.
							if(!posOptionGroups[relationship.SelectionId].Any(g => g.id == optionGroup.id))
								posOptionGroups[relationship.SelectionId].Add(optionGroup);
						}
					}
					else
					{

						var gp = new OptionGroup()
							{
								id = group.id,
								name = group.name,
								max = relationship.UseMinMax ? relationship.Max : 999,
								min = relationship.UseMinMax ? relationship.Min : 0,
								multiselect = !relationship.UseMinMax || (relationship.Max != 1),
								options = new List<OptionValue>(),
								complex = false,
								free_opts = 0,
								quantities = false
							};

						var relationshipIds = mappings.Where(m => m.Value.Contains(relationship.GroupId)).Select(m => m.Key).ToList();

						foreach(var mapping in relationshipIds)
						{
							if(!posOptions.ContainsKey(mapping))
								continue;

							var options = posOptions[mapping];

							if(!options.Any())
								continue;

							gp.complex = options.First().prices.Count > 1;

							gp.options.AddRange(options);
						}

						posOptionGroups[relationship.SelectionId].Add(gp);
					}
				}

				// Required groups are attached before allowed groups. An id already on the item is
				// not added again, so a group that is both required and allowed keeps the required
				// entry.
				foreach(var category in posMenuItems)
				{
					foreach(var item in category.menu_items.Where(i => itemRequiredCondimentMappings.ContainsKey(i.pos_id)))
					{
						var relationship = itemRequiredCondimentMappings[item.pos_id];

						if(!posOptionGroups.ContainsKey(relationship))
							continue;

						foreach(var optGroup in posOptionGroups[relationship])
						{
							if(!item.option_groups.Any(g => g.id == optGroup.id))
								AddOptionGroupToItem(item, optGroup, itemChannelAssignmentSeqs, levelNames);
						}
					}

					foreach(var item in category.menu_items.Where(i => itemAllowedCondimentMappings.ContainsKey(i.pos_id)))
					{
						var relationship = itemAllowedCondimentMappings[item.pos_id];

						if(!posOptionGroups.ContainsKey(relationship))
							continue;

						foreach(var optGroup in posOptionGroups[relationship])
						{
							if(!item.option_groups.Any(g => g.id == optGroup.id))
								AddOptionGroupToItem(item, optGroup, itemChannelAssignmentSeqs, levelNames);
						}
					}
				}

			}

			return posMenuItems;
		}

		// there are 3 types of option groups.
		// (1) those which are shared by all items and have different prices at each level
		// (2) those which are shared by all items but only have different prices at one level
		// (3) those which are shared by all items but only have one level price

		private void AddOptionGroupToItem(MenuItem item, OptionGroup optGroup, Dictionary<string, List<int>> itemEnabledLevels, Dictionary<int, string> menuLevelNames)
		{
			// Items with prices at more than one level share the option group object unchanged.
			// Every item has at least its base price, so prices[0] exists.
			if(item.prices.Count > 1) // different prices in different levels
			{
				item.option_groups.Add(optGroup);
			}
			else
			{
				var posId = item.prices[0].pos;

				// An item enabled only at one level other than 1 gets a copy of the group. In that
				// copy, each option is switched to its id and price for that level.
				if(itemEnabledLevels.ContainsKey(posId) && itemEnabledLevels[posId].Count == 1 && itemEnabledLevels[posId][0] != 1)
				{
					var lvlIndex = itemEnabledLevels[posId][0];
					var levelName = menuLevelNames.ContainsKey(lvlIndex) ? menuLevelNames[lvlIndex] : string.Format("Level {0}", lvlIndex);
					var newOptionGroup = new OptionGroup()
						{ id = optGroup.id, name = optGroup.name, max = optGroup.max, min = optGroup.min, multiselect = optGroup.multiselect, options = new List<OptionValue>(), complex = false, free_opts = 0, quantities = optGroup.quantities };

					// For example, with the item enabled only at level 2 named "Large", an option
					// with prices {"":"0.50","Large":"0.75"} becomes id "2001~~~~2" at "0.75",
					// where 2001 stands for the option's number. AddToOrder later splits that id
					// back into number and level. Options with no price at that level are kept as
					// they are.
					foreach(var oldOpt in optGroup.options)
					{
						if(oldOpt.prices.ContainsKey(levelName) && oldOpt.cpos.ContainsKey(levelName))
						{
							newOptionGroup.options.Add(new OptionValue()
							{
								pos = oldOpt.cpos[levelName],
								name = oldOpt.name,
								prices = new Dictionary<string, string>(),
								cpos = new Dictionary<string, string>(),
								is_default = oldOpt.is_default,
								is_disabled = oldOpt.is_disabled,
								price = oldOpt.prices[levelName]
							});
						}
						else
						{
							newOptionGroup.options.Add(oldOpt);
						}
					}

					item.option_groups.Add(newOptionGroup);
				}
				else
				{
					item.option_groups.Add(optGroup);
				}
			}
		}

		/// <summary>
		/// Runs lazily and opens a new connection on each enumeration. The query must return the
		/// key column and a Name column; both values are trimmed.
		/// </summary>
		internal IEnumerable<PosNamedItem> GetNamedItems(string query, string keyFieldName = "Obj_Num")
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						yield return new PosNamedItem()
						{
							id = sAReader[keyFieldName].ToString().Trim(),
							name = sAReader["Name"].ToString().Trim(),
						};
					}
				}
			}
		}

		public IEnumerable<PosNamedItem> GetOrderTypes()
		{
			return GetNamedItems("SELECT Order_Type_Seq, Name from MICROS.Order_Type_Def", "Order_Type_Seq");
		}

		public IEnumerable<PosNamedItem> GetTenderTypes()
		{
			return GetNamedItems("SELECT Obj_Num, Name FROM MICROS.Tmed_Def", "Obj_Num");
		}

		public IEnumerable<PosNamedItem> GetPrinters()
		{
			return GetNamedItems("SELECT Obj_Num, Name FROM MICROS.dev_def WHERE type='R'", "Obj_Num");
		}

		public IEnumerable<PosNamedItem> GetDiscountTypes()
		{
			return GetNamedItems("SELECT Obj_Num, Name FROM MICROS.dsvc_def where Type='D' and Name is not null and ob_dsvc03_amt = 'T'", "Obj_Num");
		}

		public IEnumerable<PosNamedItem> GetDiscountServiceTypes()
		{
			return GetNamedItems("SELECT Obj_Num, Name FROM MICROS.dsvc_def where Name is not null and ob_dsvc03_amt = 'T'", "Obj_Num");
		}

		public IEnumerable<PosNamedItem> GetRevenueCenters()
		{
			return GetNamedItems("SELECT Obj_Num, Name FROM MICROS.rvc_def", "Obj_Num");
		}

		public IEnumerable<PosNamedItem> GetTables()
		{
			// The query also selects the revenue center number, but only the table number and name
			// are read into the result.
			return GetNamedItems("SELECT t.Obj_Num, t.Name, rc.Obj_Num As RVC_Number FROM MICROS.tbl_def t with (nolock) Join MICROS.rvc_def rc with (nolock) On t.Rvc_Seq = rc.Rvc_Seq", "Obj_Num");
		}

		/// <summary>
		/// The id comes from the Obj column untrimmed, while the login id and names are trimmed.
		/// </summary>
		public IEnumerable<PosUser> GetUsers()
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				using(var sAComm = new SACommand("SELECT Obj, ID, Name_2, Name_1 FROM MICROS.v_emp_def", conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						yield return new PosUser()
						{
							id = sAReader["Obj"].ToString(),
							username = sAReader["ID"].ToString().Trim(),
							first_name = sAReader["Name_2"].ToString().Trim(),
							last_name = sAReader["Name_1"].ToString().Trim(),
						};
					}
				}
			}
		}

		/// <summary>
		/// Yields every check opened between hoursToGoBack hours ago and now, using the local
		/// clock. For example, 6 at 14:00 covers 08:00 to 14:00.
		/// </summary>
		public IEnumerable<PosCheck> FindHistoricalChecks(int hoursToGoBack)
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				// Find all checks that start within the last X hours
				var checkTime = DateTime.Now;
				var startTime = checkTime.AddHours(-1 * hoursToGoBack);

				var query = string.Format("select chk_seq, chk_num, order_type_seq, rvc_seq, id, chk_open, chk_open_date_time, chk_clsd_date_time, sub_ttl, tax_ttl, auto_svc_ttl, other_svc_ttl from micros.chk_dtl where chk_open_date_time between '{0}' and '{1}'", startTime.ToString("yyyy-MM-dd HH:mm:ss"), checkTime.ToString("yyyy-MM-dd HH:mm:ss"));

				logger.Trace("Check query: {0}", query);

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						// The total adds the subtotal, tax, automatic service total and other
						// service total.
						var checkTotal = Convert.ToDecimal(sAReader["sub_ttl"]);
						var taxTotal = Convert.ToDecimal(sAReader["tax_ttl"]);
						var autoSvcTotal = Convert.ToDecimal(sAReader["auto_svc_ttl"]);
						var otherSvcTotal = Convert.ToDecimal(sAReader["other_svc_ttl"]);

						var closeTime = sAReader["chk_clsd_date_time"].ToString();

						var posCheck = new PosCheck()
						{
							id = Convert.ToInt64(sAReader["chk_seq"].ToString()),
							check_number = sAReader["chk_num"].ToString(),
							check_name = sAReader["id"].ToString(),
							open_timestamp = Convert.ToInt64(CalvoLin.Core.Helpers.DateTimeToUnixTimestamp(DateTime.Parse(sAReader["chk_open_date_time"].ToString()))),
							close_timestamp = !string.IsNullOrWhiteSpace(closeTime) ? (long?)Convert.ToInt64(CalvoLin.Core.Helpers.DateTimeToUnixTimestamp(DateTime.Parse(closeTime))) : null,
							subtotal = checkTotal,
							tax = taxTotal,
							auto_svc_total = autoSvcTotal,
							other_svc_total = otherSvcTotal,
							is_open = sAReader["chk_open"].ToString().Trim() == "T",
							total_amount = checkTotal + taxTotal + autoSvcTotal + otherSvcTotal,
							order_type = sAReader["order_type_seq"].ToString(),
						};

						logger.Trace("Found check: {0}", posCheck.id);

						yield return posCheck;
					}
				}
			}
		}

		/// <summary>
		/// Finds checks opened within one hour after the submit time whose subtotal equals the
		/// given amount exactly. Each check is loaded with its items and modifiers.
		/// </summary>
		public IEnumerable<PosCheck> FindChecks(int submitTimestamp, decimal subtotal)
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				var checkTime = CalvoLin.Core.Helpers.UnixTimeStampToDateTime(submitTimestamp);
				var endTime = checkTime.AddHours(1);

				var query = string.Format("select chk_seq, id, chk_num, order_type_seq, rvc_seq, chk_open_date_time, sub_ttl, tax_ttl, auto_svc_ttl, other_svc_ttl from micros.chk_dtl where chk_open_date_time between '{0}' and '{1}' and sub_ttl = {2}", checkTime.ToString("yyyy-MM-dd HH:mm:ss"), endTime.ToString("yyyy-MM-dd HH:mm:ss"), subtotal);

				logger.Trace("Check query: {0}", query);

				using(var sAComm = new SACommand(query, conn))
				using(var sAReader = sAComm.ExecuteReader())
				{
					while(sAReader.Read())
					{
						var posCheck = new PosCheck()
						{
							id = Convert.ToInt64(sAReader["chk_seq"].ToString()),
							check_number = sAReader["chk_num"].ToString(),
							check_name = sAReader["id"].ToString(),
							order_type = sAReader["order_type_seq"].ToString(),
							revenue_center = sAReader["rvc_seq"].ToString(),
							open_timestamp = Convert.ToInt64(CalvoLin.Core.Helpers.DateTimeToUnixTimestamp(DateTime.Parse(sAReader["chk_open_date_time"].ToString()))),
							subtotal = Convert.ToDecimal(sAReader["sub_ttl"]),
							tax = Convert.ToDecimal(sAReader["tax_ttl"]),
							auto_svc_total = Convert.ToDecimal(sAReader["auto_svc_ttl"]),
							other_svc_total = Convert.ToDecimal(sAReader["other_svc_ttl"]),
						};

						logger.Trace("Found check: {0}", posCheck.id);

						PosCheckItem posCheckItem = null;
						PosCheckModifier posCheckModifier = null;

						// Runs while the outer reader is still open on the same connection. It
						// reads the check's detail rows in transaction and detail order, which is
						// the order the grouping below needs.
						using(var subSAComm = new SACommand(string.Format(@"SELECT mi_def.obj_num, mi_def.name_1, ref_dtl.ref, mi_dtl.trans_seq, mi_dtl.dtl_seq, mi_dtl.mi_seq, mi_dtl.price_lvl, mi_dtl.cndmnt_grp, mi_dtl.refill_base_price, mi_dtl.parent_dtl_seq, mi_dtl.ob_is_condiment, mi_type_class_def.ob_mi21_cond_prefix as ob_is_prefix FROM micros.mi_dtl inner join micros.mi_def on mi_dtl.mi_seq = mi_def.mi_seq join micros.mi_type_class_def on mi_def.mi_type_seq = mi_type_class_def.mi_type_seq left outer join micros.ref_dtl on mi_dtl.trans_seq = ref_dtl.parent_trans_seq and mi_dtl.dtl_seq = ref_dtl.parent_dtl_seq where mi_dtl.trans_seq in (SELECT trans_seq FROM micros.trans_dtl where chk_seq = {0}) order by mi_dtl.trans_seq, mi_dtl.dtl_seq", posCheck.id), conn))
						using(var subSAReader = subSAComm.ExecuteReader())
						{
							while(subSAReader.Read())
							{
								var isCondiment = Helpers.SafeBool(subSAReader["ob_is_condiment"].ToString());
								var isPrefix = Helpers.SafeBool(subSAReader["ob_is_prefix"].ToString());

								// A prefix row is held and attached to the next condiment. Any
								// other row clears it, so a prefix applies to at most one
								// modifier.
								if(isPrefix)
								{
									posCheckModifier = new PosCheckModifier()
									{
										prefix_id = subSAReader["mi_seq"].ToString(),
										prefix_display_id = subSAReader["obj_num"].ToString(),
										prefix_name = subSAReader["name_1"].ToString(),
										prefix_price = Convert.ToDecimal(subSAReader["refill_base_price"].ToString()),
										prefix_level = subSAReader["price_lvl"].ToString(),
									};
								}
								else
								{
									// A condiment attaches to the most recent item row. For
									// example, the rows item A, prefix P, condiment C, condiment D
									// give item A the modifiers C, prefixed by P, and D, without a
									// prefix.
									if(isCondiment)
									{
										posCheckItem.modifiers.Add(new PosCheckModifier
										{
											id = subSAReader["mi_seq"].ToString(),
											display_id = subSAReader["obj_num"].ToString(),
											name = subSAReader["name_1"].ToString(),
											price = Convert.ToDecimal(subSAReader["refill_base_price"].ToString()),
											level = subSAReader["price_lvl"].ToString(),
											// if no prefix, these are null:
											prefix_id = posCheckModifier?.prefix_id,
											prefix_display_id = posCheckModifier?.prefix_display_id,
											prefix_name = posCheckModifier?.prefix_name,
											prefix_price = posCheckModifier?.prefix_price ?? 0,
											prefix_level = posCheckModifier?.prefix_level
										});
									}
									else
									{
										posCheckItem = new PosCheckItem()
										{
											id = subSAReader["mi_seq"].ToString(),
											display_id = subSAReader["obj_num"].ToString(),
											name = subSAReader["name_1"].ToString(),
											notes = subSAReader["ref"].ToString(),
											base_price = Convert.ToDecimal(subSAReader["refill_base_price"].ToString()),
											level = subSAReader["price_lvl"].ToString(),
										};

										posCheck.items.Add(posCheckItem);
									}

									posCheckModifier = null;
								}
							}
						}

						yield return posCheck;
					}
				}
			}
		}

		/// <summary>
		/// Returns the earliest open time after a fixed lower bound as text. When no check
		/// qualifies, DBNull becomes an empty string.
		/// </summary>
		public string GetEarliestCheckOpenTime()
		{
			using(var conn = GetConnection())
			{
				conn.Open();

				using(var sAComm = new SACommand("select min(chk_open_date_time) from micros.chk_dtl where chk_open_date_time > '2016-01-01'", conn))
				{
					return sAComm.ExecuteScalar().ToString();
				}
			}
		}

		/// <summary>
		/// Posts each payment part as its own AddToExistingCheck and returns every reply in order.
		/// Each call copies its header from the check argument and not from the previous reply.
		/// </summary>
		internal List<ResPosAPI_GuestCheck> NotifyPayment(ResPosAPI_GuestCheck check, MicrosSettings settings, Order order)
		{
			var responses = new List<ResPosAPI_GuestCheck>();
			var cardTenderType = settings.PrepaidTenderTypeId;
			var chargeAmount = order.Total;

			// Card types map to their tenders only when reporting is on. An unlisted card type
			// keeps the prepaid tender.
			if(settings.EnableCreditCardReporting)
			{
				switch(order.CardType)
				{
					case "visa":
						cardTenderType = settings.VisaTenderTypeId;
						break;
					case "master":
						cardTenderType = settings.MasterTenderTypeId;
						break;
					case "american_express":
						cardTenderType = settings.AmexTenderTypeId;
						break;
					case "discover":
						cardTenderType = settings.DiscoverTenderTypeId;
						break;
				}
			}

			// log gift cards
			if(order.GiftCardAmount > 0 && settings.GiftCardTenderTypeId > 0)
			{
				// The gift card amount is posted first and taken off the card charge. For example,
				// a total of 30 with a gift card of 10 posts 10.00 to the gift tender and 20.00 to
				// the card tender.
				var giftCardCheck = LogPayment(check, settings.GiftCardTenderTypeId, order.GiftCardAmount.ToString("F2"));
				responses.Add(giftCardCheck);
				chargeAmount -= order.GiftCardAmount;
			}

			// When the gift card covers the total or more, chargeAmount is zero or negative. No
			// card payment is posted then, and the later service charge step is skipped too.
			if(chargeAmount > 0)
			{
				// Posts the card payment together with the online service charge. LogPayment skips
				// the service charge when OnlineSvcChargeId is 0.
				var paymentCheck = LogPayment(check, cardTenderType, chargeAmount.ToString("F2"), settings.OnlineSvcChargeId, "0.05");
				responses.Add(paymentCheck);
			}

			// Needed to make the total 0
			if(settings.EnableCreditCardReporting)
			{
				var paymentCheck = LogPayment(check, settings.PrepaidTenderTypeId, "0.00");
				responses.Add(paymentCheck);
			}

			// Pays the online svc charge, which only the card payment above posts
			if(settings.OnlineSvcChargeId > 0 && chargeAmount > 0)
			{
				// Posts a zero tender on ServiceId that carries the same service charge number
				// with the amount negated.
				var paymentCheck = LogPayment(check, settings.ServiceId, "0.00", settings.OnlineSvcChargeId, "-0.05");
				responses.Add(paymentCheck);
			}

			return responses;
		}

		/// <summary>
		/// Sends only a subtotal discount plus a zero tender on serviceId. The amount and reference
		/// are passed through exactly as given.
		/// </summary>
		internal ResPosAPI_GuestCheck AddSubtotalDiscount(ResPosAPI_GuestCheck check, int serviceId, int objNum, string amount, string reference)
		{
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();

				posApiTransaction.AddSubtotalDiscount(objNum, amount, reference);

				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem()
				{
					TmedReference = "Mobile Device",
					TmedObjectNum = serviceId,
					TmedPartialPayment = "0.00",
					TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard()
					{
						CCAcctNumber = "",
						CCTipAmount = "",
						CCTrack1Data = "",
						CCTrack2Data = "",
						CCBaseAmount = "",
					}
				};

				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.AddToExistingCheck);
			}
		}

		/// <summary>
		/// Fills the single service charge slot directly with the given amount string, without
		/// reformatting it, then adds a zero tender on serviceId.
		/// </summary>
		internal ResPosAPI_GuestCheck AddServiceCharge(ResPosAPI_GuestCheck check, int serviceId, int objNum, string amount, string reference)
		{
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();

				posApiTransaction.pSvcCharge.SvcChgObjectNum = objNum;
				posApiTransaction.pSvcCharge.SvcChgAmountOrPercent = amount;
				posApiTransaction.pSvcCharge.SvcChgReference = reference;

				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem()
				{
					TmedReference = "Mobile Device",
					TmedObjectNum = serviceId,
					TmedPartialPayment = "0.00",
					TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard()
					{
						CCAcctNumber = "",
						CCTipAmount = "",
						CCTrack1Data = "",
						CCTrack2Data = "",
						CCBaseAmount = "",
					}
				};

				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.AddToExistingCheck);
			}
		}

		/// <summary>
		/// Posts a tender whose partial payment and card base amount are both paymentAmount. The
		/// service charge is added only when svcChargeObjNum is above zero, so the default leaves
		/// the slot untouched.
		/// </summary>
		internal ResPosAPI_GuestCheck LogPayment(ResPosAPI_GuestCheck check, int paymentObjNum, string paymentAmount, int svcChargeObjNum = 0, string svcChargeAmount = "")
		{
			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem();
				posApiTransaction.pTmedDetailItem.TmedReference = "Online Payment";
				posApiTransaction.pTmedDetailItem.TmedObjectNum = paymentObjNum;
				posApiTransaction.pTmedDetailItem.TmedPartialPayment = paymentAmount;
				posApiTransaction.pTmedDetailItem.TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard();
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCAcctNumber = "4111111111111111";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack1Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack2Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCBaseAmount = paymentAmount;
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTipAmount = "0.00";

				if(svcChargeObjNum > 0)
				{
					posApiTransaction.pSvcCharge.SvcChgObjectNum = svcChargeObjNum;
					posApiTransaction.pSvcCharge.SvcChgAmountOrPercent = svcChargeAmount;
				}

				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.AddToExistingCheck);
			}
		}

		internal ResPosAPI_GuestCheck PrintCheck(ResPosAPI_GuestCheck check, int printId)
		{
			// A printId of 0 returns the check unchanged, with no web call.
			if(printId == 0)
				return check;

			using(var webService = new ResPosApi.ResPosApiWebService(ipAddress))
			{
				var posApiTransaction = ResPosApiTransaction(check);

				posApiTransaction.BuildMenuItemList();
				posApiTransaction.BuildComboMealList();
				posApiTransaction.ClearEPaymentStruct();
				posApiTransaction.pTmedDetailItem = new ResPosApi.ResPosAPI_TmedDetailItem();
				posApiTransaction.pTmedDetailItem.TmedReference = "Mobile Device";
				// The print id goes into the tender object number, with a zero partial payment.
				posApiTransaction.pTmedDetailItem.TmedObjectNum = printId;
				posApiTransaction.pTmedDetailItem.TmedPartialPayment = "0.00";
				posApiTransaction.pTmedDetailItem.TmedCreditCard = new ResPosApi.ResPosAPI_CreditCard();
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCAcctNumber = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTipAmount = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack1Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCTrack2Data = "";
				posApiTransaction.pTmedDetailItem.TmedCreditCard.CCBaseAmount = "";

				return RunApiTransactionWithRetry(webService, posApiTransaction, PosApiTransactionType.AddToExistingCheck);
			}
		}

		/// <summary>
		/// Starts a transaction for an existing check by copying the header fields listed here and
		/// its fire date. CheckID and the info lines are not copied.
		/// </summary>
		private ResPosApiTransaction ResPosApiTransaction(ResPosAPI_GuestCheck check)
		{
			var posApiTransaction = new ResPosApiTransaction()
			{
				pGuestCheck = new ResPosAPI_GuestCheck()
				{
					CheckDateToFire = check.CheckDateToFire
				}
			};

			posApiTransaction.pGuestCheck.CheckSeq = check.CheckSeq;
			posApiTransaction.pGuestCheck.CheckEmployeeObjectNum = check.CheckEmployeeObjectNum;
			posApiTransaction.pGuestCheck.CheckRevenueCenterObjectNum = check.CheckRevenueCenterObjectNum;
			posApiTransaction.pGuestCheck.CheckGuestCount = check.CheckGuestCount;
			posApiTransaction.pGuestCheck.CheckOrderType = check.CheckOrderType;
			posApiTransaction.pGuestCheck.CheckTableObjectNum = check.CheckTableObjectNum;
			posApiTransaction.pGuestCheck.CheckNum = check.CheckNum;
			posApiTransaction.pGuestCheck.CheckStatusBits = check.CheckStatusBits;

			return posApiTransaction;
		}

		/// <summary>
		/// Runs iisreset without a window and waits for it. Exceptions from starting or waiting are
		/// caught here, so HandleResException still asks for a retry even when the reset did not
		/// run.
		/// </summary>
		private void ResetIIS()
		{
			try
			{
				Process process = new Process();
				process.StartInfo.FileName = "iisreset.exe";
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.CreateNoWindow = true;
				process.Start();

				// After five minutes a process still running is killed, so a retry waits at most
				// that long for the reset.
				process.WaitForExit(300000); // 5 minutes

				if(!process.HasExited)
					process.Kill();

				process.Close();
			}
			catch(Exception)
			{
			}
		}
	}
}
