/*
 * Items and their condiments are kept in two parallel lists and only turned into the request array
 * when BuildMenuItemList runs, so items and condiments must all be added before that call. The
 * other request and response fields are public and are filled or read directly around the web
 * service call.
 */
using System.Collections.Generic;
using System.Linq;
using CalvoLin.Micros3700.ResPosApi;

namespace CalvoLin.Micros3700
{
	/// <summary>
	/// Holds the arguments of one RES POS API call. Items and condiments are collected with the Add
	/// methods and turned into the arrays the web service takes by BuildMenuItemList and
	/// BuildComboMealList. A condiment or item discount belongs to the menu item added last.
	/// </summary>
	internal class ResPosApiTransaction
	{
		public ResPosAPI_GuestCheck pGuestCheck;
		public ResPosAPI_MenuItem[] ppMenuItems;
		public ResPosAPI_ComboMeal[] ppComboMeals;
		public ResPosAPI_SvcCharge pSvcCharge = new ResPosAPI_SvcCharge();
		public ResPosAPI_Discount pSubtotalDiscount = new ResPosAPI_Discount();
		public ResPosAPI_TmedDetailItem pTmedDetailItem;
		public ResPosAPI_TmedDetailItemEx pTmedDetailItemEx;
		public ResPosAPI_TotalsResponse pTotalsResponse = new ResPosAPI_TotalsResponse();
		public string[] ppCheckPrintLines = new string[0];
		public string[] ppVoucherOutput = new string[0];

		/// <summary>
		/// menuItems and condiments stay index-aligned, because AddMenuItem appends to both, so
		/// condiments[i] holds the condiments of menuItems[i].
		/// </summary>
		private readonly List<ResPosAPI_MenuItem> menuItems = new List<ResPosAPI_MenuItem>();
		private readonly List<List<ResPosAPI_MenuItemDefinition>> condiments = new List<List<ResPosAPI_MenuItemDefinition>>();

		public void AddMenuItem(int objectNum, string overridePrice, string reference, int menuLevel, string weight, int discountObjectNum)
		{
			var item = new ResPosAPI_MenuItem() { MenuItem = Definition(objectNum, overridePrice, reference, menuLevel, weight) };
			// A discountObjectNum of 0 or less keeps the empty discount that Definition put on the
			// item.
			if(discountObjectNum > 0)
				item.MenuItem.ItemDiscount = new ResPosAPI_Discount() { DiscObjectNum = discountObjectNum };
			menuItems.Add(item);
			condiments.Add(new List<ResPosAPI_MenuItemDefinition>());
		}

		public void AddCondiment(int objectNum, string overridePrice, string reference, int menuLevel, string weight)
		{
			// A condiment added before any menu item is ignored.
			if(condiments.Count > 0)
				condiments.Last().Add(Definition(objectNum, overridePrice, reference, menuLevel, weight));
		}

		public void AddItemDiscount(int objectNum, string amount, string reference)
		{
			// Replaces any discount AddMenuItem set on the last item, and does nothing when no
			// item has been added yet.
			if(menuItems.Count > 0)
				menuItems.Last().MenuItem.ItemDiscount = new ResPosAPI_Discount() { DiscObjectNum = objectNum, DiscAmountOrPercent = amount, DiscReference = reference };
		}

		public void AddSubtotalDiscount(int objectNum, string amount, string reference)
		{
			// Only one subtotal discount is kept, and each call replaces the one before.
			pSubtotalDiscount = new ResPosAPI_Discount() { DiscObjectNum = objectNum, DiscAmountOrPercent = amount, DiscReference = reference };
		}

		public void BuildMenuItemList()
		{
			// Example: with two items, where two condiments follow the first, the arrays get
			// lengths 2 and 0. Calling this again rebuilds the arrays from the current lists.
			for(int i = 0; i < menuItems.Count; i++)
				menuItems[i].Condiments = condiments[i].ToArray();
			ppMenuItems = menuItems.ToArray();
		}

		public void BuildComboMealList()
		{
			// Combo meals are always sent as an empty array, never null.
			ppComboMeals = new ResPosAPI_ComboMeal[0];
		}

		public void ClearEPaymentStruct()
		{
			// Resets the payment detail to a fresh object whose EPayment is empty.
			pTmedDetailItemEx = new ResPosAPI_TmedDetailItemEx() { TmedEPayment = new ResPosAPI_EPayment() };
		}

		/// <summary>
		/// Every definition carries an empty discount object rather than null.
		/// </summary>
		private static ResPosAPI_MenuItemDefinition Definition(int objectNum, string overridePrice, string reference, int menuLevel, string weight)
		{
			return new ResPosAPI_MenuItemDefinition()
			{
				MiObjectNum = objectNum,
				MiOverridePrice = overridePrice,
				MiReference = reference,
				MiMenuLevel = menuLevel,
				MiWeight = weight,
				ItemDiscount = new ResPosAPI_Discount()
			};
		}
	}
}
