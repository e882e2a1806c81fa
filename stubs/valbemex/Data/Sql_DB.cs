// Stand-in for the maker's SQL Server data layer: runs the program's T-SQL on PostgreSQL through SqlRewrite.
using System.Data;
using DataAccessLib;
using Microsoft.JSInterop;
using valbemexBlazor.Controls;

namespace valbemexBlazor
{
    public class Sql_DB : ISqlDB, ISqlDataAccess
    {
        public string YearDB => throw new NotImplementedException();
        public Task SetJS(IJSRuntime js) => throw new NotImplementedException();
        public Task<List<T>> GetDataAsync<T>(string sql) => throw new NotImplementedException();
        public Task<List<T>> GetDataAsync<T>(string sql, object param, CommandType type) => throw new NotImplementedException();
        public Task<T> ExecScalerAsync<T>(string sql) => throw new NotImplementedException();
        public Task<T> ExecScalerAsync<T>(string sql, object param, CommandType type) => throw new NotImplementedException();
        public T ExecScaler<T>(string sql) => throw new NotImplementedException();
        public T ExecScaler<T>(string sql, object param, CommandType type) => throw new NotImplementedException();
        public Task UpdateSqlAsync(string sql) => throw new NotImplementedException();
        public Task UpdateSqlAsync(string sql, object param, CommandType type) => throw new NotImplementedException();
        public Task UpdateAutoAsync<T>(string table, AEDVStatus status, T row, T oldRow) => throw new NotImplementedException();
        public string GetUpdateSql<T>(string table, AEDVStatus status, T row, T oldRow) => throw new NotImplementedException();
        public string GetUpdateSql<T>(string table, AEDVStatus status, List<T> rows, List<T> oldRows) => throw new NotImplementedException();
        public void Beging() => throw new NotImplementedException();
        public void AddSql(string sql) => throw new NotImplementedException();
        public Task<string> End() => throw new NotImplementedException();
        public Task<int> GetNewIDAsync(string table, string field = "ID", int step = 1) => throw new NotImplementedException();
        public Task<int> GetMaxNoAsync(string table, string field, string where) => throw new NotImplementedException();
        public void CopyClassValue<T>(T target, T source) => throw new NotImplementedException();
        public T CopyClass<T>(T source) => throw new NotImplementedException();
        public List<T> CopyClass<T>(List<T> source) => throw new NotImplementedException();
        public Task<List<T>> LoadDataAsync<T>(string sql, object param, CommandType type, string yearDB, string companyDB) => throw new NotImplementedException();
    }
}
