// Stand-in for the maker's SQL Server data layer: runs the program's T-SQL on PostgreSQL through SqlRewrite.
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.Reflection;
using Dapper;
using DataAccessLib;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Npgsql;
using swfBlazor;
using valbemexBlazor.Controls;

namespace valbemexBlazor
{
    public class Sql_DB : ISqlDB, ISqlDataAccess
    {
        private readonly string cConnStr;
        private string yearDB;
        // The statements of Beging .. End, and the parameter values of the SQL that GetUpdateSql returned. An INSERT
        // that leaves the key to the table's identity carries the setter that hands the new key back to its row.
        private readonly List<(string, Action<object>)> batch = new();
        private DynamicParameters batchArgs = new();
        // The statements behind each text GetUpdateSql returned, until AddSql queues them.
        private readonly Dictionary<string, List<(string, Action<object>)>> made = new();

        public Sql_DB(IConfiguration config)
        {
            cConnStr = config.GetConnectionString("Default");
        }

        /// <summary>The year schema (session value YEAR_DB).</summary>
        public string YearDB => yearDB;

        public async Task SetJS(IJSRuntime js)
        {
            yearDB = SqlRewrite.Name(await Common.GetValue("YEAR_DB", js));
        }

        #region Read
        public Task<List<T>> GetDataAsync<T>(string sql) => LoadDataAsync<T>(sql, null, CommandType.Text, yearDB, null);

        public Task<List<T>> GetDataAsync<T>(string sql, object param, CommandType type) => LoadDataAsync<T>(sql, param, type, yearDB, null);

        /// <summary>Rows mapped by column name; @YEAR is the given year schema, or this one's when empty.</summary>
        public async Task<List<T>> LoadDataAsync<T>(string sql, object param, CommandType type, string yearDB, string companyDB)
        {
            var (cSql, args) = Prepare(sql, param, type, string.IsNullOrEmpty(yearDB) ? this.yearDB : yearDB);
            using var con = new NpgsqlConnection(cConnStr);
            return (await con.QueryAsync<T>(cSql, args)).AsList();
        }

        public Task<T> ExecScalerAsync<T>(string sql) => ExecScalerAsync<T>(sql, null, CommandType.Text);

        /// <summary>The first column of the first row as T (default when there is no row); a class T gets the first row.</summary>
        public async Task<T> ExecScalerAsync<T>(string sql, object param, CommandType type)
        {
            var (cSql, args) = Prepare(sql, param, type, yearDB);
            using var con = new NpgsqlConnection(cConnStr);
            if (IsRow<T>()) return await con.QueryFirstOrDefaultAsync<T>(cSql, args);
            return ToType<T>(await con.ExecuteScalarAsync(cSql, args));
        }

        public T ExecScaler<T>(string sql) => ExecScaler<T>(sql, null, CommandType.Text);

        public T ExecScaler<T>(string sql, object param, CommandType type)
        {
            var (cSql, args) = Prepare(sql, param, type, yearDB);
            using var con = new NpgsqlConnection(cConnStr);
            if (IsRow<T>()) return con.QueryFirstOrDefault<T>(cSql, args);
            return ToType<T>(con.ExecuteScalar(cSql, args));
        }

        private static (string, object) Prepare(string sql, object param, CommandType type, string year) =>
            type == CommandType.StoredProcedure ? SqlRewrite.Procedure(sql, param, year) : (SqlRewrite.ToPg(sql, year), param);

        private static bool IsRow<T>() => typeof(T).IsClass && typeof(T) != typeof(string);

        private static T ToType<T>(object value)
        {
            if (value == null || value is DBNull) return default;
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }
        #endregion

        #region Write
        public Task UpdateSqlAsync(string sql) => UpdateSqlAsync(sql, null, CommandType.Text);

        public async Task UpdateSqlAsync(string sql, object param, CommandType type)
        {
            var (cSql, args) = Prepare(sql, param, type, yearDB);
            using var con = new NpgsqlConnection(cConnStr);
            await con.ExecuteAsync(cSql, args);
        }

        /// <summary>Runs the INSERT (Add/Insert), UPDATE (Edit) or DELETE (Delete) of the row at once.</summary>
        public async Task UpdateAutoAsync<T>(string table, AEDVStatus status, T row, T oldRow)
        {
            var args = new DynamicParameters();
            string cSql = UpdateSql(table, status, [row], [oldRow], false, args);
            if (cSql == "") return;
            made.Remove(cSql, out var parts);
            await Run(parts, args);
        }

