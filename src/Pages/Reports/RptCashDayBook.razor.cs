/*
 * Renders a cash day book page: a filter bar with a cash account, a date range and a
 * Summary/Details choice, above a grid grouped by voucher date. After the first render the
 * component loads its defaults and grid columns, then calls LoadData, which the report's load
 * button and the view radio also call. LoadData fetches entries from a stored procedure and splits
 * them into left entries (DR_ columns, captioned Incomes) and right entries (CR_ columns,
 * captioned Expenses). It merges the two sides day by day into paired grid rows. Each day ends
 * with total and closing-balance rows, and the closing balance is carried into the next day as its
 * opening row.
 */
#pragma warning disable CS1998, CS8618
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using System.Data;

namespace belreTec.Pages.Reports;
/// <summary>
/// Markup is built in code through BuildRenderTree, and the fields used there are read at each
/// render, so field changes appear only after a re-render.
/// </summary>
[Route("/cashdaybook")]
public class RptCashDayBook : ComponentBase, IDisposable
{
    #region Properties
    /// <summary>
    /// Passed to the report host as Loading; set while data is fetched and cleared in both the
    /// success and error paths of LoadData.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// Chooses the grid layout in OnAfterRenderAsync: 2 gives one shared set of columns, any other
    /// value gives the paired DR_/CR_ columns that LoadData fills.
    /// </summary>
    private byte nLedgerType = 0;
    /// <summary>
    /// LoadData asks the stored procedure for a summary only when this is 1, and shows the voucher
    /// number columns only when it is 2.
    /// </summary>
    private byte rptType = 1;
    /// <summary>
    /// Grid height in pixels; after the first render it becomes the browser height minus 260.
    /// </summary>
    private int screenHeight = 450;
    private int screenWidth = 250;
    private string reportTitle { get; set; } = "";
    /// <summary>
    /// Built once on the first render; LoadData only toggles the visibility of the voucher number
    /// columns.
    /// </summary>
    private List<DGColumn> detColumns = new List<DGColumn>();
    /// <summary>
    /// Rebuilt on every load, including the synthetic header, total, closing and opening rows.
    /// </summary>
    private List<M_ROJMEL> detailRows = new List<M_ROJMEL>();
    /// <summary>
    /// Radio captions; replaced with localized text after the first render.
    /// </summary>
    private List<string> sdRptType = new List<string> { "Summary", "Details" };
    private List<AccList> accList = new List<AccList>();
    private List<M_STD_LIST> ledgerTypeList = new List<M_STD_LIST>();
    /// <summary>
    /// Passed to the grid as GroupColumns; VOU_DATE is added once after the first render.
    /// </summary>
    private Dictionary<string, string> aGroup = new Dictionary<string, string>();

    [Inject] private IJSRuntime js { get; set; } = null!;
    [Inject] private IStringLocalizer<Resource> localizer { get; set; } = null!;
    [Inject] private IAccount_Services _dbAccLst { get; set; } = null!;
    [Inject] private ICommon_Service _dbCmn { get; set; } = null!;
    [Inject] private ISqlDB _db { get; set; } = null!;
    [Inject] private IToastService tSrv { get; set; } = null!;

    /// <summary>
    /// Both ends start on the same day; see OnAfterRenderAsync.
    /// </summary>
    DateTime fromDate, toDate;
    /// <summary>
    /// Selected cash account; below 1 LoadData skips the query.
    /// </summary>
    private short nAccID { get; set; }
    private string pageTitle { get; set; }
    #endregion Properties

    #region Layout

    /// <summary>
    /// Wraps everything in a ValbemexReport host whose onLoadClick runs LoadData; the filter and
    /// report areas are render fragments, so they pick up the current field values each time the
    /// component renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddAttribute(5, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(6, "table");
            filter.OpenElement(7, "tr");

