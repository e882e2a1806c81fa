// Stand-in for the maker's extension methods, with the forms the program calls.
using System.Globalization;

namespace valbemexBlazor.Controls
{
    public static class AllExtension
    {
        /// <summary>True for null, blank text and a zero number.</summary>
        public static bool isEmpty(this object value) => value switch
        {
            null => true,
            string s => string.IsNullOrWhiteSpace(s),
            IConvertible c when value is not bool && value is not DateTime => c.ToDecimal(CultureInfo.InvariantCulture) == 0,
            _ => false
        };

        /// <summary>A quoted SQL text literal, '' for null.</summary>
        public static string toSql(this object value) => "'" + value.toString().Replace("'", "''") + "'";

        /// <summary>A SQL literal: C and S text, N number, D date; with lNullIfEmpty an empty value gives NULL.</summary>
        public static string toSql(this object value, string type, bool lNullIfEmpty)
        {
            if (lNullIfEmpty && value.isEmpty()) return "NULL";
            return type switch
            {
                "N" => Convert.ToDecimal(value ?? 0, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
                "D" => "'" + Convert.ToDateTime(value).ToString("yyyy-MM-dd") + "'",
                _ => value.toString().toSql()
            };
        }

        public static int toInteger(this object value)
        {
            if (value.isEmpty()) return 0;
            return (int)Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static decimal toDecimal(this string value) =>
            decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal nValue) ? nValue : 0;

        public static bool toBoolean(this bool value) => value;

        /// <summary>Parses a stored date; an empty or unreadable text gives DateTime.MinValue.</summary>
        public static DateTime toDateTime(this string value)
        {
            if (value.isEmpty()) return DateTime.MinValue;
            string[] formats = { "yyyy-MM-dd", "yyyy/M/d", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
            if (DateTime.TryParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dValue)) return dValue;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dValue) ? dValue : DateTime.MinValue;
        }

        public static string toString(this object value) => value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);

        public static string toStrDate(this DateTime value) => value.ToString("dd-MM-yyyy");

        public static bool equals(this string value, string other) => string.Equals(value?.Trim(), other?.Trim(), StringComparison.OrdinalIgnoreCase);

        public static DGColumn GetColumn(this List<DGColumn> columns, string name) => columns.FirstOrDefault(c => c.Name == name);

        /// <summary>The amount in words of the given culture (gu-IN: Gujarati, Indian grouping).</summary>
        public static string InWords(this decimal amount, string culture) => throw new NotImplementedException();
    }
}
