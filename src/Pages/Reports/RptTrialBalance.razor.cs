/*
 * Builds a trial balance report for one company and date range. On first render it reads the
 * period dates, the window size and the company and year lists, and defines two grid column sets.
 * It then has LoadData run the trial-balance stored procedure into allDetRows. UpdateData rebuilds
 * detailRows from that raw set on each view change without querying again. It nets each account's
 * closing balance onto one side, then either styles rows for the columnar view or lays credits and
 * debits side by side. grpBy, formatType and aGroup are the view state that the change handlers
 * set before calling UpdateData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using valbemexCommon.Resources;

using belreTec.Model;
using valbemexCommon.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;

namespace belreTec.Pages.Reports;

[Route("/trialbalance")]
public partial class RptTrialBalance : ComponentBase, IDisposable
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

    private short nCompanyID { get; set; }
    private short nYearID { get; set; }
    private bool loading = false;
    private string reportTitle { get; set; }
    private string pageTitle { get; set; }
    private DateTime fromDate { get; set; }
    private DateTime toDate { get; set; }

    /// <summary>
    /// 1 shows a flat list. 2 groups by P_HEAD (see viewValueChanged), and together with formatType
    /// 1 it turns on the bold and indent styling in UpdateData.
    /// </summary>
    private byte grpBy = 1;
    /// <summary>
    /// 2 selects the two-sided layout that UpdateData builds for detColumns2; other values keep one
    /// row per account for detColumns.
    /// </summary>
    private byte formatType = 2;

    /// <summary>
    /// These defaults hold until first render replaces them with the browser size less fixed
    /// margins.
    /// </summary>
    private int screenHeight = 450;
    private int screenWidth = 250;
    /// <summary>
    /// Grouping keys; this holds P_HEAD only while grpBy is 2 and is emptied by onViewChanged.
    /// </summary>
    private Dictionary<string, string> aGroup = new Dictionary<string, string>();
    private List<DGColumn> detColumns = new List<DGColumn>();
    private List<DGColumn> detColumns2 = new List<DGColumn>();

    /// <summary>
    /// Rows produced by UpdateData for display; they are rebuilt on every view change.
    /// </summary>
    private List<M_TRL_BAL> detailRows = new List<M_TRL_BAL>();
    /// <summary>
    /// Raw query result that UpdateData copies instead of re-querying. The copy holds the same
    /// objects, so the closing amounts and CELL_STYLE written in UpdateData also land on these
    /// rows.
    /// </summary>
    private List<M_TRL_BAL> allDetRows = new List<M_TRL_BAL>();

    private List<string> grpBys = new List<string> { "X", "Group" };
    private List<CompanyList> companyList = new List<CompanyList>();
    private List<M_YEAR> yearList = new List<M_YEAR>();
    private List<M_STD_LIST> formatTypes = new List<M_STD_LIST>();

    async protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            grpBys = new List<string> { localizer["X"], localizer["Group"] };

            reportTitle = localizer["Trial Balance"];
            fromDate = (await Common.GetValue("S_DATE", js)).toDateTime();
            toDate = (await Common.GetValue("E_DATE", js)).toDateTime();
            loading = true;

            int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            // Index 0 is used as height and index 1 as width; for example, 900 and 1600 give 630
            // by 1580.
            screenHeight = aHW[0] - 270;
            screenWidth = aHW[1] - 20;

            companyList = await _dbCmn.GetCompanyList(js);
            nCompanyID = companyList.FirstOrDefault()!.ID;
            formatTypes = await _dbCmn.GetStdList("TRIAL_BAL_VIEW", "", "");
            yearList = await _dbCmn.GetYearList(js);
            // Looks for the year named by the two calendar years of the range, so 2023-04-01 to
            // 2024-03-31 looks for "2023-2024". Without a match, the first listed year is used.
            M_YEAR year = yearList.Find(x => x.YEAR_NAME == fromDate.Year.ToString() + "-" + toDate.Year.ToString());
            if (year == null)
                nYearID = yearList.FirstOrDefault()!.ID;
            else
                nYearID = year.ID;

            // Columnar view: opening, period and closing amounts per account, each split into
            // credit and debit with a footer sum.
            detColumns.AddRange(new DGColumn[] {
                new DGColumn{ Name ="GAP", Width="30px" , Caption="#"},
                new DGColumn{ Name ="P_HEAD", Width="40px" , Visible=false,Caption ="1)"},
                new DGColumn{ Name ="HEAD", Width="40px" , Visible=false,Caption ="2)"},
                new DGColumn{ Name ="ACC_NAME", Width="350px" , Caption = localizer["Particulars"],FooterText = localizer["Total"]  },
                new DGColumn{ Name ="OP_CR_AMT", Width="140px" ,Caption = localizer["Credit"]+"|"+ localizer["Opening"],CellAlignment=CellAlignment.right, InputType = inputType.number_n,Format="N2",FooterText="Sum" },
                new DGColumn{ Name ="OP_DR_AMT", Width="140px" ,Caption = localizer["Debit"]+"|"+ localizer["Opening"] ,CellAlignment=CellAlignment.right, InputType = inputType.number_n,Format="N2",FooterText="Sum"},
                new DGColumn{ Name ="CR_AMT", Width="140px" ,Caption = localizer["Credit"]+"|"+ localizer["During Year"] ,CellAlignment=CellAlignment.right, InputType = inputType.number_n,Format="N2",FooterText="Sum"},
                new DGColumn{ Name ="DR_AMT", Width="140px" ,Caption = localizer["Debit"]+"|"+ localizer["During Year"] ,CellAlignment=CellAlignment.right, InputType = inputType.number_n,Format="N2",FooterText="Sum"},
                new DGColumn{ Name ="CUR_CR_AMT", Width="140px" ,Caption = localizer["Credit"]+"|"+ localizer["Closing"] ,CellAlignment=CellAlignment.right, InputType = inputType.number_n,Format="N2",FooterText="Sum"},
                new DGColumn{ Name ="CUR_DR_AMT", Width="140px" ,Caption = localizer["Debit"]+"|"+ localizer["Closing"] ,CellAlignment=CellAlignment.right,InputType = inputType.number_n,Format="N2",FooterText="Sum"},
            });

            // Two-sided view: credit-balance accounts sit on the left and debit-balance accounts
            // on the right, sharing rows. UpdateData sets the amount footers to group totals.
            detColumns2.AddRange(new DGColumn[] {
                new DGColumn{ Name ="CR_NAME", Width="350px" , Caption = localizer["Particulars"],FooterText = localizer["Total"]  },
                new DGColumn{ Name ="CUR_CR_AMT", Width="150px" ,Caption = localizer["Credit"]+" "+ localizer["Pending"] ,CellAlignment=CellAlignment.right,SuppressZero=true, InputType = inputType.number_n,Format="N2"},
                new DGColumn{ Name ="DR_NAME", Width="350px" , Caption = localizer["Particulars"]+".",FooterText = localizer["Total"]  },
                new DGColumn{ Name ="CUR_DR_AMT", Width="150px" ,Caption = localizer["Debit"]+" "+ localizer["Pending"] ,CellAlignment=CellAlignment.right, SuppressZero=true, InputType = inputType.number_n,Format="N2"},
            });

            // LoadData calls UpdateData itself once the query completes.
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
            // Cleared before the query, so a failed query leaves no old raw rows, while detailRows
            // keeps the previous view because UpdateData is not reached.
            allDetRows.Clear();

            // The company name and the title are separated by "|", which ValbemexReport receives as
            // PageTitle.
            pageTitle = await Common.GetValue("CMP_NAME", js) + "|";
            pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";

            // Renders the new title and the loading state before the awaited query.
            StateHasChanged();
            allDetRows = await _db.GetDataAsync<M_TRL_BAL>("@YEAR.GET_TRIAL_BAL", new { fromDate = fromDate.ToString("yyyy-MM-dd"), toDate = toDate.ToString("yyyy-MM-dd"), nCompanyID = nCompanyID }, CommandType.StoredProcedure);
            UpdateData();
        }
        catch (Exception ex)
        {
            // On success UpdateData clears loading, so the failure path must clear it here.
            loading = false;
            tSrv.ShowError(ex.Message);
            StateHasChanged();
        }
    }
    private void viewValueChanged(byte selectedIndex)
    {
        // Grouping is rebuilt from grpBy, which must already hold the new choice when this runs.
        aGroup.Clear();
        if (grpBy == 2)
        {
            aGroup.Add("P_HEAD", "P_HEAD");
        }
        UpdateData();
    }
    private void UpdateData()
    {
        loading = true;
        StateHasChanged();

        // Restarting from allDetRows means no rows from the previous layout carry over.
        detailRows.Clear();
        detailRows.AddRange(allDetRows);
        for (int j = 0; j < detailRows.Count; j++)
        {
            // The grouped detail view below sets its styles again; other views show none.
            detailRows[j].CELL_STYLE = "";
            // Closing amounts are recomputed from opening plus period each time, so repeat calls
            // give the same result. The net goes on one side: OP_DR 100 + DR 50 = 150 and OP_CR 30
            // + CR 200 = 230 give bal -80, so CUR_CR_AMT becomes 80 and CUR_DR_AMT 0. A zero net
            // leaves both at 0.
            detailRows[j].CUR_CR_AMT = detailRows[j].OP_CR_AMT + detailRows[j].CR_AMT;
            detailRows[j].CUR_DR_AMT = detailRows[j].OP_DR_AMT + detailRows[j].DR_AMT;
            decimal bal = detailRows[j].CUR_DR_AMT - detailRows[j].CUR_CR_AMT;
            if (bal <= 0)
            {
                detailRows[j].CUR_CR_AMT = Math.Abs(bal);
                detailRows[j].CUR_DR_AMT = 0;
            }
            else
            {
                detailRows[j].CUR_CR_AMT = 0;
                detailRows[j].CUR_DR_AMT = bal;
            }
        }
        // CELL_STYLE entries are COLUMN@css joined by "|". SR 1 rows are bold and the others are
        // indented beneath them.
        if (grpBy == 2 && formatType == 1) {
            for (int j = 0; j < detailRows.Count; j++)
            {
                if (detailRows[j].SR.Equals((short)1))
                    detailRows[j].CELL_STYLE = $"ACC_NAME@font-weight:bold;|DR_AMT@font-weight:bold;|CR_AMT@font-weight:bold;";
                else
                    detailRows[j].CELL_STYLE = $"ACC_NAME@padding-left:25px;";
            }
        }
        if (formatType == 2 && detColumns2.Count > 0)
        {
            // Only accounts with a closing balance remain. After netting, each has one nonzero
            // side, so it goes to aCr or aDr. Both are sorted by HEAD so that each group is
            // contiguous.
            detailRows = detailRows.FindAll(x => x.CUR_CR_AMT != 0 || x.CUR_DR_AMT != 0);

            List<M_TRL_BAL> aCr = detailRows.FindAll(x => x.CUR_CR_AMT != 0).OrderBy(x => x.HEAD).ToList();
            List<M_TRL_BAL> aDr = detailRows.FindAll(x => x.CUR_DR_AMT != 0).OrderBy(x => x.HEAD).ToList();
            // aCr and aDr still hold the source rows. The rows added below are new objects, so the
            // layout does not write into allDetRows.
            detailRows.Clear();
            string head = "";
            // Left side: each HEAD gets a bold header row carrying the group total, then one
            // indented row per account, with an empty row between groups. For example, heads H1
            // (A, B) and H2 (C) give the rows H1, A, B, blank, H2, C.
            for (int j = 0; j < aCr.Count; j++)
            {
                if (head != aCr[j].HEAD)
                {
                    if (j > 0)
                        detailRows.Add(new M_TRL_BAL());

                    head = aCr[j].HEAD;
                    detailRows.Add(new M_TRL_BAL
                    {
                        CR_NAME = aCr[j].HEAD,
                        CUR_CR_AMT = aCr.FindAll(x => x.HEAD == head).Sum(x => x.CUR_CR_AMT),
                        CELL_STYLE = "CR_NAME@font-weight:bold;|CUR_CR_AMT@font-weight:bold;text-decoration: underline double;",
                        LEFT = true
                    });
                }
                M_TRL_BAL add = new M_TRL_BAL();
                add.HEAD = aCr[j].HEAD;
                add.CR_NAME = aCr[j].ACC_NAME;
                add.CUR_CR_AMT = aCr[j].CUR_CR_AMT;
                add.CELL_STYLE = $"CR_NAME@padding-left:25px;";
                detailRows.Add(add);
            }
            head = "";
            // The right side fills the same rows from the top. k is the row being written: an
            // existing row is reused while k is inside detailRows, and a new one is appended past
            // the end. Separator, header and detail steps each advance k, so the debit side gets
            // the same header-and-blank layout. For example, head H3 with account D writes H3 onto
            // row 0 and D onto row 1 of the layout above.
            for (int j = 0, k = 0; j < aDr.Count; j++, k++)
            {
                if (head != aDr[j].HEAD)
                {
                    if (j > 0)
                    {
                        if (k < detailRows.Count)
                            k++;
                        else
                        {
                            detailRows.Add(new M_TRL_BAL());
                            k++;
                        }
                    }

                    head = aDr[j].HEAD;
                    M_TRL_BAL row = (detailRows.Count > k) ? detailRows[k] : new M_TRL_BAL();
                    row.DR_NAME = aDr[j].HEAD;
                    row.CUR_DR_AMT = aDr.FindAll(x => x.HEAD == head).Sum(x => x.CUR_DR_AMT);
                    // Styles are appended with a leading "|" so a reused left-side row keeps its
                    // credit styling.
                    row.CELL_STYLE += "|DR_NAME@font-weight:bold;|CUR_DR_AMT@font-weight:bold;text-decoration: underline double;";
                    row.RIGHT = true;
                    if (detailRows.Count > k)
                    {
                        k++;
                    }
                    else
                    {
                        detailRows.Add(row);
                        k++;
                    }
                }

                M_TRL_BAL add = (detailRows.Count > k) ? detailRows[k] : new M_TRL_BAL();
                add.HEAD = aDr[j].HEAD;
                add.DR_NAME = aDr[j].ACC_NAME;
                add.CUR_DR_AMT = aDr[j].CUR_DR_AMT;
                add.CELL_STYLE += $"|DR_NAME@padding-left:25px;";
                if (detailRows.Count <= k)
                    detailRows.Add(add);
            }
            // Footers sum only the group header rows flagged LEFT or RIGHT, so account rows are
            // not counted twice. A row carrying both flags adds its credit to one total and its
            // debit to the other.
            detColumns2.GetColumn("CUR_CR_AMT").FooterText = detailRows.FindAll(x => x.LEFT).Sum(x => x.CUR_CR_AMT).ToString("N2");
            detColumns2.GetColumn("CUR_DR_AMT").FooterText = detailRows.FindAll(x => x.RIGHT).Sum(x => x.CUR_DR_AMT).ToString("N2");
        }
        loading = false;
        StateHasChanged();

    }
    private void onViewChanged(object rowItems)
    {
        // Resets to the ungrouped view; the rows are rebuilt only when rowItems is not null.
        grpBy = 1;
        aGroup.Clear();
        if (rowItems != null)
        {
            UpdateData();
        }
    }

    public void Dispose()
    {
        // Empties the collections the component filled.
        detColumns.Clear();
        detailRows.Clear();
        allDetRows.Clear();
        companyList.Clear();
        yearList.Clear();
        grpBys.Clear();
        aGroup.Clear();
        GC.SuppressFinalize(this);
    }
}