        /// <summary>The row's statement for AddSql; its values are kept here and bound in End.</summary>
        public string GetUpdateSql<T>(string table, AEDVStatus status, T row, T oldRow) =>
            UpdateSql(table, status, [row], [oldRow], false, batchArgs);

        /// <summary>
        /// Rows not in oldRows (by key) are inserted, changed ones updated, old rows no longer listed deleted;
        /// Delete deletes every row of the list (the snapshot may belong to an earlier record).
        /// </summary>
        public string GetUpdateSql<T>(string table, AEDVStatus status, List<T> rows, List<T> oldRows) =>
            UpdateSql(table, status, rows ?? [], oldRows ?? [], true, batchArgs);

        // Columns: [IsSave] and [IsSave("<table>")]; key: [Key]. A [Key] without [IsSave] is left to the table's identity
        // unless it holds a positive value on insert (M_ACC_HEAD takes its ID from GetNewIDAsync; new rows of identity
        // tables carry 0 or a negative temporary ID).
        private string UpdateSql<T>(string table, AEDVStatus status, List<T> rows, List<T> oldRows, bool lIsList, DynamicParameters args)
        {
            string cTable = SqlRewrite.Name(SqlRewrite.ToPg(table, yearDB));
            string cName = cTable.Split('.').Last();
            PropertyInfo[] props = typeof(T).GetProperties();
            var keys = props.Where(p => p.IsDefined(typeof(KeyAttribute))).ToList();
            var cols = props.Where(p => p.GetCustomAttribute<IsSaveAttribute>() is IsSaveAttribute a
                                        && (a.Table == null || a.Table.Equals(cName, StringComparison.OrdinalIgnoreCase))).ToList();

            string Val(PropertyInfo p, T row)
            {
                string n = "p" + args.ParameterNames.Count();
                object value = p.GetValue(row);
                args.Add(n, value is char c ? c.ToString() : value);
                return "@" + n;
            }
            string Where(T row) => string.Join(" AND ", keys.Select(k => k.Name + " = " + Val(k, row)));
            (string, Action<object>) Insert(T row)
            {
                var aCols = keys.Except(cols).Where(k => Convert.ToInt64(k.GetValue(row)) > 0).Concat(cols).ToList();
                string cSql = $"INSERT INTO {cTable} ({string.Join(", ", aCols.Select(c => c.Name))}) VALUES ({string.Join(", ", aCols.Select(c => Val(c, row)))})";
                // The identity the table gives is handed back to the row, so a later edit or delete finds it.
                var id = keys.Except(aCols).FirstOrDefault();
                if (id == null) return (cSql, null);
                return (cSql + " RETURNING " + id.Name, v => id.SetValue(row, Convert.ChangeType(v, id.PropertyType, CultureInfo.InvariantCulture)));
            }
            // An edit writes the columns that differ from the row's snapshot, so columns a page does not load stay as stored.
            string Update(T row, T old)
            {
                var aCols = cols.Except(keys).Where(c => old == null || ReferenceEquals(row, old) || KeyOf(row) != KeyOf(old)
                                                        || !Equals(c.GetValue(row), c.GetValue(old))).ToList();
                return aCols.Count == 0 ? "" : $"UPDATE {cTable} SET {string.Join(", ", aCols.Select(c => c.Name + " = " + Val(c, row)))} WHERE {Where(row)}";
            }
            string Delete(T row) => $"DELETE FROM {cTable} WHERE {Where(row)}";
            string KeyOf(T row) => string.Join("|", keys.Select(k => Convert.ToString(k.GetValue(row), CultureInfo.InvariantCulture)));

            var lSql = new List<(string, Action<object>)>();
            if (status == AEDVStatus.Delete)
                lSql.AddRange(rows.Select(r => (Delete(r ?? oldRows[0]), (Action<object>)null)));
            else if (status is not (AEDVStatus.Add or AEDVStatus.Insert or AEDVStatus.Edit))
                return "";
            else if (!lIsList)
                lSql.Add(status == AEDVStatus.Edit ? (Update(rows[0], oldRows[0]), null) : Insert(rows[0]));
            else
            {
                lSql.AddRange(oldRows.Where(o => !rows.Any(r => KeyOf(r) == KeyOf(o))).Select(o => (Delete(o), (Action<object>)null)));
                foreach (T row in rows)
                {
                    T old = oldRows.Find(o => KeyOf(o) == KeyOf(row));
                    if (old == null) lSql.Add(Insert(row));
                    else lSql.Add((Update(row, old), null));
                }
            }
            lSql.RemoveAll(x => x.Item1 == "");
            string cText = string.Join(";\n", lSql.Select(x => x.Item1));
            if (cText != "") made[cText] = lSql;
            return cText;
        }
        #endregion

