/*
 * Renders the trading account report page: a date-range filter and one checkbox above a two-sided
 * data grid, all built by hand in BuildRenderTree on a ValbemexReport host. On first render it
 * reads the stored start and end dates through JS interop, measures the browser, takes the first
 * company and a matching year, builds the grid columns and then calls LoadData. LoadData runs the
 * GET_TRADING stored procedure, and UpdateData reshapes its rows so that TP rows fill the _L
 * columns and TS rows fill the _R columns of the same grid rows, side by side. The filter controls
 * write back into fromDate, toDate and aCheckedOn, which the next LoadData reads.
 */
using System.Data;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;

namespace belreTec.Pages.Reports;
[Route("/trading")]
public class RptTrading: ComponentBase, IDisposable
{
    private short nCompanyID { get; set; }
    private short nYearID { get; set; }
    private bool loading = false;
    private int screenHeight = 450;
    private int screenWidth = 250;
    private string reportTitle { get; set; }
    private string pageTitle { get; set; }
    
    private DateTime fromDate;
    private DateTime toDate;
    /// <summary>
    /// Starts with one element equal to 1, so the first load asks for opening balances (WITH_OPEN =
    /// 1).
    /// </summary>
    private byte[] aCheckedOn= [1];
    
    private List<DGColumn> detColumns = new();
    private List<M_PNLView> detailRows = new();
    
    private List<M_PNLModel> pnlData = new();
    private List<CompanyList> companyList = new();
    private List<M_YEAR> yearList = new();
    /// <summary>
    /// Holds only the initial label; OnAfterRenderAsync replaces it with the localized "Opening"
    /// caption.
    /// </summary>
    List<string> chkFields= ["Actual"];
    
