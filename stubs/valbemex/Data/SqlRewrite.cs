// Stand-in for SQL Server's dialect: rewrites the T-SQL forms the program sends into PostgreSQL.
using System.Text.RegularExpressions;
using Dapper;

namespace valbemexBlazor
{
    /// <summary>
    /// A list of small regex rules from T-SQL to PostgreSQL. Functions such as ISNULL, RTRIM of numbers,
    /// GETDATE, OBJECT_ID, text + text and boolean = integer are defined in compat.sql.
    /// </summary>
    public static class SqlRewrite
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex rxName = new(@"^[A-Za-z_]\w*(\.[A-Za-z_]\w*)*$");
        private static readonly Regex rxYear = new(@"@YEAR\.\[(\w+)\]|@YEAR\b", Opt);
        private static readonly Regex rxLiteral = new(@"'(?:[^']|'')*'|[^']+|'");

        // Rules on the whole statement, literals included.
        private static readonly (Regex, string)[] statementRules =
        {
            // IF EXISTS(...) SELECT 1 ELSE SELECT 0;
            (new(@"^\s*IF\s+EXISTS\s*\((.*)\)\s*SELECT\s+(\S+?)\s+ELSE\s+SELECT\s+(\S+?)\s*;?\s*$", Opt), "SELECT CASE WHEN EXISTS($1) THEN $2 ELSE $3 END"),
            // <db>.sys.tables WHERE type = 'U' AND name = 'X'
            (new(@"(\w+)\.sys\.tables\s+WHERE\s+type\s*=\s*'U'\s+AND\s+name\s*=\s*'(\w+)'", Opt), "information_schema.tables WHERE table_schema = lower('$1') AND table_name = lower('$2')"),
            // DECLARE @X VARCHAR(MAX) = ''; SELECT @X += expr FROM ...; SELECT @X;  ('' when there is no row)
            (new(@"^\s*DECLARE\s+@(\w+)\s+\w+(?:\s*\(\w+\))?\s*=\s*''\s*;\s*SELECT\s+@\1\s*\+=\s*(.*?)\s+FROM\s+(.*?)\s*;\s*SELECT\s+@\1\s*;?\s*$", Opt), "SELECT COALESCE(string_agg($2, ''), '') FROM $3"),
            // EXEC proc a, b
            (new(@"^\s*EXEC\s+([\w.\[\]]+)\s*(.*?)\s*;?\s*$", Opt), "CALL $1($2)"),
            // SELECT TOP n ...
            (new(@"^(\s*SELECT\s+)TOP\s+(\d+)\s+(.*?)\s*;?\s*$", Opt), "$1$3 LIMIT $2"),
            // WITH without RECURSIVE
            (new(@"^\s*WITH\s+(?!RECURSIVE\b)", Opt), "WITH RECURSIVE "),
            // DELETE table WHERE ...
            (new(@"(^|;)(\s*)DELETE\s+(?!FROM\b)", Opt), "$1$2DELETE FROM "),
        };

        // Rules on the text outside string literals.
        private static readonly (Regex, string)[] codeRules =
        {
            (new(@"\[(\w+)\]"), "$1"),
            (new(@"DATEDIFF\s*\(\s*DAY\s*,\s*([^,()]+(?:\(\))?)\s*,\s*([^,()]+(?:\(\))?)\s*\)", Opt), "(($2)::date - ($1)::date)"),
            // N'..' : the N in front of a literal
            (new(@"(?<!\w)N\z"), ""),
        };

        /// <summary>The statement for PostgreSQL; @YEAR (also inside literals) becomes the year schema.</summary>
        public static string ToPg(string sql, string yearDB)
        {
            sql = rxYear.Replace(sql, m => Name(yearDB) + (m.Groups[1].Success ? "." + m.Groups[1].Value : ""));
            foreach (var (rule, to) in statementRules) sql = rule.Replace(sql, to);
            return rxLiteral.Replace(sql, m => m.Value.StartsWith('\'') ? m.Value : codeRules.Aggregate(m.Value, (s, r) => r.Item1.Replace(s, r.Item2)));
        }

        /// <summary>A stored procedure as a set-returning function with named arguments; dates go as 'yyyy-MM-dd' text.</summary>
        public static (string, DynamicParameters) Procedure(string name, object param, string yearDB)
        {
            var args = new DynamicParameters();
            var names = new List<string>();
            foreach (var p in param?.GetType().GetProperties() ?? [])
            {
                object value = p.GetValue(param);
                args.Add(Name(p.Name), value is DateTime d ? d.ToString("yyyy-MM-dd") : value);
                names.Add(p.Name + " => @" + p.Name);
            }
            return ($"SELECT * FROM {Name(ToPg(name, yearDB))}({string.Join(", ", names)})", args);
        }

        /// <summary>The name itself when it is a plain (dotted) SQL identifier; anything else throws.</summary>
        public static string Name(string name) =>
            name != null && rxName.IsMatch(name) ? name : throw new ArgumentException($"Not an SQL name: '{name}'");
    }
}
