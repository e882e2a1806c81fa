/*
 * Renders a balance sheet as one grid, with liabilities on the left and assets on the right,
 * inside a report frame that also holds a date-range filter. On the first render the page reads
 * the period and company through Common.GetValue, sizes the grid from the browser window, builds
 * the columns and calls LoadData. LoadData fetches flat rows from the GET_BS stored procedure into
 * pnlData, and UpdateData folds them into the paired rows of detailRows that the grid shows.
 * Picking new dates only stores them; the frame's onLoadClick callback reruns LoadData to apply
 * them.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using System.Data;

namespace belreTec.Pages.Reports
{
    [Route("/balancesheet")]
    public class RptBalanceSheet : ComponentBase
    {
        [Inject] IJSRuntime js { get; set; } = null;
        [Inject] IStringLocalizer<Resource> localizer { get; set; } = null;
        [Inject] private IAccount_Services _dbAccLst { get; set; } = null;
        [Inject] private ICommon_Service _dbCmn { get; set; } = null;
        [Inject] private ISqlDB _db { get; set; } = null;
        [Inject] private IToastService tSrv { get; set; } = null;

        /// <summary>
        /// Grid columns, added once under the firstRender guard; adding them again would duplicate
        /// every column.
        /// </summary>
        List<DGColumn> detColumns = [];
        /// <summary>
        /// One grid line per entry, with a liability in the _L fields and an asset in the _R
        /// fields; UpdateData rebuilds it.
        /// </summary>
        List<M_PNLView> detailRows = [];
        /// <summary>
        /// Raw rows from GET_BS, with both sides mixed and told apart by HEAD_TYPE.
        /// </summary>
        List<M_PNLModel> pnlData = [];

        private string reportTitle { get; set; }
        private string pageTitle { get; set; }
        private short nCompanyID { get; set; }
        private short nYearID { get; set; }
        /// <summary>
        /// fromDate and toDate are bound two-way to the filter picker, and loading drives the
        /// frame's busy state.
        /// </summary>
        DateTime fromDate; DateTime toDate; bool loading = false;
        /// <summary>
        /// Defaults until the first render replaces them with sizes taken from the browser.
        /// </summary>
        int screenHeight = 450; int screenWidth = 250;
        List<CompanyList> companyList = []; List<M_YEAR> yearList = [];

        /// <summary>
        /// The frame gets the title, busy flag and load callback as parameters, and the filter and
        /// grid as render fragments; the fixed sequence numbers let Blazor diff the tree the same
        /// way on every render.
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
                filter.OpenElement(9, "td");
                filter.OpenComponent<ValbemexDate_From_To>(10);
                filter.AddComponentParameter(11, "Type", inputType.Date);
                filter.AddComponentParameter(12, "Name", "txtInftDate");
                filter.AddComponentParameter(13, "Caption", (string)localizer["Date"]);
                filter.AddComponentParameter(14, "ToCaption", (string)localizer["To"]);
                filter.AddComponentParameter(15, "Style", "width:90px|width:120px|width:40px|width:120px");
                filter.AddComponentParameter(16, "Value", fromDate);
                // These callbacks only store the date; no data is reloaded until LoadData runs.
                filter.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
                filter.AddComponentParameter(18, "ToValue", toDate);
                filter.AddComponentParameter(19, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
                filter.CloseComponent();
                filter.CloseElement();
                filter.CloseElement();
                filter.CloseElement();
            }));
            builder.AddAttribute(20, "ReportArea", (RenderFragment)(report =>
            {
                report.OpenComponent<DataGridComponent<M_PNLView>>(21);
                report.AddComponentParameter(22, "Name", "rptGrid");
                // The grid gets references to the lists that UpdateData clears and refills in
                // place, so a redraw is enough to show new rows.
                report.AddComponentParameter(23, "DataItems", detailRows);
                report.AddComponentParameter(24, "Columns", detColumns);
                report.AddComponentParameter(25, "Height", $"{screenHeight}px");
                report.AddComponentParameter(26, "Width", "100%");
                report.AddComponentParameter(27, "Searching", false);
                report.AddComponentParameter(28, "FooterVisible", true);
                report.AddComponentParameter(29, "GVStatus", GridViewStatus.None);
                report.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The JS interop calls below need a rendered page, and this guard limits the setup,
            // including the column AddRange, to a single run.
            if (firstRender)
            {
                loading = true;
                reportTitle = localizer["Balance Sheet"];
                fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
                toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();
                nCompanyID = (short)(await Common.GetValue("CMP_ID", js, "")).toInteger();

                // Index 0 is used as height and index 1 as width; for example, [900, 1600] gives a
                // 700px grid and a screenWidth of 1580.
                int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = aHW[0] - 200; screenWidth = aHW[1] - 20;

                // The first two BL/BA head names by SORT_NO become the captions of the left and
                // right name columns, with localized "Liabilities" and "Assets" used when fewer
                // rows come back.
                List<string> aTitle = await _db.GetDataAsync<string>("SELECT HEAD_NAME FROM @YEAR.M_ACC_HEAD WHERE HEAD_TYPE IN ('BL','BA') ORDER BY SORT_NO");

                yearList = await _dbCmn.GetYearList(js);
                // The year is matched by a name built from the two calendar years; for example,
                // 2023-04-01 to 2024-03-31 looks for "2023-2024", and with no match the first
                // listed year is used.
                M_YEAR year = yearList.Find(x => x.YEAR_NAME == fromDate.Year.ToString() + "-" + toDate.Year.ToString());
                if (year == null) nYearID = yearList.FirstOrDefault().ID; else nYearID = year.ID;

                // There are seven columns: name, amount and total for liabilities, a narrow gap
                // column, then the same three for assets; the asset amount and total captions
                // differ from the liability ones only by a trailing period.
                detColumns.AddRange([new DGColumn{Name="ACC_NAME_L",Width="350px",Caption=aTitle.Count > 0 ? aTitle[0] : localizer["Liabilities"] },
                                 new DGColumn{Name="AMOUNT_L",Width="140px",Caption=localizer["Amount"],CellAlignment=CellAlignment.Right,InputType=inputType.Decimal,Format="N2",FooterText="Sum"},
                                 new DGColumn{Name="TOT_AMT_L",Width="150px",Caption=localizer["Total"],CellAlignment=CellAlignment.Right,InputType=inputType.Decimal,Format="N2",FooterText="Sum"},
                                 new DGColumn{Name="X_GAP",Width="15px",Caption="."},
                                 new DGColumn{Name="ACC_NAME_R",Width="350px",Caption=aTitle.Count > 1 ? aTitle[1] : localizer["Assets"] },
                                 new DGColumn{Name="AMOUNT_R",Width="140px",Caption=localizer["Amount"] + ".",CellAlignment=CellAlignment.Right,InputType=inputType.Decimal,Format="N2",FooterText="Sum"},
                                 new DGColumn{Name="TOT_AMT_R",Width="150px",Caption=localizer["Total"] + ".",CellAlignment=CellAlignment.Right,InputType=inputType.Decimal,Format="N2",FooterText="Sum"},
                             ]);

                await LoadData();

                loading = false;
                StateHasChanged();
            }
        }
        async Task LoadData()
        {
            try
            {
                loading = true;
                pnlData.Clear();

                // The title is the company name and a pipe, then the report title with the period,
                // as in "name|Balance Sheet - ( from  To  to )".
                pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
                pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";

                // This redraw shows the busy state and the new title before the stored procedure
                // call.
                StateHasChanged();
                detailRows.Clear();
                // Dates are sent as yyyy-MM-dd strings, and the @YEAR prefix is part of the
                // procedure name as written, as in the head-name query.
                pnlData = await _db.GetDataAsync<M_PNLModel>("@YEAR.GET_BS", new
                {
                    SDATE = fromDate.ToString("yyyy-MM-dd"),
                    EDATE = toDate.ToString("yyyy-MM-dd"),
                    CMPID = nCompanyID,
                    MODE = 1
                }, CommandType.StoredProcedure);

                UpdateData();
                loading = false;
            }
            catch (Exception ex)
            {
                // If the query fails, the message goes to a toast and the grid stays empty,
                // because detailRows was already cleared.
                loading = false;
                tSrv.ShowError(ex.Message);
            }
            StateHasChanged();
        }
        void UpdateData()
        {
            loading = true;
            // Each indent level adds 20px of left padding; LVL_SPACE 2 gives 40px, and level 0
            // gets 5px through the floor below.
            short spaceLength = 20;
            StateHasChanged(); detailRows.Clear();

            short nPaddingLeft;

            //Liability
            List<M_PNLModel> datRows = pnlData.FindAll(x => x.HEAD_TYPE == "BL");
            for (int R = 0; R < datRows.Count; R++)
            {
                // Heads and rows whose SR is 999 are drawn bold.
                bool lblBold = datRows[R].H_A == 'H' || datRows[R].SR.Equals((short)999);
                // lShowBoth is false only for an expanded row that has a parent head, unless SR is
                // 999; it decides whether the amount appears in one column or both.
                bool lShowBoth = !(datRows[R].P_HEAD_ID != 0 && datRows[R].EXPANDED) || datRows[R].SR.Equals((short)999);

                // Each top-level expanded head except the first is preceded by a blank row, whose
                // right name holds a non-breaking space.
                if (R > 0 && datRows[R].H_A == 'H' && datRows[R].LVL_SPACE == 0 && datRows[R].EXPANDED)
                    detailRows.Add(new M_PNLView { ACC_NAME_R = "\u00A0" });

                nPaddingLeft = (short)(datRows[R].LVL_SPACE * spaceLength);
                if (nPaddingLeft < 1) nPaddingLeft = 5;

                // Non-bold rows put AMOUNT in the amount column, bold rows put it in the total
                // column, and rows with lShowBoth put it in both; a zero amount leaves both empty.
                // For example, a nested expanded head shows only a total.
                detailRows.Add(new M_PNLView
                {
                    SR_NO = (short)R,
                    ACC_NAME_L = datRows[R].ACC_NAME,
                    AMOUNT_L = (!lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null,
                    TOT_AMT_L = (lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null
                }); if(lblBold)
                    detailRows[detailRows.Count-1].CELL_STYLE = $"ACC_NAME_L@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_L@font-weight:bold;";
                else
                    detailRows[detailRows.Count - 1].CELL_STYLE+= $"ACC_NAME_L@padding-left:{nPaddingLeft}px;|TOT_AMT_L@font-weight:bold;";
            }

            //Assets
            datRows = pnlData.FindAll(x => x.HEAD_TYPE == "BA");
            // dr is the detailRows index for the next asset, so assets fill the right side of the
            // liability rows from the top down.
            int dr = 0;
            for (int R = 0; R < datRows.Count; R++)
            {
                bool lblBold = datRows[R].H_A == 'H' || datRows[R].SR.Equals((short)999);
                bool lShowBoth = !(datRows[R].P_HEAD_ID != 0 && datRows[R].EXPANDED) || datRows[R].SR.Equals((short)999);

                // Skipping one index leaves an empty right cell as the gap before a new top-level
                // expanded asset head, like the spacer row on the liability side.
                if (R > 0 && datRows[R].H_A == 'H' && datRows[R].LVL_SPACE == 0 && datRows[R].EXPANDED) dr++;

                nPaddingLeft = (short)(datRows[R].LVL_SPACE * spaceLength);
                if (nPaddingLeft < 1) nPaddingLeft = 5;

                // While liability rows remain, the asset is written into the right side of row dr,
                // and a pipe separates its styles from any that are already there.
                if (detailRows.Count > dr)
                {
                    detailRows[dr].ACC_NAME_R = datRows[R].ACC_NAME;
                    detailRows[dr].AMOUNT_R = (!lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null;
                    detailRows[dr].TOT_AMT_R = (lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null;

                    if(lblBold)
                        detailRows[dr].CELL_STYLE += (detailRows[dr].CELL_STYLE.Length > 0 ? "|" : "") + $"ACC_NAME_R@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                    else
                        detailRows[dr].CELL_STYLE += (detailRows[dr].CELL_STYLE.Length > 0 ? "|" : "") + $"ACC_NAME_R@padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                }
                else
                {
                    // Past the last liability row, a skipped index may not exist yet, so a blank
                    // row fills it first. For example, with 3 rows and dr moved from 3 to 4, Count
                    // 3 is below 4, so the spacer becomes row 3 and the head becomes row 4.
                    if (datRows[R].H_A == 'H' && datRows[R].LVL_SPACE == 0 && datRows[R].EXPANDED)
                    {
                        if (detailRows.Count < dr)
                            detailRows.Add(new M_PNLView { ACC_NAME_R = "\u00A0" });
                    }
                    detailRows.Add(new M_PNLView
                    {
                        SR_NO = (short)R,
                        ACC_NAME_R = datRows[R].ACC_NAME,
                        AMOUNT_R = (!lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null,
                        TOT_AMT_R = (lblBold | lShowBoth) && datRows[R].AMOUNT != 0 ? (decimal?)datRows[R].AMOUNT : null
                    });
                    if (lblBold)
                        detailRows[detailRows.Count - 1].CELL_STYLE += $"ACC_NAME_R@font-weight:bold;padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                    else
                        detailRows[detailRows.Count - 1].CELL_STYLE += $"ACC_NAME_R@padding-left:{nPaddingLeft}px;|TOT_AMT_R@font-weight:bold;";
                }
                    // dr moves on after every asset, whether it was written into an existing row
                    // or appended.
                    dr++;
            }

            loading = false;
            StateHasChanged();
        }
    }
}