    #region INJECT_SERVICE
        [Inject] 
        private IJSRuntime js { get; set; } = null!;
        [Inject] 
        private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; } = null!;
        [Inject] 
        private IAccount_Services _dbAccLst { get; set; } = null!;
        [Inject] 
        private ICommon_Service _dbCmn { get; set; } = null!;
        [Inject] 
        private ISqlDB _db { get; set; } = null!;
        [Inject] 
        private IToastService tSrv { get; set; } = null!;
    #endregion
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals because Blazor diffs the render tree by them, so
        // each must stay unique and unchanged between renders.
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddComponentParameter(5, "onPrintClick", EventCallback.Factory.Create(this, PrintClick));
        builder.AddAttribute(6, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(7, "table");
            filter.OpenElement(8, "tr");
            filter.OpenElement(9, "td");
            filter.OpenComponent<ValbemexDate_From_To>(10);
            filter.AddComponentParameter(11, "Type", inputType.Date);
            filter.AddComponentParameter(12, "Name", "txtInftDate");
            filter.AddComponentParameter(13, "Caption", localizer["Date"].Value);
            filter.AddComponentParameter(14, "ToCaption", localizer["To"].Value);
            // Pipe-separated widths, one for each of the four parts of the from/to control.
            filter.AddComponentParameter(15, "Style", "width:90px|width:120px|width:40px|width:120px");
            filter.AddComponentParameter(16, "Value", fromDate);
            // The Value and ValueChanged pairs give two-way binding, so LoadData always reads the
            // range currently shown.
            filter.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            filter.AddComponentParameter(18, "ToValue", toDate);
            filter.AddComponentParameter(19, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            filter.CloseComponent();
            filter.CloseElement();
            filter.AddMarkupContent(20, "\r\n                ");
            filter.OpenElement(21, "td");
            filter.OpenComponent<ValbemexRCheckB>(22);
            filter.AddComponentParameter(23, "Name", "radGROUP");
            filter.AddComponentParameter(24, "Caption", localizer["View"].Value);
            filter.AddComponentParameter(25, "Values", chkFields);
            filter.AddComponentParameter(26, "Style", "width:80px|width:200px");
            // Every item change reloads the report through checkChanged.
            filter.AddComponentParameter(27, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, checkChanged));
            filter.AddComponentParameter(28, "Value", aCheckedOn);
            filter.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => aCheckedOn = value));
            filter.CloseComponent();
            filter.CloseElement();
            filter.CloseElement();
            filter.CloseElement();
        }));
        builder.AddAttribute(30, "ReportArea", (RenderFragment)(report =>
        {
            report.OpenComponent<DataGridComponent<M_PNLView>>(31);
            report.AddComponentParameter(32, "Name", "rptGrid");
            report.AddComponentParameter(33, "DataItems", detailRows);
            report.AddComponentParameter(34, "Columns", detColumns);
            // screenHeight is the browser height minus 250, measured in OnAfterRenderAsync, so the
            // grid uses the default 450px until then.
            report.AddComponentParameter(35, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(36, "Width", "100%");
            report.AddComponentParameter(37, "Searching", false);
            report.AddComponentParameter(38, "FooterVisible", true);
            report.AddComponentParameter(39, "GVStatus", GridViewStatus.View);
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Trading A/c."];
            // Both dates come from stored values read through JS and are converted with
            // toDateTime.
            fromDate=(await Common.GetValue("S_DATE", js)).toDateTime();
            toDate=(await Common.GetValue("E_DATE", js)).toDateTime();
            chkFields= [localizer["Opening"]];
            loading = true;

            // getBrowserDimension returns the height at index 0 and the width at index 1.
            var aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0] - 250;
            screenWidth = aHW[1] - 20;
        
            companyList = await _dbCmn.GetCompanyList(js);
            nCompanyID = companyList.FirstOrDefault().ID;
            // Head names of type TP or TS, in SORT_NO order, become the two account-column
            // captions; the localized defaults are used when fewer than two names come back.
            var aTitle= await _db.GetDataAsync<string>
                ("SELECT HEAD_NAME FROM @YEAR.M_ACC_HEAD WHERE HEAD_TYPE IN ('TP','TS') ORDER BY SORT_NO");
            
            yearList = await _dbCmn.GetYearList(js);
            // Year names are matched as "fromYear-toYear"; if no year matches, the first year in
            // the list is used.
            var year = yearList.Find(x => x.YEAR_NAME == (fromDate.Year.ToString() + "-" + toDate.Year.ToString()));
            if (year == null) nYearID = yearList.FirstOrDefault().ID; else nYearID = year.ID;

            detColumns.AddRange([
                new DGColumn() { Name = "ACC_NAME_R", Width = "350px", Caption = aTitle.Count>0 ? aTitle[0] :localizer["Sales"] },
                new DGColumn() { Name = "AMOUNT_R", Width = "135px", Caption = localizer["Amount"], CellAlignment = CellAlignment.Center,
                    InputType = inputType.Float, Format = "N2", FooterText = "Sum" },
                new DGColumn() { Name = "TOT_AMT_R", Width = "140px", Caption = localizer["Total"], CellAlignment = CellAlignment.Center,
                    InputType = inputType.Float, Format = "N2", FooterText = "Sum" },
                new DGColumn() { Name = ".", Width = "15px", Caption = "" },
                new DGColumn() { Name = "ACC_NAME_L", Width = "350px", Caption = aTitle.Count>1 ? aTitle[1] : localizer["Purchase"] },
                new DGColumn() { Name = "AMOUNT_L", Width = "135px", Caption = localizer["Amount"]+ ".", CellAlignment = CellAlignment.Center,
                    InputType = inputType.Float, Format = "N2", FooterText = "Sum" },
                new DGColumn() { Name = "TOT_AMT_L", Width = "140px", Caption = localizer["Total"]+ ".", CellAlignment = CellAlignment.Center,
                    InputType = inputType.Float, Format = "N2", FooterText ="Sum"}
            ]);
            // LoadData clears loading itself, but the flag is set here too and StateHasChanged
            // redraws the page with the new columns and title.
            await LoadData();
            loading = false;
            StateHasChanged();
        }
    }
    private async Task checkChanged()
    {
        await LoadData();
    }
    private async Task LoadData()
    {
        try
        {
            loading = true;
            detailRows.Clear();
            // The company name and the report title with its date range are joined by "|" into one
            // page title string.
            pageTitle = await Common.GetValue("CMP_NAME", js) + "|" ;
            pageTitle+= $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";
            // Renders before the query is awaited, so the loading state and new title show while
            // the stored procedure runs.
            StateHasChanged();

            // WITH_OPEN is 1 when any element of the checked-state array equals 1; for example [0]
            // gives 0 and [1] gives 1.
            var nWithOpen = Array.IndexOf(aCheckedOn, (byte)1)<0? 0 : 1;
            pnlData = await _db.GetDataAsync<M_PNLModel>("@YEAR.[GET_TRADING]",
                new 
                {
                    FDATE = fromDate.ToString("yyyy-MM-dd"),
                    TDATE = toDate.ToString("yyyy-MM-dd"),
                    COMPANY_ID = nCompanyID,
                    VISIBLE = 1,
                    WITH_OPEN = nWithOpen,
                }, CommandType.StoredProcedure);
            // If the query throws, UpdateData is skipped; the catch shows the message as an error
            // toast, and the grid stays empty because detailRows was cleared above.
            UpdateData();
            loading = false;
        }
        catch (Exception ex)
        {
            loading = false;
            tSrv.ShowError(ex.Message);
        }
        StateHasChanged();
    }
    private void PrintClick()
    {
    }
    private void UpdateData()
    {
        loading = true;
        // Each indent level adds 20px of left padding.
        short nPad = 20;
        detailRows.Clear();
        //LEFT ROWS
        var rows = pnlData.FindAll(x=>x.HEAD_TYPE=="TP");
        for (int i = 0; i < rows.Count; i++)
        {
            bool IsBold=rows[i].H_A=='H' || rows[i].SR.Equals((short)999);
            // Rows that are top-level, collapsed, or the SR 999 row show their amount in both columns.
            // Under an expanded parent, an account fills the amount column and a heading the total.
            bool ShowBoth = !(rows[i].P_HEAD_ID != 0 && rows[i].EXPANDED)||rows[i].SR.Equals((short)999);
            // A blank row with a non-breaking space is placed before each top-level expanded
            // heading except the first, to separate groups on the TP side.
            if (i > 0 && rows[i].H_A == 'H' && rows[i].LVL_SPACE == 0 && rows[i].EXPANDED)
                detailRows.Add(new M_PNLView {ACC_NAME_R="\u00A0"});
            
            short nPaddingLeft = (short)(rows[i].LVL_SPACE * nPad);
            // Rows at level 0 or below get 5px instead of no padding; for example, LVL_SPACE 2
            // gives 40px.
            if (nPaddingLeft < 1) nPaddingLeft = 5;
            // The ternary condition is the whole || expression, so AMOUNT_L is null when the row
            // is bold and not ShowBoth, or when its amount is zero, and TOT_AMT_L is null when the
            // row is neither bold nor ShowBoth. For example, a plain account under an expanded
            // parent gets only AMOUNT_L.
            detailRows.Add(new M_PNLView
            {
                SR_NO = (short)i,
                ACC_NAME_L = rows[i].ACC_NAME,
                AMOUNT_L = !(!IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT,
                TOT_AMT_L = !(IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT
            });
            // CELL_STYLE holds entries in the form column@css separated by "|". Bold rows replace
            // the style, while others append to it; the total cell is bold in both cases.
            if (IsBold) detailRows[^1].CELL_STYLE = $"ACC_NAME_L@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_L@font-weight:bold;";
            else detailRows[^1].CELL_STYLE += $"ACC_NAME_L@padding-left:{nPaddingLeft}px;|TOT_AMT_L@font-weight:bold;";
        }
        //RIGHT ROWS
        rows = pnlData.FindAll(x => x.HEAD_TYPE == "TS");
        // n is the grid row that the next TS row goes into. It runs separately from i so the TS
        // side can line up with the TP rows already placed.
        int n = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            bool IsBold = rows[i].H_A == 'H' || rows[i].SR.Equals((short)999);
            bool ShowBoth = !(rows[i].P_HEAD_ID != 0 && rows[i].EXPANDED) || rows[i].SR.Equals((short)999);
            // At the same kind of group boundary, the TS side skips one grid row, mirroring the
            // spacer that the TP side inserts.
            if (i > 0 && rows[i].H_A == 'H' && rows[i].LVL_SPACE == 0 && rows[i].EXPANDED) n++;
            
            short nPaddingLeft = (short)(rows[i].LVL_SPACE * nPad);
            if (nPaddingLeft < 1) nPaddingLeft = 5;
            
            // When the TS side has run past every row created so far, a new row is appended that
            // has only _R values; otherwise the existing row n receives them.
            if (detailRows.Count <= n)
            {
                detailRows.Add(new M_PNLView
                {
                    SR_NO = (short)i,
                    ACC_NAME_R = rows[i].ACC_NAME,
                    AMOUNT_R = !(!IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT,
                    TOT_AMT_R = !(IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT
                });
                if (IsBold) detailRows[^1].CELL_STYLE += $"ACC_NAME_R@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                else detailRows[^1].CELL_STYLE += $"ACC_NAME_R@padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
            }
            else
            {
                detailRows[n].ACC_NAME_R = rows[i].ACC_NAME;
                detailRows[n].AMOUNT_R = !(!IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT;
                detailRows[n].TOT_AMT_R = !(IsBold || ShowBoth) || rows[i].AMOUNT == 0 ? null : rows[i].AMOUNT;

                // "|" is added only when the row already has a style, so the entries stay
                // separated.
                if (IsBold) detailRows[n].CELL_STYLE += (detailRows[n].CELL_STYLE.Length > 0 ? "|" : "")
                    + $"ACC_NAME_R@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                else detailRows[n].CELL_STYLE += (detailRows[n].CELL_STYLE.Length > 0 ? "|" : "")
                    + $"ACC_NAME_R@padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
            }
            n++;
        }
        loading = false;
        StateHasChanged();
    }
    void IDisposable.Dispose()
    {
        // Clears the lists the component holds when it is disposed.
        detColumns.Clear();
        detailRows.Clear();
        pnlData.Clear();
        companyList.Clear();
        yearList.Clear();
        GC.SuppressFinalize(this);
    }
}
