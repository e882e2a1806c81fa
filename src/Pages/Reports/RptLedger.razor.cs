/*
 * Renders a ledger report page with a filter row above a grouped, read-only data grid: a
 * multi-select account combo, a multi-select book combo and a from/to date picker. On first render
 * it reads the default date range, sizes the grid from the browser window, loads the account and
 * book lists, and defines the grid columns and grouping. The report shell's onLoadClick callback
 * runs LoadData. LoadData sends the selected ids and dates to a stored procedure, computes a
 * running balance per account over the returned rows, and shows or hides the rate and weight
 * columns. The filters, lists and columns are fields shared by rendering and both methods, so
 * LoadData depends on the first-render setup having run.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using static valbemexCommon.Model.Common_Connect;
using valbemexBlazor;
using System.Linq.Expressions;
using System.Data;
using belreTec.Model;
using valbemexBlazor.Controls;

namespace belreTec.Pages.Reports
{
    /// <summary>
    /// Implementing IDisposable lets Blazor call Dispose when the component is removed, which
    /// empties the shared lists.
    /// </summary>
    [Route("/ledger")]
    public class RptLedger : ComponentBase, IDisposable
    {
        private string reportTitle { get; set; }
        /// <summary>
        /// Built by LoadData from the company name, a '|' separator, and then the report title with
        /// the date range.
        /// </summary>
        private string pageTitle { get; set; }
        /// <summary>
        /// Passed to the shell as Loading, and true while the first-render setup runs and during
        /// each load.
        /// </summary>
        private bool loading = false;
        private DateTime fromDate, toDate;
        /// <summary>
        /// Selected account ids. LoadData joins them into COA_ID, and when exactly one is selected
        /// its head id decides whether the rate and weight columns show.
        /// </summary>
        private List<short> aAccIds = new List<short> { };
        /// <summary>
        /// Selected book ids, which LoadData sends as PUR_ID.
        /// </summary>
        private List<short> aBookIds = new List<short> { };
        private List<string> aEjectGrp = new List<string> { "ITEM_ID", "RATE" };
        /// <summary>
        /// All accounts, also searched by LoadData to find the head id of a single selected
        /// account.
        /// </summary>
        private List<AccList> accList = new List<AccList> { };
        /// <summary>
        /// Cash/bank accounts followed by any purchase and then sales accounts.
        /// </summary>
        private List<AccList> bookList = new List<AccList> { };
        /// <summary>
        /// Grid grouping map, filled with one entry on first render.
        /// </summary>
        private Dictionary<string, string> aGroup = new Dictionary<string, string> { };
        /// <summary>
        /// Browser size less fixed margins, and only the height is passed to the grid.
        /// </summary>
        private int screenHeight, screenWidth;
        /// <summary>
        /// Stays null when no default value exists, and then the rate and weight columns are always
        /// hidden for a single account.
        /// </summary>
        private string[] aCostHeadIds;
        private List<valbemexBlazor.Controls.DGColumn> detColumns = new List<valbemexBlazor.Controls.DGColumn> { }; //* Report DataGrid Columns..
        private List<M_LEDGER> detailRows = new List<M_LEDGER> { }; //* Datagrid Row Record...

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match each frame across renders,
        /// and renumbering them changes how updates are diffed.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<ValbemexReport>(0);
            __builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            __builder.AddComponentParameter(2, "PageTitle", pageTitle);
            __builder.AddComponentParameter(3, "Loading", loading);
            __builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
            __builder.AddAttribute(5, "FilterArea", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(6, "table");
                __builder2.OpenElement(7, "tr");
                __builder2.OpenElement(8, "td");
                __builder2.OpenComponent<ValbemexCombo<short, AccList>>(9);
                // No change callback is wired for Values, so LoadData sees the selection only
                // through this same list instance.
                __builder2.AddComponentParameter(10, "Values", aAccIds);
                __builder2.AddComponentParameter(11, "Name", "cmbACC");
                __builder2.AddComponentParameter(12, "DataSource", accList);
                __builder2.AddComponentParameter(13, "FieldValue", "ID");
                __builder2.AddComponentParameter(14, "FieldText", "ACC_NAME");
                __builder2.AddComponentParameter(15, "Caption", (string)localizer["A/c."]);
                __builder2.AddComponentParameter(16, "Disabled", accList.Count == 1);
                __builder2.AddComponentParameter(17, "Multiselection", true);
                __builder2.AddComponentParameter(18, "Style", "width:70px|width:400px");
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(19, "\r\n                ");
                __builder2.OpenElement(20, "td");
                __builder2.OpenComponent<ValbemexCombo<short, AccList>>(21);
                __builder2.AddComponentParameter(22, "Values", aBookIds);
                __builder2.AddComponentParameter(23, "Name", "cmbBOOK");
                __builder2.AddComponentParameter(24, "DataSource", bookList);
                __builder2.AddComponentParameter(25, "FieldValue", "ID");
                __builder2.AddComponentParameter(26, "FieldText", "ACC_NAME");
                __builder2.AddComponentParameter(27, "Caption", (string)localizer["Book"]);
                __builder2.AddComponentParameter(28, "Disabled", accList.Count == 1);
                __builder2.AddComponentParameter(29, "Style", "width:80px|width:400px");
                __builder2.AddComponentParameter(30, "Multiselection", true);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(31, "\r\n                ");
                __builder2.OpenElement(32, "td");
                __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexDate_From_To>(33);
                __builder2.AddComponentParameter(34, "Type", valbemexBlazor.Controls.inputType.Date);
                __builder2.AddComponentParameter(35, "Name", "txtInftDate");
                __builder2.AddComponentParameter(36, "Caption", (string)localizer["Date"]);
                __builder2.AddComponentParameter(37, "ToCaption", (string)localizer["To"]);
                __builder2.AddComponentParameter(38, "Style", "width:90px|width:120px|width:40px|width:120px");
                __builder2.AddComponentParameter(39, "Value", fromDate);
                // Two-way binding writes each date picked back into fromDate, and the next line's
                // callback does the same for toDate.
                __builder2.AddComponentParameter(40, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => fromDate = __value, fromDate))));
                __builder2.AddComponentParameter(41, "ToValue", toDate);
                __builder2.AddComponentParameter(42, "ToValueChanged", RuntimeHelpers.TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => toDate = __value, toDate))));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
                ));
            __builder.AddAttribute(43, "ReportArea", (RenderFragment)(__builder2 =>
            {
                //* Print DataGrid .. 
                __builder2.OpenComponent<DataGridComponent<M_LEDGER>>(44);
                __builder2.AddComponentParameter(45, "Name", "rptGrid");
                // LoadData replaces this list instance, and its final StateHasChanged passes the
                // new list to the grid.
                __builder2.AddComponentParameter(46, "DataItems", detailRows);
                __builder2.AddComponentParameter(47, "Columns", detColumns);
                // screenHeight is 0 until first-render setup finishes, so the grid starts at 0px.
                __builder2.AddComponentParameter(48, "Height", screenHeight.ToString() + "px");
                __builder2.AddComponentParameter(49, "Width", "100%");
                __builder2.AddComponentParameter(50, "Searching", false);
                __builder2.AddComponentParameter(51, "FooterVisible", true);
                __builder2.AddComponentParameter(52, "GroupColumns", aGroup);
                __builder2.AddComponentParameter(53, "GroupAfterEject", aEjectGrp);
                __builder2.AddComponentParameter(54, "GVStatus", valbemexBlazor.Controls.GridViewStatus.Read);
                __builder2.CloseComponent();
            }
                ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// The firstRender guard keeps the setup from running twice, which would append the columns
        /// again and make aGroup.Add throw on the duplicate key.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                reportTitle = localizer["Ledger"];
                fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
                toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();
                // Caps the end date at today, so a stored end date in the future becomes today's
                // date.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;
                loading = true;

                //* Set DataGrid Height & Width..
                int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
                // For a 900-high, 1600-wide window this gives a grid height of 650 and a width of
                // 1580.
                screenHeight = aHW[0] - 250;
                screenWidth = aHW[1] - 20;

                accList = await _dbAccLst.GetAccList(AccTypes.All, "", true);
                bookList = await _dbAccLst.GetAccList(AccTypes.CashBank, "", true);
                List<AccList> aBook = await _dbAccLst.GetAccList(AccTypes.Purchase, "", true);
                // Purchase and sales lists are appended only when non-null and non-empty.
                if (aBook != null && aBook.Count > 0) bookList.AddRange(aBook);
                aBook = await _dbAccLst.GetAccList(AccTypes.Sales, "", true);
                if (aBook != null && aBook.Count > 0) bookList.AddRange(aBook);

                var costAccHeads = await _dbCmn.GetDefValue("ledger", "COST_ACC_HEAD_ID");
                // Comma-separated head ids, for example "4,7" becomes {"4","7"}. No trimming is
                // done, so a stored " 7" would not match head 7.
                if (costAccHeads != null) aCostHeadIds = costAccHeads.VALUE.toString().Split(",");

                // AVG_RATE and TOT_QTY2 start hidden. Amount columns show their sum in the footer,
                // and the balance columns show their last value.
                detColumns.AddRange(new valbemexBlazor.Controls.DGColumn[]
                {
                    new valbemexBlazor.Controls.DGColumn() { Name = "VOU_DATE", Width = "85px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yy", CellAlignment = CellAlignment.Center },
                    new valbemexBlazor.Controls.DGColumn() { Name = "ACC_NAME",  Width = "320px",SubValue = "NARRATION", Caption = localizer["Particulars"], CellAlignment = CellAlignment.Left },
                    new valbemexBlazor.Controls.DGColumn { Name = "TRANS_NAME", Width = "90px", Caption = localizer["Type"], CellAlignment = CellAlignment.Center },
                    new valbemexBlazor.Controls.DGColumn { Name = "VOU_CHR", Width = "50px", Caption = localizer["Vou. Chr."], CellAlignment = CellAlignment.Center },
                    new valbemexBlazor.Controls.DGColumn { Name = "VOU_NO", Width = "80px", Caption = localizer["Vou. No."], InputType = inputType.ButtonLink,
                        ValueMember = "VOU_LINK", CellAlignment = CellAlignment.Center },
                    new valbemexBlazor.Controls.DGColumn { Name = "VOU_REF_NO", Width = "130px", Caption = localizer["Ref. No."], InputType = inputType.ButtonLink,
                        ValueMember = "VOU_LINK", CellAlignment = CellAlignment.Center },

                    new valbemexBlazor.Controls.DGColumn { Name = "AVG_RATE", Width = "120px", Caption = localizer["Rate"], Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Float, Format="N2" },
                    new valbemexBlazor.Controls.DGColumn { Name = "TOT_QTY2", Width = "120px", Caption = localizer["Weight"],  Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Float, Format="N2",
                        FooterText = "Sum" },
                    new valbemexBlazor.Controls.DGColumn { Name = "CR_AMT", Width = "135px", Caption = localizer["Credit"], CellAlignment = CellAlignment.Right, InputType = inputType.Float, Format="N2",
                        FooterText = "Sum" },
                    new valbemexBlazor.Controls.DGColumn { Name = "DR_AMT", Width = "135px", Caption = localizer["Debit"], CellAlignment = CellAlignment.Right, InputType = inputType.Float,Format="N2",
                        FooterText = "Sum" },
                    new valbemexBlazor.Controls.DGColumn { Name = "BAL_AMT", Width = "135px", Caption = localizer["Balance"], CellAlignment = CellAlignment.Right, InputType = inputType.Float,Format="N2",
                        FooterText = "LAST"},
                    new valbemexBlazor.Controls.DGColumn { Name = "BAL_TYPE", Width = "35px", Caption = localizer["."],CellAlignment = CellAlignment.Center, FooterText = "LAST"},
                    }

                  );

                // Groups grid rows by MAIN_ID with MAIN_ACC as the group caption, matching the
                // per-account balance reset in LoadData.
                aGroup.Add("MAIN_ID", "MAIN_ACC");

                loading = false;
                // Lifecycle hooks that run after rendering don't re-render on their own, so this
                // pushes the loaded lists, columns and grid height to the screen.
                StateHasChanged();
            }
        }

        /// <summary>
        /// An exception from the JS or database calls is shown as an error. The loading flag is
        /// cleared when the whole method finishes or fails.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                // Clearing first empties the grid while the new query runs.
                loading = true; detailRows.Clear();
                //* Set Report Header .. 
                pageTitle = (await Common.GetValue("CMP_NAME", js, "")) + "|";
                pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";
                // Renders the new title and the loading state before the database await.
                StateHasChanged();

                // Ids are sent as comma-joined text, so [3,12] becomes "3,12" and an empty
                // selection becomes "". Dates are sent as yyyy-MM-dd.
                var param = new
                {
                    COA_ID = string.Join<short>(',', aAccIds),
                    PUR_ID = string.Join<short>(',', aBookIds),
                    S_DATE = fromDate.ToString("yyyy-MM-dd"),
                    E_DATE = toDate.ToString("yyyy-MM-dd")
                };

                // The result replaces detailRows, and the balance loop below works on the returned
                // order.
                detailRows = await _db.GetDataAsync<M_LEDGER>("@YEAR.GET_LEDGER", param, CommandType.StoredProcedure);

                short nLastAccId = 0; //* This Sum Balance Based as Account Id..
                decimal nBalTot = 0;
                // The balance restarts whenever MAIN_ID differs from the previous row, so one
                // account's rows must be consecutive to share a running total. A first row with
                // MAIN_ID 0 needs no reset, because the total is already 0.
                for (int i = 0; i < detailRows.Count; i++)
                {
                    if (nLastAccId != detailRows[i].MAIN_ID)
                    {
                        nLastAccId = detailRows[i].MAIN_ID; nBalTot = 0;
                    }

                    // Credits add and debits subtract. For example, a debit of 500 gives -500, and
                    // a following credit of 200 gives -300.
                    nBalTot += detailRows[i].CR_AMT;
                    nBalTot -= detailRows[i].DR_AMT;

                    // The sign is dropped and shown by BAL_TYPE instead: -300 displays as 300
                    // "Dr.", while 0 or any positive total displays as "Cr.".
                    detailRows[i].BAL_AMT = Math.Abs(nBalTot * -1);
                    detailRows[i].BAL_TYPE = (nBalTot * -1) <= 0 ? localizer["Cr."] : localizer["Dr."];
                }


                // With no account or several accounts selected, the two columns keep whatever
                // visibility the previous load left.
                if (aAccIds.Count == 1)
                {
                    AccList? acc = accList.Find(x => x.ID == aAccIds[0]);
                    // Matching compares text, so the account's head id must equal one of the
                    // stored entries exactly.
                    if (acc != null && aCostHeadIds != null && Array.IndexOf(aCostHeadIds, acc.ACC_HEAD_ID.toString()) > -1)
                    {
                        detColumns.GetColumn("AVG_RATE").Visible = true;
                        detColumns.GetColumn("TOT_QTY2").Visible = true;
                    }
                    else
                    {
                        detColumns.GetColumn("AVG_RATE").Visible = false;
                        detColumns.GetColumn("TOT_QTY2").Visible = false;
                    }
                }
                loading = false;
            }
            catch (Exception ex)
            {
                // Rows fetched before the failure stay in detailRows, and the message is shown as
                // a toast.
                loading = false;
                tSrv.ShowError(ex.Message);
            }
            // Runs on both the success and the error path, so the grid and the loading indicator
            // update either way.
            StateHasChanged();
        }

        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; }
        [Inject]
        private IAccount_Services _dbAccLst { get; set; }
        [Inject]
        private valbemexCommon.Model.ICommon_Service _dbCmn { get; set; }
        [Inject]
        private ISqlDB _db { get; set; }
        [Inject]
        private IToastService tSrv { get; set; }
        void IDisposable.Dispose()
        {
            // Clears the lists shared with the grid and the combos.
            detColumns.Clear();
            detailRows.Clear();
            accList.Clear();
            aGroup.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
