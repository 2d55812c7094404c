// Shapes of the order JSON fields that the derived properties read:
//   card:                 {"type": "visa", "last4": "4242"}     (type: visa, master, american_express, discover, ...)
//   active_coupons:       [{"code": "SAVE5", "amount": 5.00}, ...]
//   courses:              [{"id": "c1"}, {"id": "c2"}]           (the last one is the course being sent now)
//   delivery_type:        "dsp" when a delivery service provider delivers, else absent or another value
//   due_timestamp:        Unix seconds of the time the customer wants the order; 0 = as soon as possible
//   time:                 minutes the kitchen needs (PrepTime)
//   all_fields:           checkout fields as text, one "Label: value" a line
//   pos_check_info_lines: lines for the POS check as text, one a line
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CalvoLin.Core
{
    public class Order
    {
        public string Id { get; set; }
        public string RestaurantId { get; set; }
        public string CustomerAddress { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string StreetNumber { get; set; }
        public string StreetName { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string User { get; set; }
        public string ZipCode { get; set; }
        public string Type { get; set; }
        public string Paid { get; set; }
        public string ETA { get; set; }
        public string OrderDate { get; set; }
        public string Fields { get; set; }
        public string PosCheckInfoLines { get; set; }
        public string SignatureMessage { get; set; }
        public string DeliveryType { get; set; }
        public string DisplayType { get; set; }
        public string PosId { get; set; }
        public decimal Subtotal { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal OrderFee { get; set; }
        public decimal Tax { get; set; }
        public decimal Tip { get; set; }
        public decimal Total { get; set; }
        public decimal GiftCardAmount { get; set; }
        public JToken CardInfo { get; set; }
        public JToken CouponInfo { get; set; }
        public JToken TaxInfo { get; set; }
        public JToken RewardInfo { get; set; }
        public JToken CourseInfo { get; set; }
        public bool PendingCapture { get; set; }
        public bool IsFraudRisk { get; set; }
        public bool IsTest { get; set; }
        public bool DineIn { get; set; }
        public bool IsDineInFinal { get; set; }
        public int ShortId { get; set; }
        public int PrepTime { get; set; }
        public int DueTimestamp { get; set; }
        public DateTime Submitted { get; set; }
        public List<string> CheckInfoLines { get; set; }
        public List<OrderItem> Items { get; set; }

        public bool IsDelivery
        {
            get { return Type == "delivery"; }
        }

        public bool IsDSPDelivery
        {
            get { return IsDelivery && DeliveryType == "dsp"; }
        }

        public bool IsDineIn
        {
            get { return DineIn; }
        }

        public string CurrentCourseId
        {
            get
            {
                var course = CourseInfo is JArray ? CourseInfo.LastOrDefault() : null;
                return course != null ? (string)course.SelectToken("id") : null;
            }
        }

        public bool IsAdvanceOrder
        {
            get { return DueTimestamp > 0; }
        }

        /// <summary>
        /// The local time the customer wants the order.
        /// </summary>
        private DateTime DueTime
        {
            get { return Helpers.UnixTimeStampToDateTime(DueTimestamp); }
        }

        public bool IsAdvanceForToday
        {
            get { return IsAdvanceOrder && DueTime.Date == DateTime.Today; }
        }

        /// <summary>
        /// When the kitchen starts: PrepTime minutes before the due time.
        /// </summary>
        public DateTime FireTime
        {
            get { return DueTime.AddMinutes(-PrepTime); }
        }

        public string AdvanceDisplayString
        {
            get { return IsAdvanceOrder ? "ADVANCE " + DueTime.ToString("ddd M/d h:mm tt") : string.Empty; }
        }

        public string CardType
        {
            get { return CardInfo != null && CardInfo.Type == JTokenType.Object ? (string)CardInfo.SelectToken("type") : null; }
        }

        public string CardDigits
        {
            get { return CardInfo != null && CardInfo.Type == JTokenType.Object ? (string)CardInfo.SelectToken("last4") : null; }
        }

        private IEnumerable<JToken> Coupons
        {
            get { return CouponInfo is JArray ? CouponInfo.Children() : Enumerable.Empty<JToken>(); }
        }

        public string CouponCode
        {
            get { return string.Join(", ", Coupons.Select(c => (string)c.SelectToken("code")).Where(c => !string.IsNullOrWhiteSpace(c))); }
        }

        public decimal CouponTotal
        {
            get { return Coupons.Sum(c => c.SelectToken("amount") != null ? (decimal)c.SelectToken("amount") : 0); }
        }

        public List<string> PosCheckInfoLinesList
        {
            get { return SplitLines(PosCheckInfoLines); }
        }

        public IEnumerable<string> CheckoutFields
        {
            get { return SplitLines(Fields); }
        }

        private static List<string> SplitLines(string text)
        {
            return (text ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
