// Stand-in for the maker's data-access interfaces, with the members the program calls.
using System.Data;
using Microsoft.JSInterop;
using valbemexBlazor.Controls;

namespace valbemexBlazor
{
    public interface ISqlDB
    {
        Task SetJS(IJSRuntime js);
        Task<List<T>> GetDataAsync<T>(string sql);
        Task<List<T>> GetDataAsync<T>(string sql, object param, CommandType type);
        Task<T> ExecScalerAsync<T>(string sql);
        Task<T> ExecScalerAsync<T>(string sql, object param, CommandType type);
        T ExecScaler<T>(string sql);
        T ExecScaler<T>(string sql, object param, CommandType type);
        Task UpdateSqlAsync(string sql);
        Task UpdateSqlAsync(string sql, object param, CommandType type);
        Task UpdateAutoAsync<T>(string table, AEDVStatus status, T row, T oldRow);
        string GetUpdateSql<T>(string table, AEDVStatus status, T row, T oldRow);
        string GetUpdateSql<T>(string table, AEDVStatus status, List<T> rows, List<T> oldRows);
        void Beging();
        void AddSql(string sql);
        Task<string> End();
        Task<int> GetNewIDAsync(string table, string field = "ID", int step = 1);
        Task<int> GetMaxNoAsync(string table, string field, string where);
        void CopyClassValue<T>(T target, T source);
        T CopyClass<T>(T source);
        List<T> CopyClass<T>(List<T> source);
    }
}

namespace DataAccessLib
{
    public interface ISqlDataAccess
    {
        string YearDB { get; }
        Task<List<T>> LoadDataAsync<T>(string sql, object param, CommandType type, string yearDB, string companyDB);
        Task<T> ExecScalerAsync<T>(string sql);
    }
}
