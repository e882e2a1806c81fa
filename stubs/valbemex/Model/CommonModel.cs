// Stand-in for the maker's common models and services (valbemexCommon), with the members the program uses.
using Microsoft.JSInterop;

namespace valbemexCommon.Resources
{
    /// <summary>Marker type of the localizer: Resource.resx holds the one key that is no readable text; every other key shows as written.</summary>
    public class Resource { }
}

namespace valbemexCommon.Model
{
    public interface ICommon_Service
    {
        Task SetJS(IJSRuntime js);
        Task<List<M_STD_LIST>> GetStdList(string listName, string groupOf = "", string where = "");
        Task<List<M_AREA>> GetAreaList();
        Task<List<M_CITY>> GetCityList();
        Task<List<M_STATE>> GetStateList();
        Task<List<M_COUNTRY>> GetCountryList();
        Task<List<CompanyList>> GetCompanyList(IJSRuntime js);
        Task<List<M_YEAR>> GetYearList(IJSRuntime js);
        Task<List<M_APP_SETTINGS>> GetDefValues(string pageName);
        Task<M_APP_SETTINGS> GetDefValue(string pageName, string name);
        Task<List<int>> GetIDList(string table, string orderBy, string where);
    }

    public static class Common_Connect { }

    public class M_STD_LIST
    {
        public byte STD_ID { get; set; }
        public string LIST_NAME { get; set; }
        public string STD_CODE { get; set; }
        public string STD_VALUE { get; set; }
        public string GROUP_OF { get; set; }
        public string COMMON_USE { get; set; }
        public bool IS_ACTIVE { get; set; }
    }

    public class M_APP_SETTINGS
    {
        public string NAME { get; set; }
        public string VALUE { get; set; }
        public string FROM_VAL { get; set; }
        public string TO_VAL { get; set; }
    }

    public class M_AREA
    {
        public int ID { get; set; }
        public int CITY_ID { get; set; }
        public string AREA_NAME { get; set; }
    }

    public class M_CITY
    {
        public int ID { get; set; }
        public int STATE_ID { get; set; }
        public string CITY_NAME { get; set; }
    }

    public class M_STATE
    {
        public int ID { get; set; }
        public short COUNTRY_ID { get; set; }
        public string STATE_NAME { get; set; }
    }

    public class M_COUNTRY
    {
        public short ID { get; set; }
        public string COUNTRY_NAME { get; set; }
    }

    public class CompanyList
    {
        public short ID { get; set; }
        public string CMP_NAME { get; set; }
    }

    public class M_YEAR
    {
        public short ID { get; set; }
        public string YEAR_NAME { get; set; }
    }

    public class M_PRINT_SETUP
    {
        public string SP_NAME { get; set; }
        public string XLS_FILE_NAME { get; set; }
        public bool DIRECT_PRINT { get; set; }
        public string DEFAULT_PRINTER { get; set; }
        public byte NO_OF_COPY { get; set; }
    }
}
