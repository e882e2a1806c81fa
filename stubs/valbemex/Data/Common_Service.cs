// Stand-in for the maker's common service: lists, companies, years and page settings from the stub's tables.
using System.Data;
using DataAccessLib;
using Microsoft.JSInterop;
using valbemexCommon.Model;

namespace valbemexBlazor
{
    public class Common_Service : ICommon_Service
    {
        private readonly ISqlDataAccess _db;
        private string yearDB;
        private string companyDB;

        public Common_Service(ISqlDataAccess db)
        {
            _db = db;
        }

        /// <summary>Reads the year and company schemas (session values YEAR_DB, COMPANY_DB).</summary>
        public async Task SetJS(IJSRuntime js)
        {
            yearDB = SqlRewrite.Name(await Common.GetValue("YEAR_DB", js));
            companyDB = SqlRewrite.Name(await Common.GetValue("COMPANY_DB", js));
        }

        private Task<List<T>> Load<T>(string sql, object param = null) => _db.LoadDataAsync<T>(sql, param, CommandType.Text, yearDB, companyDB);

        /// <summary>The list's rows; where is an SQL fragment starting with " AND ".</summary>
        public Task<List<M_STD_LIST>> GetStdList(string listName, string groupOf = "", string where = "") =>
            Load<M_STD_LIST>("SELECT * FROM @YEAR.M_STD_LIST WHERE LIST_NAME = @listName" +
                (string.IsNullOrEmpty(groupOf) ? "" : " AND GROUP_OF = @groupOf") + where + " ORDER BY STD_ID", new { listName, groupOf });

        public Task<List<M_AREA>> GetAreaList() => Load<M_AREA>("SELECT ID, CITY_ID, AREA_NAME FROM @YEAR.M_AREA ORDER BY AREA_NAME");

        public Task<List<M_CITY>> GetCityList() => Load<M_CITY>("SELECT ID, STATE_ID, CITY_NAME FROM @YEAR.M_CITY ORDER BY CITY_NAME");

        public Task<List<M_STATE>> GetStateList() => Load<M_STATE>("SELECT ID, COUNTRY_ID, STATE_NAME FROM @YEAR.M_STATE ORDER BY STATE_NAME");

        public Task<List<M_COUNTRY>> GetCountryList() => Load<M_COUNTRY>("SELECT ID, COUNTRY_NAME FROM @YEAR.M_COUNTRY ORDER BY COUNTRY_NAME");

        public Task<List<CompanyList>> GetCompanyList(IJSRuntime js) =>
            Load<CompanyList>($"SELECT ID, CMP_NAME FROM {SqlRewrite.Name(companyDB)}.M_COMPANY ORDER BY ID");

        /// <summary>The years of the session's company (CMP_ID), oldest first.</summary>
        public async Task<List<M_YEAR>> GetYearList(IJSRuntime js)
        {
            int.TryParse(await Common.GetValue("CMP_ID", js), out int nCmpId);
            return await Load<M_YEAR>($"SELECT ID, YEAR_NAME FROM {SqlRewrite.Name(companyDB)}.M_YEAR WHERE CMP_ID = @nCmpId ORDER BY S_DATE", new { nCmpId });
        }

        public Task<List<M_APP_SETTINGS>> GetDefValues(string pageName) =>
            Load<M_APP_SETTINGS>("SELECT NAME, VALUE, FROM_VAL, TO_VAL FROM @YEAR.M_APP_SETTINGS WHERE PAGE_NAME = @pageName ORDER BY ID", new { pageName });

        /// <summary>The page's setting of that name, null when there is none.</summary>
        public async Task<M_APP_SETTINGS> GetDefValue(string pageName, string name) =>
            (await GetDefValues(pageName)).Find(x => x.NAME == name);

        /// <summary>The IDs of the table's rows matching where (given SQL, without WHERE), in the given order.</summary>
        public Task<List<int>> GetIDList(string table, string orderBy, string where) =>
            Load<int>($"SELECT ID FROM {table}" + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where) +
                (string.IsNullOrWhiteSpace(orderBy) ? "" : " ORDER BY " + orderBy));
    }
}
