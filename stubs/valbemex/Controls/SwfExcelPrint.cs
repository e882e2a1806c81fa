// Stand-in for the maker's spreadsheet print: fills a copy of the template and hands it to the browser.
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.JSInterop;

namespace valbemexBlazor.Controls
{
    public static class SwfExcelPrint
    {
        /// <summary>
        /// Copies template sheet sheetNo once per value of groupColumn, replaces {NAME} with the group's first row and
        /// repeats the row holding {D.NAME} markers for each row of the group, then sends the file to the browser's
        /// saveFile: opened when options[0] (preview before printing) or options[3] (preview only) is '1', else saved. Templates are
        /// looked up in wwwroot/prints of the content root (working folder) or of the program's folder.
        /// </summary>
        public static void PrintExcel<T>(IJSRuntime js, string xlsTemplate, List<T> rows, string groupColumn, string options, int sheetNo)
        {
            string cFile = new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }
                .Select(x => Path.Combine(x, "wwwroot", "prints", xlsTemplate))
                .FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("Print template not found.", xlsTemplate);

            using var wb = new XLWorkbook(cFile);
            var tmpl = wb.Worksheet(sheetNo);
            foreach (var grp in rows.GroupBy(r => Value(r, groupColumn)?.ToString()))
            {
                var ws = tmpl.CopyTo(grp.Key ?? "");
                var list = grp.ToList();
                var det = ws.RowsUsed().FirstOrDefault(r => r.CellsUsed().Any(c => c.GetString().Contains("{D.")));
                if (det != null)
                {
                    int nRow = det.RowNumber(), nCols = ws.LastColumnUsed().ColumnNumber();
                    if (list.Count > 1) ws.Row(nRow).InsertRowsBelow(list.Count - 1);
                    for (int i = 1; i < list.Count; i++) ws.Range(nRow, 1, nRow, nCols).CopyTo(ws.Cell(nRow + i, 1));
                    for (int i = 0; i < list.Count; i++)
                        foreach (var c in ws.Row(nRow + i).CellsUsed()) Fill(c, list[i], "D.");
                }
                foreach (var c in ws.CellsUsed()) Fill(c, list[0], "");
            }
            tmpl.Delete();

            using var ms = new MemoryStream();
            wb.SaveAs(ms);
            bool lOpen = options.Length > 3 && (options[0] == '1' || options[3] == '1');
            string cName = Path.GetFileNameWithoutExtension(xlsTemplate) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx";
            // Not awaited: the caller does not wait for the browser.
            _ = js.InvokeVoidAsync("saveFile", cName, Convert.ToBase64String(ms.ToArray()), lOpen).AsTask();
        }

        private static object Value<T>(T row, string name) => typeof(T).GetProperty(name)?.GetValue(row);

        // A cell that is one marker takes the value itself (numbers stay numbers); markers inside text are replaced.
        private static void Fill<T>(IXLCell cell, T row, string prefix)
        {
            string cText = cell.GetString();
            if (!cText.Contains("{" + prefix)) return;
            var m = Regex.Match(cText, @"^\{" + Regex.Escape(prefix) + @"(\w+)\}$");
            if (m.Success)
            {
                object value = Value(row, m.Groups[1].Value);
                cell.Value = value switch { decimal d => d, int n => n, short n => n, _ => XLCellValue.FromObject(value?.ToString() ?? "") };
                return;
            }
            cell.Value = Regex.Replace(cText, @"\{" + Regex.Escape(prefix) + @"(\w+)\}", x => Value(row, x.Groups[1].Value)?.ToString() ?? "");
        }
    }
}
