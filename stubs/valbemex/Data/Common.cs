// Stand-in for the maker's session helper: reads the values the start left in the browser's sessionStorage.
using Microsoft.JSInterop;

namespace valbemexBlazor
{
    public static class Common
    {
        /// <summary>A session value by key, or the default when it is not set.</summary>
        public static async Task<string> GetValue(string key, IJSRuntime js, string defaultValue = "")
        {
            string cValue = await js.InvokeAsync<string>("getSessionValue", key);
            return string.IsNullOrEmpty(cValue) ? defaultValue : cValue;
        }
    }
}
