// Stand-in for the maker's common service: lists, companies, years and page settings from the stub's tables.
using Microsoft.JSInterop;
using valbemexCommon.Model;

namespace valbemexBlazor
{
    public class Common_Service : ICommon_Service
    {
        public Task SetJS(IJSRuntime js) => throw new NotImplementedException();
        public Task<List<M_STD_LIST>> GetStdList(string listName, string groupOf = "", string where = "") => throw new NotImplementedException();
        public Task<List<M_AREA>> GetAreaList() => throw new NotImplementedException();
        public Task<List<M_CITY>> GetCityList() => throw new NotImplementedException();
        public Task<List<M_STATE>> GetStateList() => throw new NotImplementedException();
        public Task<List<M_COUNTRY>> GetCountryList() => throw new NotImplementedException();
        public Task<List<CompanyList>> GetCompanyList(IJSRuntime js) => throw new NotImplementedException();
        public Task<List<M_YEAR>> GetYearList(IJSRuntime js) => throw new NotImplementedException();
        public Task<List<M_APP_SETTINGS>> GetDefValues(string pageName) => throw new NotImplementedException();
        public Task<M_APP_SETTINGS> GetDefValue(string pageName, string name) => throw new NotImplementedException();
        public Task<List<int>> GetIDList(string table, string orderBy, string where) => throw new NotImplementedException();
    }
}
