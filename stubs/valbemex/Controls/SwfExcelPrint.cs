// Stand-in for the maker's spreadsheet print: fills a copy of the template and hands it to the browser.
using Microsoft.JSInterop;

namespace valbemexBlazor.Controls
{
    public static class SwfExcelPrint
    {
        public static void PrintExcel<T>(IJSRuntime js, string xlsTemplate, List<T> rows, string groupColumn, string options, int sheetNo) => throw new NotImplementedException();
    }
}
