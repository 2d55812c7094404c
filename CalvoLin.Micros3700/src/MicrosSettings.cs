/*
 * Holds one site's POS configuration: identity, object numbers for order types, tenders, items,
 * service charges and discounts, behaviour flags and database credentials. It has no logic, so
 * unassigned numbers read as 0, flags as false, and strings and the dictionary as null. The
 * updater shown reads only DbUsername, DbPassword and RevenueCenterId from it.
 */
using System.Collections.Generic;

namespace CalvoLin.Micros3700
{
    public class MicrosSettings
    {
        #region Properties
        /// <summary>
        /// Separate from the updater's own RestaurantId. UpdatePosData copies the updater's
        /// property to the uploader, not this one, so setting only this value does not reach the
        /// uploader.
        /// </summary>
        public string RestaurantId
        {
            get; set;
        }

        /// <summary>
        /// Likewise separate from the updater's Secret property, which is the one passed to the
        /// uploader as SecretKey.
        /// </summary>
        public string Secret
        {
            get; set;
        }

        public int EmployeeId
        {
            get; set;
        }

        /// <summary>
        /// Passed to GetMenuItems to pick which revenue center's menu is uploaded.
        /// </summary>
        public int RevenueCenterId
        {
            get; set;
        }

        /// <summary>
        /// Order type identifiers are stored as short, while the tender, item and service
        /// identifiers below are int.
        /// </summary>
        public short TakeoutOrderTypeId
        {
            get; set;
        }

        public short DeliveryOrderTypeId
        {
            get; set;
        }

        public short DSPDeliveryOrderTypeId
        {
            get; set;
        }

        public int PrepaidTenderTypeId
        {
            get; set;
        }

        public int GiftCardTenderTypeId
        {
            get; set;
        }

        public int PrintId
        {
            get; set;
        }

        public int ServiceId
        {
            get; set;
        }

        public int TakeoutTipItemId
        {
            get; set;
        }

        public int DeliveryTipItemId
        {
            get; set;
        }

        public int DSPDeliveryTipItemId
        {
            get; set;
        }

        public int DeliveryFeeItemId
        {
            get; set;
        }

        public int DSPDeliveryFeeItemId
        {
            get; set;
        }

        public int AdvanceOrderItemId
        {
            get; set;
        }

        public int OnlinePaymentItemId
        {
            get; set;
        }

        public int TakeoutTipServiceId
        {
            get; set;
        }

        public int DeliveryTipServiceId
        {
            get; set;
        }

        public int DeliveryFeeServiceId
        {
            get; set;
        }

        public int DSPDeliveryTipServiceId
        {
            get; set;
        }

        public int DSPDeliveryFeeServiceId
        {
            get; set;
        }

        public int CouponDiscountId
        {
            get; set;
        }

        public int ExceptionItemId
        {
            get; set;
        }

        public int ExceptionOptionId
        {
            get; set;
        }

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public Dictionary<string, int> ModifierPrefixes
        {
            get; set;
        }

        public bool OverridePosPrices
        {
            get; set;
        }

        public bool SetFireTimeForAdvanceOrders
        {
            get; set;
        }

        public bool OnlyPrintCheckOnDelivery
        {
            get; set;
        }

        public bool PrintPrepaidBeforeApplyingPayment
        {
            get; set;
        }

        public int AdditionalFireTime
        {
            get; set;
        }

        /// <summary>
        /// A null or whitespace value makes the updater connect with "custom" instead.
        /// </summary>
        public string DbUsername
        {
            get; set;
        }

        /// <summary>
        /// A null or whitespace value likewise falls back to "custom".
        /// </summary>
        public string DbPassword
        {
            get; set;
        }

        public bool EnableCreditCardReporting
        {
            get; set;
        }

        public int VisaTenderTypeId
        {
            get; set;
        }

        public int MasterTenderTypeId
        {
            get; set;
        }

        public int DiscoverTenderTypeId
        {
            get; set;
        }

        public int AmexTenderTypeId
        {
            get; set;
        }

        public int OnlineSvcChargeId
        {
            get; set;
        }

        public bool AlwaysLogCashAsOnlinePayment
        {
            get; set;
        }
        
        public bool SendOrderEventOnCheckClose
        {
            get; set;
        }
        #endregion
    }
}
