/*
 * Turns each upload kind into one HTTP call: the public methods pick a kind name and a timeout,
 * and Post serializes the data to JSON and posts it with the restaurant id and secret in the URL.
 * PutToS3 first fetches an upload URL from the back end, then sends raw bytes there. RestaurantId
 * and SecretKey must be set before any upload; each call makes its own client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace CalvoLin.Core
{
    /// <summary>
    /// Sends the POS's menu and data to the back end. Data goes as JSON to api/pos/data/{rid}/{kind};
    /// the ...ToS3 methods PUT the raw menu to the presigned URL the back end hands out.
    /// </summary>
    public class PosMenuUploader
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// In milliseconds, the same 100 seconds that ConfigurableWebClient uses by default.
        /// </summary>
        private const int defaultTimeout = 100000;
        /// <summary>
        /// Ten minutes, used for large bodies such as the raw menu, logs and the S3 upload.
        /// </summary>
        private const int longTimeout = 600000;

        public string RestaurantId { get; set; }
        public string SecretKey { get; set; }

        public PosMenuUploader() { }

        public PosMenuUploader(string restaurantId, string secret)
        {
            RestaurantId = restaurantId;
            SecretKey = secret;
        }

        public void UploadData(string kind, object data)
        {
            Post(kind, data, defaultTimeout);
        }

        public void UploadDataWithTimeout(string kind, object data)
        {
            Post(kind, data, longTimeout);
        }

        public void UploadPosMenu(List<PosMenuCategory> categories)
        {
            Post("posmenu", categories, defaultTimeout);
        }

        public void UploadPosMenuWithTimeout(List<PosMenuCategory> categories)
        {
            Post("posmenu", categories, longTimeout);
        }

        public void UploadAldeloEmployees(Dictionary<string, string> employees)
        {
            Post("aldeloemployees", employees, defaultTimeout);
        }

        public void UploadOpsData(JObject data)
        {
            Post("ops", data, defaultTimeout);
        }

        public void UploadUnprocessedMenuData(string data)
        {
            Post("menu", data, longTimeout);
        }

        /// <summary>
        /// A log file that does not exist is skipped.
        /// </summary>
        public void UploadLog(string path)
        {
            if (!File.Exists(path))
            {
                logger.Trace("No log file at " + path);
                return;
            }
            string text;
            // FileShare.ReadWrite lets the file be read while another process still holds it open
            // for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();
            Post("log", text, longTimeout);
        }

        public void UploadUnprocessedMenuDataToS3(string data)
        {
            PutToS3(Encoding.UTF8.GetBytes(data));
        }

        public void UploadUnprocessedMenuFileToS3(string path)
        {
            PutToS3(File.ReadAllBytes(path));
        }

        private void Post(string kind, object data, int timeout)
        {
            using (var client = new ConfigurableWebClient() { Timeout = timeout, Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The kind becomes the last path segment: kind "posmenu" for restaurant "42" posts
                // to {base}api/pos/data/42/posmenu?secret=...
                var url = SecurityHelper.GetUrlBase() + "api/pos/data/" + RestaurantId + "/" + kind + "?secret=" + SecretKey;
                logger.Trace("Uploading " + kind + " for " + RestaurantId);
                // A string payload, as from UploadLog, is serialized too, so it arrives as a
                // quoted, escaped JSON string literal.
                client.UploadString(url, JsonConvert.SerializeObject(data));
            }
        }

        private void PutToS3(byte[] data)
        {
            using (var client = new ConfigurableWebClient() { Timeout = longTimeout })
            {
                // The back end answers with the upload URL as plain text; Trim drops surrounding
                // whitespace or a trailing newline before it is parsed as a Uri.
                var uploadUrl = client.DownloadString(SecurityHelper.GetUrlBase() + "api/pos/menu/upload_url/" + RestaurantId + "?secret=" + SecretKey).Trim();
                logger.Trace("Uploading menu for " + RestaurantId + " to " + uploadUrl);
                client.UploadData(new Uri(uploadUrl), "PUT", data);
            }
        }
    }
}
