/*
 * Finds the order's customer in the CustomerFiles table by phone number and returns its
 * CustomerID, inserting a new customer record when none matches. After an insert, the method calls
 * itself once with isSecondCall set to read back the new ID. If that second lookup still finds
 * nothing, it logs and throws rather than inserting again. When an existing customer is found on
 * the first call, its delivery address is overwritten with the order's. The order itself may be
 * changed on the way: its address and zip code can be replaced.
 */
using System;
using System.Linq;
using CalvoLin.Core;
using System.Xml.Linq;
using NLog;
using Microsoft.CSharp.RuntimeBinder;

namespace CalvoLin.POS.Aldelo
{
    public partial class AldeloOrderCreator : IOrderCreator
    {
        int FindOrUpdateCustomer(Order order, bool isSecondCall = false)
        {
            dynamic result = _api.ExecuteGetXmlReturn(string.Format("SELECT * from CustomerFiles where PhoneNumber = '{0}'", CustomerPhone(order).EscapeQueryParam()));

            string xml = (string)result.ToXml();

            XElement xdoc = XElement.Parse(xml);

            // Only the first match is used; if several customers share the phone, the row order
            // returned by the query decides which one.
            XElement customerId = xdoc.Descendants("CustomerID").FirstOrDefault();
            // Without a phone number no stored customer is the order's: a new one is made, and the
            // second call takes the newest customer, the one just made.
            if (CustomerPhone(order) == string.Empty)
                customerId = isSecondCall ? xdoc.Descendants("CustomerID").OrderBy(c => (int)c).LastOrDefault() : null;

            if (customerId == null)
            {
                // The placeholder is written into the order itself, so later readers of the order
                // see it too.
                if(string.IsNullOrWhiteSpace(order.CustomerAddress)){
                    order.CustomerAddress = "No Address";
                }

                dynamic settingsResult = _api.ExecuteGetXmlReturn("select PremiseZipCode from GeneralSettings");

                string settingsXml = (string)settingsResult.ToXml();

                XElement settingsDoc = XElement.Parse(settingsXml);

                XElement zipCode = settingsDoc.Descendants("PremiseZipCode").FirstOrDefault();

                //if the store zipcode returns something use it
                if (zipCode != null)
                {
                    // The store's zip replaces the order's own zip whenever GeneralSettings
                    // returns one.
                    order.ZipCode = (string)zipCode;
                }

                var phone = CustomerPhone(order);

                // Each insert gets a fresh GUID for RowGUID, and DeliveryComp is fixed at 0.
                string query = string.Format("insert into CustomerFiles (CustomerName, PhoneNumber, DeliveryAddress, ZipCode, DeliveryCharge, DeliveryComp, RowGUID) values ('{0}', '{1}', '{2}', '{3}', '{4}', 0, '{5}')", order.CustomerName.EscapeQueryParam(), phone.EscapeQueryParam(), order.CustomerAddress.EscapeQueryParam(), order.ZipCode.EscapeQueryParam(), order.DeliveryFee, Guid.NewGuid());

                // This replaces the query above: AddressLine1 goes to DeliveryAddress and
                // AddressLine2 to DeliveryRemarks, instead of CustomerAddress.
                if (sendAddressLine2ToDeliveryRemarks && !string.IsNullOrWhiteSpace(order.AddressLine2))
                {
                    //insert into DeliveryRemarks
                    query = string.Format("insert into CustomerFiles (CustomerName, PhoneNumber, DeliveryAddress, DeliveryRemarks, ZipCode, DeliveryCharge, DeliveryComp, RowGUID) values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', 0, '{6}')", order.CustomerName.EscapeQueryParam(), phone.EscapeQueryParam(), order.AddressLine1.EscapeQueryParam(), order.AddressLine2.EscapeQueryParam(), order.ZipCode.EscapeQueryParam(), order.DeliveryFee, Guid.NewGuid());
                }

                //on second call, we failed to create the customer
                if (isSecondCall)
                {
                    logger.Error("Error creating customer, query: " + query);
                    throw new Exception("Error creating customer, query: " + query);
                }

                _api.ExecuteSQL(query);

                // The second call repeats the phone lookup, or for an empty phone takes the
                // highest CustomerID.
                return FindOrUpdateCustomer(order, true);
            }
            else
            {
                var custId = (int)customerId;

                //update the DeliveryAddress of the customer if it wasn't a second call and the order has one
                if (!isSecondCall && !string.IsNullOrWhiteSpace(order.CustomerAddress))
                {
                    // This runs only on the first call, so a record inserted just before is not
                    // rewritten.
                    _api.ExecuteSQL(string.Format("update CustomerFiles set DeliveryAddress = '{0}' where CustomerID = {1}", order.CustomerAddress.EscapeQueryParam(), custId));
                }

                return custId;
            }
        }
    }
}
