/*
 * Blazor page at /profitloss that shows a profit and loss statement with expense and income lines
 * side by side in one grid. On first render it reads the stored start and end dates, browser size,
 * company and year lists and the account head captions, builds the grid columns, then calls
 * LoadData. LoadData runs the GET_PNL stored procedure for the chosen company and date range and
 * hands the result to UpdateData. UpdateData writes "PE" rows into the *_L fields and "PI" rows
 * into the *_R fields of shared M_PNLView rows. The filter controls write straight into the
 * component fields that the next LoadData reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using System.Data;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using belreTec.Model;
using valbemexCommon.Resources;

namespace belreTec.Pages.Reports;

[Route("/profitloss")]
public class RptProfitNLoss : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime js { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; } = null!;

    [Inject]
    private IAccount_Services _dbAccLst { get; set; } = null!;

    [Inject]
    private ICommon_Service _dbCmn { get; set; } = null!;

    [Inject]
    private ISqlDB _db { get; set; } = null!;

    [Inject]
    private IToastService tSrv { get; set; } = null!;

    /// <summary>
    /// Passed to the report as Loading; set while a load or a rebuild runs and cleared afterwards,
    /// including when an exception is caught.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// Replaced on first render by browser height minus 200 and used as the grid height in pixels.
    /// </summary>
    private int screenHeight = 450;
    private int screenWidth = 250;

    /// <summary>
    /// Filled once on first render; the grid binds to these lists, so they are cleared and refilled
    /// in place rather than replaced.
    /// </summary>
    private List<DGColumn> detColumns = new();
    private List<M_PNLView> detailRows = new();
    /// <summary>
    /// Raw stored procedure rows; UpdateData splits them by HEAD_TYPE into the two halves of
    /// detailRows.
    /// </summary>
    private List<M_PNLModel> pnlData = new();

    private List<CompanyList> companyList = new();
    private List<M_YEAR> yearList = new();
    private DateTime fromDate;
    private DateTime toDate;
    private short nCompanyID { get; set; }
    private short nYearID { get; set; }
    private string reportTitle { get; set; }
    private string pageTitle { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals so the renderer can match frames between renders.
    /// onLoadClick is bound to LoadData, so the report's load action reruns the query with whatever
    /// company and dates the filter controls last wrote.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddComponentParameter(5, "ShowFilter", false);
        builder.AddAttribute(6, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(7, "table");
            filter.OpenElement(8, "tr");

            // company
            filter.OpenElement(9, "td");
            filter.OpenComponent<ValbemexCombo<short, CompanyList>>(10);
            filter.AddComponentParameter(11, "Name", "cmbCOMPANY");
            filter.AddComponentParameter(12, "DataSource", companyList);
            filter.AddComponentParameter(13, "FieldValue", "ID");
            filter.AddComponentParameter(14, "FieldText", "CMP_NAME");
            filter.AddComponentParameter(15, "Caption", (string)localizer["Company"]);
            // With exactly one company the combo is locked to it.
            filter.AddComponentParameter(16, "Disabled", companyList.Count == 1);
            filter.AddComponentParameter(17, "Style", "width:110px|width:320px");
            filter.AddComponentParameter(18, "Value", nCompanyID);
            // The callback only stores the value; nothing reloads until LoadData is invoked.
            filter.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<short>(this, value => nCompanyID = value));
            filter.CloseComponent();
            filter.CloseElement();

            // date range
            filter.OpenElement(21, "td");
            filter.OpenComponent<ValbemexDate_From_To>(22);
            filter.AddComponentParameter(23, "Type", inputType.Date);
            filter.AddComponentParameter(24, "Name", "txtInftDate");
            filter.AddComponentParameter(25, "Caption", (string)localizer["Date"]);
            filter.AddComponentParameter(26, "ToCaption", (string)localizer["To"]);
            filter.AddComponentParameter(27, "Style", "width:90px|width:120px|width:40px|width:120px");
            filter.AddComponentParameter(28, "Value", fromDate);
            filter.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            filter.AddComponentParameter(30, "ToValue", toDate);
            filter.AddComponentParameter(31, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));
        builder.AddAttribute(32, "ReportArea", (RenderFragment)(report =>
        {
            report.OpenComponent<DataGridComponent<M_PNLView>>(33);
            report.AddComponentParameter(34, "Name", "rptGrid");
            report.AddComponentParameter(35, "DataItems", detailRows);
            report.AddComponentParameter(36, "Columns", detColumns);
            report.AddComponentParameter(37, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(38, "Width", "100%");
            report.AddComponentParameter(39, "Searching", false);
            report.AddComponentParameter(40, "FooterVisible", true);
            report.AddComponentParameter(41, "GVStatus", GridViewStatus.None);
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // All setup runs once, after the first render, because the JS interop calls need a
        // rendered page.
        if (firstRender)
        {
            reportTitle = localizer["Profit & Loss"];
            fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
            toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();

            loading = true;
            // Expects a two-element array of height then width.
            int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0] - 200;
            screenWidth = aHW[1] - 20; // scroll bar width... approximate

            // company 
            companyList = await _dbCmn.GetCompanyList(js);
            nCompanyID = companyList.FirstOrDefault().ID;

            // Head names come back in SORT_NO order: the first captions the *_R name column, the
            // second the *_L name column. The localized defaults are used when fewer are returned.
            List<string> aTitle = await _db.GetDataAsync<string>("SELECT HEAD_NAME FROM @YEAR.M_ACC_HEAD WHERE HEAD_TYPE IN ('PE','PI') ORDER BY SORT_NO");

            // year
            yearList = await _dbCmn.GetYearList(js);
            // Matches a year whose name is the from-date year and the to-date year joined by "-".
            // When no name matches, the first year in the list is used.
            M_YEAR year = yearList.Find(x => x.YEAR_NAME == fromDate.Year.ToString() + "-" + toDate.Year.ToString());
            if (year == null) nYearID = yearList.FirstOrDefault().ID; else nYearID = year.ID;

            detColumns.AddRange([
                new(){Name="ACC_NAME_R", Width="350px", Caption = aTitle.Count>0 ? aTitle[0]: localizer["Incomes"] },
                new(){Name="AMOUNT_R", Width="125px", Caption=localizer["Amount"], CellAlignment=CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText = "Sum"},
                new(){Name="TOT_AMT_R", Width="130px", Caption=localizer["Total"], CellAlignment=CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText = "Sum"},
                new(){Name="X_GAP", Width="15px", Caption="."},
                new(){Name="ACC_NAME_L", Width="350px", Caption = aTitle.Count>1 ? aTitle[1] : localizer["Expenses"]},
                new(){Name="AMOUNT_L", Width="125px", Caption=localizer["Amount"]+".", CellAlignment=CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText = "Sum"},
                new(){Name="TOT_AMT_L", Width="130px", Caption=localizer["Total"]+".", CellAlignment=CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText = "Sum"},
            ]);

            // loading is cleared here as well because LoadData can return early through its catch
            // block.
            await LoadData();
            loading = false;
            StateHasChanged();
        }
    }

    private async Task LoadData()
    {
        try
        {
            loading = true;
            detailRows.Clear();
            // The page title is the stored company name, a "|" separator, then the report title
            // and the formatted date range.
            pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
            pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";

            // Renders the cleared grid and the loading state before the query is awaited.
            StateHasChanged();
            // Dates are sent as yyyy-MM-dd strings together with the selected company and Flag =
            // 1.
            pnlData = await _db.GetDataAsync<M_PNLModel>("@YEAR.GET_PNL", new
            {
                F_DATE = fromDate.ToString("yyyy-MM-dd"),
                T_DATE = toDate.ToString("yyyy-MM-dd"),
                nCompanyID = nCompanyID,
                Flag = 1
            }, CommandType.StoredProcedure);

            UpdateData();
            loading = false;
        }
        catch (Exception ex)
        {
            loading = false;
            tSrv.ShowError(ex.Message);
        }
        // Runs on both success and failure so the grid and the error state both render.
        StateHasChanged();
    }

    /// <summary>
    /// The two halves are built in two passes: the expense pass creates one view row per "PE" row,
    /// and the income pass fills or extends those same rows from index 0. Each line is indented by
    /// LVL_SPACE × 20 px; for example, level 2 gives 40px, and level 0 gives 0, which is raised to
    /// 5px.
    /// </summary>
    private void UpdateData()
    {
        loading = true;
        Int16 nIndent = 20;
        detailRows.Clear();

        Int16 nSpace;
        List<M_PNLModel> datRows = pnlData.FindAll(x => x.HEAD_TYPE == "PE");
        for (int i = 0; i < datRows.Count; i++)
        {
            // Heads (H_A 'H') and SR 999 rows are bold. Among rows where exactly one amount column
            // is filled, a bold row fills only TOT_AMT and a plain row fills only AMOUNT.
            bool blnBoldHead = datRows[i].H_A == 'H' || datRows[i].SR.Equals(999);
            // blnShowBoth is true for every row except expanded children of a parent head. Such a
            // row shows its amount in both AMOUNT and TOT_AMT. Zero amounts are always left blank.
            bool blnShowBoth = !(datRows[i].P_HEAD_ID != 0 && datRows[i].EXPANDED) || datRows[i].SR.Equals(999);
            // Inserts a blank spacer row before every top-level expanded head except the first,
            // separating the groups.
            if (i > 0 && datRows[i].H_A == 'H' && datRows[i].LVL_SPACE == 0 & datRows[i].EXPANDED) detailRows.Add(new() { ACC_NAME_R = "\u00A0" });
            nSpace = (Int16)(datRows[i].LVL_SPACE * nIndent);
            if (nSpace < 1) nSpace = 5;
            detailRows.Add(new M_PNLView()
            {
                SR_NO = (short)i,
                ACC_NAME_L = datRows[i].ACC_NAME,
                AMOUNT_L = ((!blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null),
                TOT_AMT_L = ((blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null)
            });
            // CELL_STYLE holds "column@css" entries joined by "|". The name cell gets the computed
            // padding and the total cell is always bold.
            if (blnBoldHead) detailRows[^1].CELL_STYLE = $"ACC_NAME_L@font-weight:bold;padding-left:{nSpace}px;|TOT_AMT_L@font-weight:bold;";
            else detailRows[^1].CELL_STYLE += $"ACC_NAME_L@padding-left:{nSpace}px;|TOT_AMT_L@font-weight:bold;";
        }

        // nDetRows is the next detailRows index for the income side, so incomes line up with
        // existing expense rows from the top.
        datRows = pnlData.FindAll(x => x.HEAD_TYPE == "PI");
        int nDetRows = 0;
        for (int i = 0; i < datRows.Count; i++)
        {
            bool blnBoldHead = datRows[i].H_A == 'H' || datRows[i].SR.Equals(999);
            bool blnShowBoth = !(datRows[i].P_HEAD_ID != 0 && datRows[i].EXPANDED) || datRows[i].SR.Equals(999);
            // Skips one index before every top-level expanded head after the first, matching the
            // spacer rule on the expense side.
            if (i > 0 && datRows[i].H_A == 'H' && datRows[i].LVL_SPACE == 0 & datRows[i].EXPANDED) nDetRows++;
            nSpace = (Int16)(datRows[i].LVL_SPACE * nIndent);
            if (nSpace < 1) nSpace = 5;
            // The income side is longer than the rows built so far, so rows are appended. For
            // example, with 4 rows and nDetRows at 5 for a new top-level head, a spacer is added
            // at index 4 and the income row at index 5.
            if (detailRows.Count <= nDetRows)
            {
                if (datRows[i].H_A == 'H' && datRows[i].LVL_SPACE == 0 && datRows[i].EXPANDED)
                {
                    if (detailRows.Count < nDetRows) detailRows.Add(new() { ACC_NAME_R = "\u00A0" });
                }
                detailRows.Add(new M_PNLView()
                {
                    SR_NO = (short)i,
                    ACC_NAME_R = datRows[i].ACC_NAME,
                    AMOUNT_R = ((!blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null),
                    TOT_AMT_R = ((blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null)
                });
                if (blnBoldHead) detailRows[^1].CELL_STYLE += $"ACC_NAME_R@font-weight:bold;padding-left:{nSpace}px;|TOT_AMT_R@font-weight:bold;";
                else detailRows[^1].CELL_STYLE += $"ACC_NAME_R@padding-left:{nSpace}px;|TOT_AMT_R@font-weight:bold;";
            }
            else
            {
                // Otherwise the existing row at this index keeps its expense data and gets only
                // its *_R fields filled.
                detailRows[nDetRows].ACC_NAME_R = datRows[i].ACC_NAME;
                detailRows[nDetRows].AMOUNT_R = ((!blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null);
                detailRows[nDetRows].TOT_AMT_R = ((blnBoldHead || blnShowBoth) && datRows[i].AMOUNT != 0 ? datRows[i].AMOUNT : null);
                // A "|" separator is added only when the row already has style entries from the
                // expense side.
                if (blnBoldHead)
                    detailRows[nDetRows].CELL_STYLE += $"{(detailRows[nDetRows].CELL_STYLE.Length>0? "|":"")}ACC_NAME_R@font-weight:bold;padding-left:{nSpace}px;|TOT_AMT_R@font-weight:bold;";
                else
                    detailRows[nDetRows].CELL_STYLE += $"{(detailRows[nDetRows].CELL_STYLE.Length > 0 ? "|" : "")}ACC_NAME_R@padding-left:{nSpace}px;|TOT_AMT_R@font-weight:bold;";
            }
            // Advances once per income row, so income row k lands at index k plus the number of
            // spacers skipped before it.
            nDetRows++;
        }
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Empties the lists bound to the grid when the component is torn down.
    /// </summary>
    void IDisposable.Dispose()
    {
        detColumns.Clear();
        detailRows.Clear();
        pnlData.Clear();
        companyList.Clear();
        yearList.Clear();
        GC.SuppressFinalize(this);
    }
}
