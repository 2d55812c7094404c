/*
 * Fetches an order's raw data from the POS order endpoint and posts confirmation data to the
 * confirm endpoint. Both build URLs from SecurityHelper.GetUrlBase() and the order id, and retry
 * on WebException with a 300 ms pause.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
namespace CalvoLin.Core
{
    public class OrderCreatorUtilities
    {
        /// <summary>
        /// The secret is added only when the supplied parameters lack a "secret" key, so a caller's
        /// own value wins.
        /// </summary>
        public static string GetOrderData(Order order, string secret, System.Collections.Generic.Dictionary<string, string> queryParams = null)
        {
            string html;
            // Download the raw order data.
            using (var client = new ConfigurableWebClient())
            {

                client.Timeout = 120000;  //2 minute timeout;
                var retryCount = 0;
                while (true)
                {
                    try
                    {
                        if (queryParams == null)
                            queryParams = new System.Collections.Generic.Dictionary<string, string>();
                        if (!queryParams.ContainsKey("secret"))
                            queryParams.Add("secret", secret);
                        // Keys and values are percent-escaped, so {"q":"a b"} becomes q=a%20b.
                        var queryString = String.Join("&", queryParams.Select(kvp => Uri.EscapeDataString(kvp.Key) + "=" + Uri.EscapeDataString(kvp.Value)));
                        html = client.DownloadString(SecurityHelper.GetUrlBase() + "admin/api/pos/order/" + order.Id + "?" + queryString);
                        break;
                    }
                    catch (WebException)
                    {
                        // The retry counter reaches 26 after 26 pauses, so the 27th failed attempt
                        // rethrows.
                        if (retryCount > 25)
                            throw;
                        retryCount++;
                        Thread.Sleep(300);
                    }
                }
            }
            return html;
        }

        public static void UploadConfirmationData(Order order, string secret, string data)
        {

            // The optional query parts stay empty unless set: course_id is added when a current
            // course exists, and di_final only for a dine-in order marked final.
            string course = order.CurrentCourseId != null ? "&course_id=" + order.CurrentCourseId : "";
            string dineInFinal = "";
            if (order.IsDineIn && order.IsDineInFinal)
            {
                dineInFinal = "&di_final=true";
            }

            using (var client = new ConfigurableWebClient())
            {
                client.Timeout = 120000;  //2 minute timeout;
                var retryCount = 0;
                while (true)
                {
                    try
                    {
                        var uri = SecurityHelper.GetUrlBase() + "admin/api/pos/confirm/" + order.Id + "?secret=" + secret + course + dineInFinal;
                        // The data is sent as the request body, and the retry limit matches
                        // GetOrderData.
                        client.UploadString(new Uri(uri), data);
                        break;
                    }
                    catch (WebException)
                    {
                        if (retryCount > 25)
                            throw;
                        retryCount++;
                        Thread.Sleep(300);
                    }
                }
            }
        }
    }
}
