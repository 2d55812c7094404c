/*
 * Keeps the restaurant's Aldelo settings for order entry and offers static reads of the Aldelo
 * menu and employee list. The constructor copies each setting into a private field for the
 * order-entry code to read. The static helpers create a new COM instance for each query and do not
 * use the instance's _api.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CalvoLin.Core;

namespace CalvoLin.POS.Aldelo
{
    /// <summary>
    /// Enters orders into Aldelo through its COM API (AFR38.CAPIMethods and AFR38.COrderEntry).
    /// The options come from the restaurant's AldeloSettings.
    /// </summary>
    public partial class AldeloOrderCreator : IOrderCreator
    {
        public event EventHandler<OrderCreationEventArgs> OnError;
        public event EventHandler<OrderCreationEventArgs> OnMessage;

        /// <summary>
        /// Declared dynamic so calls bind at runtime against the COM object; the online item
        /// helpers use it for their queries and inserts.
        /// </summary>
        private dynamic _api;
        private int employeeId;
        private int convenienceFeeId;
        /// <summary>
        /// Keys are matched against item names to pick the notification value that GetItemId
        /// writes.
        /// </summary>
        private Dictionary<string, int> printerMappings;
        private bool useWebPrices;
        private bool usePosOptionPrices;
        private bool processCreditAsAtm;
        private bool closeCreditChecks;
        private bool settleCreditChecks;
        private bool autoPrintGuestReceipt;
        private bool autoPrintKitchen;
        private bool autoPrintBar;
        private bool autoPrintPackager;
        private bool autoPrintPizza;
        private bool sendDeliveryFeeToDeliveryComp;
        private bool sendAddressLine2ToDeliveryRemarks;

        public AldeloSettings Settings { get; private set; }

        public AldeloOrderCreator(AldeloSettings settings)
        {
            Settings = settings;
            employeeId = settings.EmployeeId;
            convenienceFeeId = settings.ConvenienceFeeId;
            printerMappings = settings.PrinterSettings;
            useWebPrices = settings.UseWebPrices;
            usePosOptionPrices = settings.UsePosOptionPrices;
            processCreditAsAtm = settings.ProcessCreditAsAtm;
            closeCreditChecks = settings.CloseCreditChecks;
            settleCreditChecks = settings.SettleCreditChecks;
            autoPrintGuestReceipt = settings.AutoPrintGuestReceipt;
            autoPrintKitchen = settings.AutoPrintKitchen;
            autoPrintBar = settings.AutoPrintBar;
            autoPrintPackager = settings.AutoPrintPackager;
            autoPrintPizza = settings.AutoPrintPizza;
            sendDeliveryFeeToDeliveryComp = settings.SendDeliveryFeeToDeliveryComp;
            sendAddressLine2ToDeliveryRemarks = settings.SendAddressLine2ToDeliveryRemarks;
        }

        /// <summary>
        /// Runs a query through the COM API and returns its rows as XML, or null when the API cannot
        /// be reached or the query fails.
        /// </summary>
        static XElement GetXmlData(string sql)
        {
            try
            {
                // The true argument makes GetTypeFromProgID throw when the COM class is not
                // registered, so that case reaches the catch and returns null.
                dynamic api = Activator.CreateInstance(Type.GetTypeFromProgID("AFR38.CAPIMethods", true));
                var result = api.ExecuteGetXmlReturn(sql);
                return XElement.Parse((string)api.ToXml(result));
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error reading Aldelo data: " + sql, ex);
                return null;
            }
        }

        /// <summary>
        /// The menu as one category holding the active menu items and modifiers.
        /// </summary>
        public static Dictionary<int, PosMenuCategory> GetMenu()
        {
            // All items and modifiers share this one category with id "0", returned under key 0.
            var category = new PosMenuCategory() { id = "0", name = "Aldelo Menu", items = new List<PosItem>(), modifiers = new List<PosItem>(), menu_items = new List<MenuItem>() };
            foreach (var item in GetMenuItem())
                category.AddItem(item.Item1.ToString(), item.Item2, null, false);
            foreach (var modifier in GetMenuModifier())
                category.AddItem(modifier.Item1.ToString(), modifier.Item2, null, true);
            return new Dictionary<int, PosMenuCategory>() { { 0, category } };
        }

        public static IEnumerable<Tuple<int, string>> ListEmployees()
        {
            // ToList runs the enumeration now and gives the caller a list instead of a lazy
            // sequence.
            return GetEmployee().ToList();
        }
    }
}
