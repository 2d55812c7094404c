using System.Linq;

namespace CalvoLin.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Doubles single quotes so the text can stand inside a quoted SQL value. Null stays null.
        /// </summary>
        public static string EscapeQueryParam(this string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static string RemoveNonDigits(this string value)
        {
            return value == null ? null : new string(value.Where(char.IsDigit).ToArray());
        }
    }
}
