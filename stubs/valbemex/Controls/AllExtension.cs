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
                _ => value.toSql()
            };
        }

        public static int toInteger(this object value)
        {
            if (value.isEmpty()) return 0;
            return (int)Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static decimal toDecimal(this string value) =>
            decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal nValue) ? nValue : 0;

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

        // Gujarati words for 0..99, each irregular.
        private static readonly string[] guWords =
        {
            "શૂન્ય", "એક", "બે", "ત્રણ", "ચાર", "પાંચ", "છ", "સાત", "આઠ", "નવ",
            "દસ", "અગિયાર", "બાર", "તેર", "ચૌદ", "પંદર", "સોળ", "સત્તર", "અઢાર", "ઓગણીસ",
            "વીસ", "એકવીસ", "બાવીસ", "ત્રેવીસ", "ચોવીસ", "પચ્ચીસ", "છવ્વીસ", "સત્તાવીસ", "અઠ્ઠાવીસ", "ઓગણત્રીસ",
            "ત્રીસ", "એકત્રીસ", "બત્રીસ", "તેત્રીસ", "ચોત્રીસ", "પાંત્રીસ", "છત્રીસ", "સાડત્રીસ", "આડત્રીસ", "ઓગણચાલીસ",
            "ચાલીસ", "એકતાલીસ", "બેતાલીસ", "તેતાલીસ", "ચુંમાલીસ", "પિસ્તાલીસ", "છેતાલીસ", "સુડતાલીસ", "અડતાલીસ", "ઓગણપચાસ",
            "પચાસ", "એકાવન", "બાવન", "ત્રેપન", "ચોપન", "પંચાવન", "છપ્પન", "સત્તાવન", "અઠ્ઠાવન", "ઓગણસાઠ",
            "સાઠ", "એકસઠ", "બાસઠ", "ત્રેસઠ", "ચોસઠ", "પાંસઠ", "છાસઠ", "સડસઠ", "અડસઠ", "ઓગણસિત્તેર",
            "સિત્તેર", "એકોતેર", "બોતેર", "તોતેર", "ચુમોતેર", "પંચોતેર", "છોતેર", "સિત્યોતેર", "ઇઠ્યોતેર", "ઓગણએંસી",
            "એંસી", "એક્યાસી", "બ્યાસી", "ત્યાસી", "ચોર્યાસી", "પંચાસી", "છ્યાસી", "સિત્યાસી", "અઠ્ઠયાસી", "નેવ્યાસી",
            "નેવું", "એકાણું", "બાણું", "ત્રાણું", "ચોરાણું", "પંચાણું", "છન્નું", "સત્તાણું", "અઠ્ઠાણું", "નવ્વાણું"
        };

        /// <summary>The amount in words, for gu-IN (the one culture the program asks for): Gujarati, Indian grouping,
        /// "રૂપિયા ... અને ... પૈસા".</summary>
        public static string InWords(this decimal amount, string culture)
        {
            if (culture != "gu-IN") throw new NotSupportedException(culture);
            amount = Math.Round(Math.Abs(amount), 2);
            long nRupees = (long)Math.Truncate(amount);
            int nPaise = (int)((amount - nRupees) * 100);
            string cWords = "રૂપિયા " + (nRupees == 0 ? guWords[0] : GuNumberWords(nRupees));
            return nPaise > 0 ? cWords + " અને " + guWords[nPaise] + " પૈસા" : cWords;
        }

        // Crore, lakh, thousand, hundred, then the last two digits; the crore part may itself be large.
        private static string GuNumberWords(long n)
        {
            var parts = new List<string>();
            if (n >= 10000000) { parts.Add(GuNumberWords(n / 10000000) + " કરોડ"); n %= 10000000; }
            if (n >= 100000) { parts.Add(guWords[n / 100000] + " લાખ"); n %= 100000; }
            if (n >= 1000) { parts.Add(guWords[n / 1000] + " હજાર"); n %= 1000; }
            if (n >= 100) { parts.Add(guWords[n / 100] + " સો"); n %= 100; }
            if (n > 0) parts.Add(guWords[n]);
            return string.Join(" ", parts);
        }
    }
}
