using System;
using System.Collections.Generic;
namespace CalvoLin.MicrosSimphony
{
    /// <summary>
    /// Configuration for one restaurant's POS link; the updater reads only RestaurantId and Secret
    /// and passes the whole object on to POSInterface.
    /// </summary>
    public class MicrosSettings
    {
        public string RestaurantId { get; set; }
        /// <summary>
        /// Copied into the uploader's SecretKey alongside RestaurantId when the updater is built.
        /// </summary>
        public string Secret { get; set; }
        
        /* POS Employee Id */
        public Int32 EmployeeId { get; set; }
        /* POS Revenue Center Id to be used for placing orders as well configuring POS */
        public Int32 RevenueCenterId { get; set; }
        /* POS Order Types for takeout and delivery orders */
        public Int16 TakeoutOrderTypeId { get; set; }
        public Int16 DeliveryOrderTypeId { get; set; }
        /// <summary>
        /// Separate order type for deliveries handled by a delivery service partner, kept apart
        /// from DeliveryOrderTypeId.
        /// </summary>
        public Int16 DSPDeliveryOrderTypeId { get; set; }
        /* POS Tender Media Id for Prepayment */
        public Int32 PrepaidTenderTypeId { get; set; }
        /* POS Tender Media Id for Gift Cards */
        public Int32 GiftCardTenderTypeId { get; set; }
        /* POS Print Id to send order to the right printer */
        public Int32 PrintId { get; set; }
        /* Service Id that denotes tip service association on POS */
        public Int32 ServiceId { get; set; }
        /* POS Menu Items used to record extra information on the POS */
        public Int32 AdvanceOrderItemId { get; set; }
        public Int32 OnlinePaymentItemId { get; set; }
        public Int32 TakeoutTipServiceId { get; set; }
        public Int32 DeliveryTipServiceId { get; set; }
        public Int32 DeliveryFeeServiceId { get; set; }
        public Int32 DSPDeliveryTipServiceId { get; set; }
        public Int32 DSPDeliveryFeeServiceId { get; set; }
        public Int32 CouponDiscountId { get; set; }
        public Int32 ExceptionItemId { get; set; }
        public Int32 ExceptionOptionId { get; set; }
        /// <summary>
        /// Maps a modifier prefix name to its POS id.
        /// </summary>
        public Dictionary<String, Int32> ModifierPrefixes { get; set; }
        /* Overide POS prices */
        public bool OverridePosPrices { get; set; }
        /* Set Fire Time */
        public bool SetFireTimeForAdvanceOrders { get; set; }
        public bool OnlyPrintCheckOnDelivery { get; set; }
        public bool PrintPrepaidBeforeApplyingPayment { get; set; }
        /// <summary>
        /// Used together with SetFireTimeForAdvanceOrders; the unit is set where it is applied.
        /// </summary>
        public Int32 AdditionalFireTime { get; set; }

        // =====================================
        // Credit Card Reporting Config
        // =====================================
        public bool EnableCreditCardReporting { get; set; }
        /// <summary>
        /// Per-card-brand tender media ids, used when EnableCreditCardReporting is set.
        /// </summary>
        public int VisaTenderTypeId { get; set; }
        public int MasterTenderTypeId { get; set; }
        public int DiscoverTenderTypeId { get; set; }
        public int AmexTenderTypeId { get; set; }
    }
}