        #region Batch
        /// <summary>Starts a new batch.</summary>
        public void Beging()
        {
            batch.Clear();
            made.Clear();
            batchArgs = new DynamicParameters();
        }

        public void AddSql(string sql)
        {
            if (made.Remove(sql ?? "", out var parts)) batch.AddRange(parts);
            else if (!string.IsNullOrWhiteSpace(sql)) batch.Add((sql, null));
        }

        /// <summary>Runs the batch in one transaction: "" on success, else the error text (and nothing is kept).</summary>
        public async Task<string> End()
        {
            try
            {
                await Run(batch, batchArgs);
                return "";
            }
            catch (Exception ex)
            {
                // The transaction is rolled back when it is disposed uncommitted.
                return ex.Message;
            }
            finally
            {
                Beging();
            }
        }
        // Runs the statements in one transaction; the new identities reach their rows once it is committed.
        private async Task Run(List<(string, Action<object>)> statements, DynamicParameters args)
        {
            using var con = new NpgsqlConnection(cConnStr);
            await con.OpenAsync();
            using var tran = await con.BeginTransactionAsync();
            var keys = new List<(Action<object>, object)>();
            foreach (var (cSql, setKey) in statements)
            {
                string cPg = SqlRewrite.ToPg(cSql, yearDB);
                if (setKey == null) await con.ExecuteAsync(cPg, args, tran);
                else keys.Add((setKey, await con.ExecuteScalarAsync(cPg, args, tran)));
            }
            await tran.CommitAsync();
            keys.ForEach(k => k.Item1(k.Item2));
        }
        #endregion

        #region Numbers
        /// <summary>MAX(field) + step of the table; with no table, the next value of the shared counter named field.</summary>
        public async Task<int> GetNewIDAsync(string table, string field = "ID", int step = 1)
        {
            using var con = new NpgsqlConnection(cConnStr);
            if (string.IsNullOrEmpty(table))
                return await con.ExecuteScalarAsync<int>($"INSERT INTO {SqlRewrite.Name(yearDB)}.M_COUNTER (NAME, LAST_ID) VALUES (@field, @step) " +
                    "ON CONFLICT (NAME) DO UPDATE SET LAST_ID = M_COUNTER.LAST_ID + @step RETURNING LAST_ID", new { field, step });
            string cTable = SqlRewrite.Name(SqlRewrite.ToPg(table, yearDB));
            return await con.ExecuteScalarAsync<int>($"SELECT COALESCE(MAX({SqlRewrite.Name(field)}), 0) + @step FROM {cTable}", new { step });
        }

        /// <summary>MAX(field) + 1 of the rows matching where (given SQL, without WHERE); 1 when there is none.</summary>
        public Task<int> GetMaxNoAsync(string table, string field, string where) =>
            ExecScalerAsync<int>($"SELECT COALESCE(MAX({SqlRewrite.Name(field)}), 0) + 1 FROM {SqlRewrite.Name(SqlRewrite.ToPg(table, yearDB))}" +
                (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where));
        #endregion

        #region Copy
        /// <summary>Copies every writable property of source into target.</summary>
        public void CopyClassValue<T>(T target, T source)
        {
            foreach (PropertyInfo p in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
                p.SetValue(target, p.GetValue(source));
        }

        public T CopyClass<T>(T source)
        {
            if (source == null) return default;
            T target = (T)Activator.CreateInstance(typeof(T), true);
            CopyClassValue(target, source);
            return target;
        }

        public List<T> CopyClass<T>(List<T> source) => source?.Select(CopyClass).ToList();
        #endregion
    }
}