            filter.OpenElement(8, "td");
            // Account picker over the cash accounts loaded on first render; a selection only
            // stores nAccID, and the data reloads through the load button.
            filter.OpenComponent<ValbemexCombo<short, AccList>>(9);
            filter.AddComponentParameter(10, "Name", "cmbCOMPANY");
            filter.AddComponentParameter(11, "DataSource", accList);
            filter.AddComponentParameter(12, "FieldValue", "ID");
            filter.AddComponentParameter(13, "FieldText", "ACC_NAME");
            filter.AddComponentParameter(14, "Caption", localizer["A/c."].Value);
            filter.AddComponentParameter(15, "Style", "width:70px|width:400px");
            filter.AddComponentParameter(16, "Value", nAccID);
            filter.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<short>(this, value => nAccID = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(19, "td");
            // The two callbacks write fromDate and toDate without reloading.
            filter.OpenComponent<ValbemexDate_From_To>(20);
            filter.AddComponentParameter(21, "Type", inputType.Date);
            filter.AddComponentParameter(22, "Name", "txtInftDate");
            filter.AddComponentParameter(23, "Caption", localizer["Date"].Value);
            filter.AddComponentParameter(24, "ToCaption", localizer["To"].Value);
            filter.AddComponentParameter(25, "Style", "width:90px|width:130px|width:40px|width:130px");
            filter.AddComponentParameter(26, "Value", fromDate);
            filter.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            filter.AddComponentParameter(28, "ToValue", toDate);
            filter.AddComponentParameter(29, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(31, "td");
            // ValueChanged stores rptType, while ItemChanged reloads through rptTypeChanged.
            filter.OpenComponent<ValbemexRadioB>(32);
            filter.AddComponentParameter(33, "Name", "radRptType");
            filter.AddComponentParameter(34, "Caption", localizer["View"].Value);
            filter.AddComponentParameter(35, "Values", sdRptType);
            filter.AddComponentParameter(36, "ItemChanged", EventCallback.Factory.Create<byte>(this, rptTypeChanged));
            filter.AddComponentParameter(37, "Style", "width:80px|width:240px");
            filter.AddComponentParameter(38, "Value", rptType);
            filter.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => rptType = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));
        builder.AddAttribute(40, "ReportArea", (RenderFragment)(report =>
        {
            // Height follows the browser height measured on the first render.
            report.OpenComponent<DataGridComponent<M_ROJMEL>>(41);
            report.AddComponentParameter(42, "Name", "rptGrid");
            report.AddComponentParameter(43, "DataItems", detailRows);
            report.AddComponentParameter(44, "Columns", detColumns);
            report.AddComponentParameter(45, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(46, "Width", "100%");
            report.AddComponentParameter(47, "Searching", false);
            report.AddComponentParameter(48, "FooterVisible", false);
            report.AddComponentParameter(49, "GroupColumns", aGroup);
            report.AddComponentParameter(50, "GVStatus", GridViewStatus.None);
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion Layout

    #region Events

    /// <summary>
    /// Setup runs after the first render because it needs JS interop for stored values and browser
    /// size.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Day Book (Cash)"];
            sdRptType = new List<string> { localizer["Summary"], localizer["Details"] };
            // toDate becomes the earlier of today and the E_DATE value; if that value converts to
            // a date before today, it wins, and fromDate then takes the same day.
            string lastDt = await Common.GetValue("E_DATE", js);
            toDate = DateTime.Now.Date > lastDt.toDateTime() ? lastDt.toDateTime() : DateTime.Now.Date;
            fromDate = toDate;
            loading = true;
            // Expects [height, width]; for example a height of 900 gives a 640px grid.
            int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0] - 260;
            screenWidth = aHW[1] - 20;
            ledgerTypeList = await _dbCmn.GetStdList("CASHBOOK_TYPE");
            accList = await _dbAccLst.GetAccList(AccTypes.Cash);
            // The saved default is used only if it matches a loaded cash account; otherwise the
            // first account is taken, and with an empty list nAccID stays 0.
            var defVal = (await _dbCmn.GetDefValue("cashdaybook", "DEF_ACC_ID"));
            if (defVal != null && accList.Find(x => x.ID == (short)defVal.VALUE.toInteger()) != null) nAccID = (short)defVal.VALUE.toInteger();
            if (accList.Count > 0 && nAccID == 0) nAccID = accList[0].ID;

            // In the paired layout the column names match the DR_ and CR_ fields LoadData fills,
            // and captions joined with '|' share their second part, Incomes or Expenses, across
            // one side.
            if (nLedgerType == 2)
            {
                detColumns.AddRange(new DGColumn[]{ 
                            new DGColumn() { Name = "VOU_NO", Width="80px", Caption = localizer["Vou. No."], InputType = inputType.LinkBtn, ValueMember = "DR_VOU_LINK", CellAlignment=CellAlignment.Center },  
                            new DGColumn() { Name = "VOU_TYPE", Width="100px", Caption = localizer["Type"],CellAlignment=CellAlignment.Center},  
                            new DGColumn() { Name = "ACC", Width="340px",SubValue="NARRATION", Caption = localizer["Particulars"],CellAlignment=CellAlignment.Left},  
                            new DGColumn() { Name = "DR_AMT", Width="130px", Caption = localizer["Incomes"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "CR_AMT", Width="130px", Caption = localizer["Expenses"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true}}); 
            }
            else 
            {
                detColumns.AddRange(new DGColumn[]{
                            new DGColumn() { Name = "VOU_DATE", Width="90px", Visible=false, Caption = localizer["Date"], InputType = inputType.Date , Format="dd-MM-yyyy", CellAlignment=CellAlignment.Center },  
                            new DGColumn() { Name = "DR_VOU_NO", Width="80px", Caption = localizer["Incomes"] + " " + localizer["Vou. No."], InputType = inputType.LinkBtn, ValueMember = "DR_VOU_LINK", CellAlignment=CellAlignment.Center },  
                            new DGColumn() { Name = "DR_ACC", Width="340px",SubValue="DR_NARRATION", Caption = localizer["Particulars"] + "|" + localizer["Incomes"],CellAlignment=CellAlignment.Left },  
                            new DGColumn() { Name = "DR_AMT", Width="130px", Caption = localizer["Cash"] + "|" + localizer["Incomes"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "DR_DBT_AMT", Width="135px", Caption = localizer["Credit"] + "|" + localizer["Incomes"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "DR_TOT_AMT", Width="135px", Caption = localizer["Total"] + "|" + localizer["Incomes"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "CR_VOU_NO", Width="80px", Caption = localizer["Expenses"] + " " + localizer["Vou. No."], InputType = inputType.LinkBtn, ValueMember = "CR_VOU_LINK", CellAlignment=CellAlignment.Center },  
                            new DGColumn() { Name = "CR_ACC", Width="340px",SubValue="CR_NARRATION", Caption = localizer["Particulars"] + "|" + localizer["Expenses"], CellAlignment=CellAlignment.Left },  
                            new DGColumn() { Name = "CR_AMT", Width="130px", Caption = localizer["Cash"] + "|" + localizer["Expenses"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "CR_DBT_AMT", Width="135px", Caption = localizer["Debit"] + "|" + localizer["Expenses"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true},  
                            new DGColumn() { Name = "CR_TOT_AMT", Width="135px", Caption = localizer["Total"] + "|" + localizer["Expenses"], CellAlignment=CellAlignment.Right, InputType = inputType.Number,Format="N2",SuppressZero=true}}); 
            }

            // This block runs only on the first render, so the key is added once.
            aGroup.Add("VOU_DATE", "VOU_DATE");
            await LoadData();
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Reloads when the view radio changes item.
    /// </summary>
    private async Task rptTypeChanged() { await LoadData(); }
    /// <summary>
    /// Rebuilds detailRows by walking the sorted left and right entries with one cursor each,
    /// filling one row per pass from whichever entries fall on the current day, then closing each
    /// day.
    /// </summary>
    private async Task LoadData()
    {
        try
        {
            // The title is built before the account check, so it changes even with no account;
            // that early return also skips the StateHasChanged at the end.
            pageTitle = await Common.GetValue("CMP_NAME", js) + "|";
            pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";	
            if (nAccID < 1) return;
            loading = true;
            StateHasChanged();
            // Dates are sent as yyyy-MM-dd strings; SUMMARY is true only for rptType 1, and
            // LEDGER_TYPE is always 1.
            List<V_DAY_BOOK> dayBook = await _db.GetDataAsync<V_DAY_BOOK>("@YEAR.GET_DAY_BOOK", new{ ACC_ID=nAccID, FROM_DATE=fromDate.ToString("yyyy-MM-dd"),TO_DATE=toDate.ToString("yyyy-MM-dd"),SUMMARY=(rptType==1),LEDGER_TYPE=1}, CommandType.StoredProcedure);
            detailRows.Clear();
            var cLeftAcc = "";
            var cRightAcc = "";
            // SIDE 'L' entries fill the DR_ columns and 'R' entries the CR_ columns; nL and nR are
            // their cursors.
            List<V_DAY_BOOK> aL = dayBook.FindAll(x => x.SIDE == 'L');
            List<V_DAY_BOOK> aR = dayBook.FindAll(x=>x.SIDE=='R');
            // nTotRows grows only on header rows and its limit just caps the loop; the loop ends
            // at the break once nL + nR reaches dayBook.Count.
            var nTotRows = Math.Max(aL.Count, aR.Count) + 3;
            var nL = 0;	
            var nR = 0;
            // lastDate is the day being filled and newDate the next pending day; a year below 2000
            // means not set, which DateTime.MinValue satisfies.
            var lastDate = DateTime.Now.Date;
            var newDate = DateTime.MinValue;
            // Seeded from the first row as returned, before sorting; the left side can move it
            // earlier.
            if (dayBook.Count > 0) lastDate = dayBook[0].VOU_DATE;
            // Sorting by date, parent account and voucher number keeps a parent's entries
            // together, so one header row can precede them.
            aL = aL.OrderBy(x => x.VOU_DATE).ThenBy(x => x.P_ACC_NAME).ThenBy(x => x.VOU_NO).ToList();	
            aR = aR.OrderBy(x => x.VOU_DATE).ThenBy(x => x.P_ACC_NAME).ThenBy(x => x.VOU_NO).ToList();
            while (nTotRows < 10000000)
            {
                var row = new M_ROJMEL();
                newDate = DateTime.MinValue;
                bool lOpening = false, leftGrp = false, rightGrp = false;
    			// Moves lastDate back to the next left date when that date is earlier; the right
    			// side gets no such adjustment.
    			if (aL.Count > nL && (lastDate.Year < 2000 || lastDate > aL[nL].VOU_DATE)) lastDate = aL[nL].VOU_DATE; 			// Left
    			if (aL.Count > nL && lastDate == aL[nL].VOU_DATE)
                {
                    row.VOU_DATE = aL[nL].VOU_DATE;
                    // A new parent account that differs from the entry's own account gets a header
                    // row carrying the parent's TOT_AMT. nL is not advanced, so the same entry is
                    // written as a detail line on the next pass, when cLeftAcc already matches.
                    if (cLeftAcc != aL[nL].P_ACC_NAME && aL[nL].ACC_NAME != aL[nL].P_ACC_NAME && !aL[nL].P_ACC_NAME.isEmpty())
                    {
                        cLeftAcc = aL[nL].P_ACC_NAME;
                        row.DR_ACC = aL[nL].P_ACC_NAME;
                        row.DR_TOT_AMT = aL[nL].TOT_AMT;
                        row.CELL_STYLE += "DR_ACC@font-weight:bold;|DR_TOT_AMT@font-weight:bold;text-decoration: underline overline;|";
                        leftGrp = true; nTotRows++;
                    }
                    else
                    {
                        // Opening entries are found by "OPENING" in the account name in any case,
                        // and are shown under a localized caption, bold and right aligned.
                        lOpening = aL[nL].ACC_NAME.ToUpper().Contains("OPENING");
                        row.DR_VOU_NO = aL[nL].VOU_NO;
                        row.DR_NARRATION = aL[nL].NARRATION;
                        row.DR_ACC = lOpening ? localizer["Opening Amount"] : aL[nL].ACC_NAME;
                        // Lines whose shown name differs from the parent are indented 30px.
                        if (row.DR_ACC != aL[nL].P_ACC_NAME)
                        {
                            row.CELL_STYLE += "DR_ACC@padding-left:30px;" + (lOpening ? "font-weight:bold;text-align:right;|DR_TOT_AMT@font-weight:bold;text-decoration: underline overline;" : "") + "|"; 
                        }
                        row.DR_AMT = aL[nL].CASH_AMT;
                        row.DR_DBT_AMT = aL[nL].OTHER_AMT;
                        // DR_TOT_AMT is set only for entries without a parent, because the
                        // parent's header row already carries the total, so the day total counts
                        // each amount once.
                        if(aL[nL].P_ACC_NAME.isEmpty()) row.DR_TOT_AMT=aL[nL].TOT_AMT;
                        row.DR_VOU_LINK = aL[nL].VOU_LINK;
                    }
                    if (!leftGrp)  nL++;
                    // newDate was reset at the top of the pass, so this takes the next left date.
                    if (aL.Count > nL && newDate.Year < 2000) newDate = aL[nL].VOU_DATE;
                }
    			// After a left opening entry the right side waits for the next row, so the opening
    			// stands alone.
    			if (aR.Count > nR &&!lOpening && lastDate == aR[nR].VOU_DATE)			
                {
                    row.VOU_DATE = aR[nR].VOU_DATE;
                    // Same header-then-detail handling as the left side, for the CR_ columns.
                    if (cRightAcc != aR[nR].P_ACC_NAME && aR[nR].ACC_NAME != aR[nR].P_ACC_NAME && !aR[nR].P_ACC_NAME.isEmpty())
                    {
                        cRightAcc = aR[nR].P_ACC_NAME;
                        row.VOU_DATE = aR[nR].VOU_DATE;
                        row.CR_ACC = aR[nR].P_ACC_NAME;
                        row.CR_TOT_AMT = aR[nR].TOT_AMT;
                        row.CELL_STYLE += "CR_ACC@font-weight:bold;|CR_TOT_AMT@font-weight:bold;text-decoration: underline overline;|";
                        rightGrp = true;nTotRows++;
                    }
                    else
                    {
                        lOpening = aR[nR].ACC_NAME.ToUpper().Contains("OPENING");
                        row.CR_VOU_NO = aR[nR].VOU_NO;
                        row.CR_NARRATION = aR[nR].NARRATION;
                        row.CR_ACC = lOpening ? localizer["Opening Amount"] : aR[nR].ACC_NAME;
                        if (row.CR_ACC != aR[nR].P_ACC_NAME)
                        {
                            row.CELL_STYLE += "CR_ACC@padding-left:30px;" + (lOpening ? "font-weight:bold;text-align:right;|CR_TOT_AMT@font-weight:bold;text-decoration: underline overline;" : "") + "|"; 
                        }
                        row.CR_AMT = aR[nR].CASH_AMT;
                        row.CR_DBT_AMT = aR[nR].OTHER_AMT;
                        if(aR[nR].P_ACC_NAME.isEmpty()) row.CR_TOT_AMT=aR[nR].TOT_AMT;
                        row.CR_VOU_LINK = aR[nR].VOU_LINK  ;
                    }
                    if (!rightGrp) nR++;
                }
                // newDate tracks the earliest date still pending on either side once this row is
                // filled. It tells whether the current day ends after this row and which day's opening
                // line follows.
                if (aL.Count > nL && (newDate.Year < 2000 || newDate > aL[nL].VOU_DATE)) newDate = aL[nL].VOU_DATE;
                if (aR.Count > nR && (newDate.Year < 2000 || newDate > aR[nR].VOU_DATE)) newDate = aR[nR].VOU_DATE;
                detailRows.Add(row);
                // The day is not closed after a header row, whose entry is still pending, or while
                // more entries remain on the same date; it is always closed once every entry is
                // used.
                if (!(leftGrp || rightGrp || lastDate == newDate)  || (dayBook.Count <= nL + nR))
                { 
                    var totRow = new M_ROJMEL() { VOU_DATE = lastDate };
                    // Sums cover every row already dated lastDate, including headers and the
                    // carried opening row.
                    totRow.DR_AMT = detailRows.Where(Q=>Q.VOU_DATE==lastDate).Sum(R => R.DR_AMT);
                    totRow.CR_AMT = detailRows.Where(Q => Q.VOU_DATE == lastDate).Sum(R => R.CR_AMT);
                    totRow.DR_DBT_AMT = detailRows.Where(Q => Q.VOU_DATE == lastDate).Sum(R => R.DR_DBT_AMT);
                    totRow.CR_DBT_AMT = detailRows.Where(Q => Q.VOU_DATE == lastDate).Sum(R => R.CR_DBT_AMT);
                    totRow.DR_TOT_AMT = detailRows.Where(Q => Q.VOU_DATE == lastDate).Sum(R => R.DR_TOT_AMT); 
                    totRow.CR_TOT_AMT = detailRows.Where(Q => Q.VOU_DATE == lastDate).Sum(R => R.CR_TOT_AMT); 
                    totRow.CELL_STYLE = "DR_AMT@font-weight:bold;text-decoration:overline;|CR_AMT@font-weight:bold;text-decoration:overline;";
                    totRow.CELL_STYLE += "|DR_DBT_AMT@font-weight:bold;text-decoration:overline;|CR_DBT_AMT@font-weight:bold;text-decoration:overline;";
                    totRow.CELL_STYLE += "|DR_TOT_AMT@font-weight:bold;text-decoration:overline;|CR_TOT_AMT@font-weight:bold;text-decoration:overline;";
                    // The total row is added only when the day has more than one row.
                    if (detailRows.Where(Q => Q.VOU_DATE == lastDate).Count() > 1) detailRows.Add(totRow);
                    // The closing balance uses the cash columns only: incomes of 500, including an
                    // opening of 300, and expenses of 200 give 300.
                    var nBalTot=totRow.DR_AMT-totRow.CR_AMT;
                    var closeRow = new M_ROJMEL() { VOU_DATE = lastDate, CR_ACC = localizer["Closing Amount"], CR_AMT = nBalTot };
                    closeRow.CELL_STYLE += "CR_ACC@font-weight:bold;text-align:right;|CR_AMT@font-weight:bold;text-decoration: underline overline;|";
                    detailRows.Add(closeRow);
                    // The closing amount reappears as an opening row dated newDate, so it is
                    // counted in that day's sums.
                    if (lastDate != newDate && newDate.Year >= 2000)
                    {
                        var openRow = new M_ROJMEL() { VOU_DATE = newDate, DR_ACC = localizer["Opening Amount"], DR_AMT = nBalTot,DR_TOT_AMT=nBalTot };
                        openRow.CELL_STYLE += "DR_ACC@font-weight:bold;text-align:right;|DR_TOT_AMT@font-weight:bold;text-decoration: underline overline;|";
                        detailRows.Add(openRow);
                    }
                    // Parent names are cleared so header rows repeat on the new day.
                    lastDate = newDate;cRightAcc=cLeftAcc = "";
                    if (dayBook.Count <= nL + nR) { break; }
                }
            }
            // Drops rows dated in 2000 or earlier, such as the empty first row when there is no
            // data; then only a zero Closing Amount row dated today remains.
            detailRows = detailRows.FindAll(x => x.VOU_DATE.Year > 2000);
            if (detColumns.Count > 0)
            {
                // Voucher number columns are shown only in the Details view.
                detColumns.GetColumn("DR_VOU_NO").Visible=rptType==2; detColumns.GetColumn("CR_VOU_NO").Visible=rptType==2;
            }

            loading = false;
        }
        catch (Exception ex)
        {
            // The error shows as a toast, and detailRows keeps whatever it held when the exception
            // was thrown.
            loading = false;
            tSrv.ShowError(ex.Message);
        }
        StateHasChanged();
    }
    /// <summary>
    /// Empties the component's lists when the page is disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        detColumns.Clear();
        detailRows.Clear();
        sdRptType.Clear();
        accList.Clear();
        aGroup.Clear();
        GC.SuppressFinalize(this);
    }

    #endregion Events

    /// <summary>
    /// One entry from GET_DAY_BOOK: SIDE picks the column pair and P_ACC_NAME the parent for header
    /// rows. CASH_AMT, OTHER_AMT and TOT_AMT fill the cash, other and total columns.
    /// </summary>
    class V_DAY_BOOK
    {
        public DateTime VOU_DATE { get; set; }
        public string VOU_TYPE { get; set; }
        public string VOU_NO { get; set; }
        public string P_ACC_NAME { get; set; }
        public string ACC_NAME { get; set; }
        public string NARRATION { get; set; }
        public decimal CASH_AMT { get; set; }
        public decimal OTHER_AMT { get; set; }
        public decimal TOT_AMT { get; set; }
        public char SIDE { get; set; }
        public string VOU_LINK { get; set; }
    }
}
