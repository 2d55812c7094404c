using System;

namespace CalvoLin.Core
{
    public static class Helpers
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Reads the database's flag text: "T", "Y", "1" and "true" count as true, anything else as false.
        /// </summary>
        public static bool SafeBool(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            switch (value.Trim().ToLowerInvariant())
            {
                case "t":
                case "y":
                case "1":
                case "true":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A local time as seconds since the Unix epoch.
        /// </summary>
        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - epoch).TotalSeconds;
        }

        /// <summary>
        /// Seconds since the Unix epoch as the machine's local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            return epoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }
    }
}
