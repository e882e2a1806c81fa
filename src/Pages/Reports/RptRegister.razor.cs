/*
 * Builds a voucher register report page at /accregister, drawing its whole markup in code rather
 * than Razor markup. The page is hosted in a ValbemexReport shell that holds two areas: a filter
 * row (entry type, date range, voucher character and number range) and a grid of voucher lines. On
 * the first render, the page reads defaults through JS interop and the common service, defines the
 * grid columns, then calls LoadData. LoadData passes the bound filter fields to the GET_VOUCHERS
 * stored procedure and shows the returned rows. Each filter control writes back into its field
 * through a ValueChanged callback, so the report shell's load button always queries the current
 * filter values.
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

    [Route("/accregister")]
    public class RptRegister : ComponentBase, IDisposable
    {
        #region Public Variables....

        /// <summary>
        /// Voucher character filter, passed unchanged to the stored procedure as cSrchChr.
        /// </summary>
        private string? cSrchChr { get; set; }
        private string reportTitle { get; set; } = "Register";
        /// <summary>
        /// Lower and upper voucher-number bounds, edited by the two number inputs and sent as
        /// nSrchFrom and nSrchTo.
        /// </summary>
        private int nSrchFrom { get; set; }
        private int nSrchTo { get; set; }
        private short nAccID { get; set; }
        /// <summary>
        /// Set on first render to the ID of the first entry in yearList.
        /// </summary>
        private short nYearID { get; set; }
        private string? pageTitle { get; set; }

        #endregion

        #region Private Variables....
        [Inject] IJSRuntime js { get; set; } = null!;
        [Inject] IStringLocalizer<Resource> localizer { get; set; } = null!;
        [Inject] IAccount_Services _dbAccLst { get; set; } = null!;
        [Inject] ICommon_Service _dbCmn { get; set; } = null!;
        [Inject] ISqlDB _db { get; set; } = null!;
        [Inject] IToastService tSrv { get; set; } = null!;

        /// <summary>
        /// Both dates hold default(DateTime) until the first render fills them, so the date inputs
        /// show that value on the initial pass.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;

        /// <summary>
        /// Forwarded to the report shell as its Loading flag; LoadData and the first-render setup
        /// raise and clear it around their work.
        /// </summary>
        private bool loading = false;
        private byte rptPayType = 1;
        /// <summary>
        /// Fallback sizes used until the browser dimensions are read after the first render.
        /// </summary>
        private int screenHeight = 450, screenWidth = 250;

        /// <summary>
        /// Selected entry type code, bound two-way to the combo; it defaults to the first filtered
        /// entry type's STD_CODE, or stays empty when none are left.
        /// </summary>
        private string eTypeCode = "";
        /// <summary>
        /// Book name prefixed to the report title; TypeChanged sets it and it starts empty.
        /// </summary>
        private string sBook = "";
        private List<DGColumn> detColumns = [];
        private List<M_VOUCHER> detailRows = [];
        private List<M_STD_LIST> entryTypeList = [];
        private List<AccList> accList = [];
        private List<M_YEAR> yearList = [];
        private List<string?> grpValues = ["બધા", "રોકડ", "બેન્ક"];

        #endregion

        /// <summary>
        /// The report title is sBook, a space, then reportTitle; for example, sBook "Journal" with
        /// reportTitle "Register" gives "Journal Register". The filter and report areas are passed
        /// as RenderFragments, so they are rebuilt each time the shell renders them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexReport>(0);
            builder.AddComponentParameter(1, "ReportTitle", sBook + " " + reportTitle);
            builder.AddComponentParameter(2, "PageTitle", pageTitle);
            builder.AddComponentParameter(3, "Loading", loading);
            builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
            builder.AddComponentParameter(5, "FilterArea", (RenderFragment)BuildFilterArea);
            builder.AddComponentParameter(6, "ReportArea", (RenderFragment)BuildReportArea);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out one table row with three cells; the third cell nests its own table so the
        /// voucher search input and the "To" number sit side by side.
        /// </summary>
        private void BuildFilterArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.OpenElement(1, "tr");

            builder.OpenElement(2, "td");
            builder.OpenComponent<ValbemexCombo<string, M_STD_LIST>>(3);
            builder.AddComponentParameter(4, "Name", "cmbEntryTypeList");
            builder.AddComponentParameter(5, "DataSource", entryTypeList);
            builder.AddComponentParameter(6, "FieldValue", "STD_CODE");
            builder.AddComponentParameter(7, "FieldText", "STD_VALUE");
            builder.AddComponentParameter(8, "Caption", (string)localizer["Type"]);
            builder.AddComponentParameter(9, "ItemChanged", EventCallback.Factory.Create<object>(this, TypeChanged));
            // With a single entry type there is nothing to choose, so the combo is disabled.
            builder.AddComponentParameter(10, "Disabled", entryTypeList.Count == 1);
            builder.AddComponentParameter(11, "Required", true);
            builder.AddComponentParameter(12, "Style", "width:90px|width:200px");
            builder.AddComponentParameter(13, "Value", eTypeCode);
            // Writing the value back keeps the selection; without it, the next render would push
            // the old eTypeCode back into the combo.
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => eTypeCode = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "td");
            builder.OpenComponent<ValbemexDate_From_To>(16);
            builder.AddComponentParameter(17, "Type", inputType.date);
            builder.AddComponentParameter(18, "Name", "txtInftDate");
            builder.AddComponentParameter(19, "Caption", (string)localizer["Date"]);
            builder.AddComponentParameter(20, "ToCaption", (string)localizer["To"]);
            builder.AddComponentParameter(21, "Style", "width:90px|width:120px|width:40px|width:120px");
            builder.AddComponentParameter(22, "Value", fromDate);
            builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            builder.AddComponentParameter(24, "ToValue", toDate);
            builder.AddComponentParameter(25, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "td");
            builder.OpenElement(27, "table");
            builder.OpenElement(28, "tr");

            builder.OpenElement(29, "td");
            builder.OpenComponent<ValbemexText_No>(30);
            builder.AddComponentParameter(31, "Name", "txtSrchFrom");
            builder.AddComponentParameter(32, "Caption", (string)localizer["Voucher"]);
            builder.AddComponentParameter(33, "Style", "width:100px|width:50px;text-align:center|width:100px;text-align:center;");
            builder.AddComponentParameter(34, "Text", cSrchChr);
            builder.AddComponentParameter(35, "TextChanged", EventCallback.Factory.Create<string>(this, value => cSrchChr = value));
            builder.AddComponentParameter(36, "Number", nSrchFrom);
            builder.AddComponentParameter(37, "NumberChanged", EventCallback.Factory.Create<int>(this, value => nSrchFrom = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(38, "td");
            builder.OpenComponent<ValbemexNum<int>>(39);
            builder.AddComponentParameter(40, "Name", "txtPrintTo");
            builder.AddComponentParameter(41, "Caption", (string)localizer["To"]);
            builder.AddComponentParameter(42, "Style", "width:30px|width:150px");
            builder.AddComponentParameter(43, "Value", nSrchTo);
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<int>(this, value => nSrchTo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The grid height comes from screenHeight; for example, a browser height of 900 gives
        /// 600px once the dimensions have been read.
        /// </summary>
        private void BuildReportArea(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridComponent<M_VOUCHER>>(0);
            builder.AddComponentParameter(1, "Name", "rptGrid");
            builder.AddComponentParameter(2, "DataItems", detailRows);
            builder.AddComponentParameter(3, "Columns", detColumns);
            builder.AddComponentParameter(4, "Height", screenHeight.ToString() + "px");
            builder.AddComponentParameter(5, "Width", "100%");
            builder.AddComponentParameter(6, "Searching", false);
            builder.AddComponentParameter(7, "FooterVisible", true);
            builder.AddComponentParameter(8, "GVStatus", GridViewStatus.None);
            builder.CloseComponent();
        }

        /// <summary>
        /// All setup runs only on the first render because JS interop calls are available only
        /// after rendering; later renders skip it, so the columns are added once.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if(firstRender)
            {
                reportTitle = localizer["Register"];
                fromDate = (await Common.GetValue("S_DATE", js, ""))!.toDateTime() ;
                toDate = DateTime.Now.Date;

                loading = true;

                // Index 0 of the returned array feeds the height and index 1 feeds the width; for
                // example, [900, 1600] gives 600 and 1580.
                var aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = aHW[0] - 300; screenWidth = aHW[1] - 20;

                entryTypeList = await _dbCmn.GetStdList("ACC_ENTRY_TYPE", "", "");
                // Keeps only active entries whose STD_ID is 5 or less.
                entryTypeList = entryTypeList.FindAll(x => x.IS_ACTIVE & x.STD_ID <= 5);
                if (entryTypeList.Count > 0)
                    eTypeCode = entryTypeList[0].STD_CODE;

                yearList = await _dbCmn.GetYearList(js);
                // If the year list is empty, FirstOrDefault returns null and reading ID throws.
                nYearID = yearList.FirstOrDefault()!.ID;

                // Each column Name refers to an M_VOUCHER property. Columns with SuppressOn
                // VOUCHER_ID belong to the voucher header (date, character, number, remarks),
                // while line-level columns such as SR_NO, the accounts and the amount do not have
                // it. VOU_NO is a link column whose target is read from VOU_LINK. NET_AMOUNT
                // carries a "Sum" footer.
                detColumns.AddRange(
                [
                    new() {Name = "VOU_DATE", Width = "110px", Caption = localizer["Date"], InputType=inputType.date, Format = "dd-MM-yyyy",
                        CellAlignment=CellAlignment.center, SuppressOn = "VOUCHER_ID" },
                    new() {Name = "VOU_CHR", Width = "50px", Caption = localizer["Vou. Chr."],
                        CellAlignment=CellAlignment.center, SuppressOn = "VOUCHER_ID" },
                    new() {Name = "VOU_NO", Width = "90px" , Caption = localizer["Vou. No."], InputType=inputType.Link, ValueMember="VOU_LINK",
                        CellAlignment=CellAlignment.center, SuppressOn = "VOUCHER_ID" },
                    new() {Name = "SR_NO", Width = "40px" , Caption = localizer["Sr."], CellAlignment=CellAlignment.center },
                    new() {Name = "CR_ACC_NAME", Width = "320px" , Caption = localizer["Cr."] + " " + localizer["A/c."], CellAlignment = CellAlignment.left },
                    new() {Name = "DR_ACC_NAME", Width = "320px" , Caption = localizer["Dr."] + " " + localizer["A/c."], CellAlignment = CellAlignment.left },
                    new() {Name = "VOU_REF_NO", Width = "180px", Caption = localizer["Ref. No."], CellAlignment = CellAlignment.center },
                    new() {Name = "NET_AMOUNT", Width = "150px", Caption = localizer["Amount"], CellAlignment=CellAlignment.right,
                        InputType=inputType.Money, Format="N2", FooterText="Sum" },
                    new() {Name = "NARRATION", Width = "250px", Caption = localizer["Narration"], CellAlignment = CellAlignment.left },
                    new() {Name = "REMARKS", Width = "250px" , Caption = localizer["Remarks"], CellAlignment = CellAlignment.left, SuppressOn = "VOUCHER_ID" },
                ]);

                // LoadData clears loading itself, but setting it again here and calling
                // StateHasChanged makes sure the first-render changes are drawn.
                await LoadData();

                loading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Clears the rows and builds the page title as the company name, a "|" separator, the book
        /// and title, and the date range. It calls StateHasChanged before the query so the spinner
        /// and the new title appear while the data loads.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                loading = true;
                detailRows.Clear();

                pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
                pageTitle += $"{sBook} {reportTitle}  - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";
                StateHasChanged();

                // Maps rptPayType 2 to 1 and 3 to 0; any other value gives null.
                byte? payType = rptPayType == 2 ? 1 :
                                rptPayType == 3 ? 0 : null;

                // The filters travel as properties of an anonymous object; the dates are sent as
                // yyyy-MM-dd text, so any time part is dropped.
                detailRows = await _db.GetDataAsync<M_VOUCHER>("@YEAR.GET_VOUCHERS", new
                {
                    eTypeCode,
                    FDATE = fromDate.ToString("yyyy-MM-dd"),
                    TDATE = toDate.ToString("yyyy-MM-dd"),
                    cSrchChr,
                    nSrchFrom,
                    nSrchTo
                }, CommandType.StoredProcedure);

                loading = false;
            }
            catch (Exception ex)
            {
                loading = false;
                tSrv.ShowError(ex.Message);
            }
            // Runs on both the success and the failure path, so the grid and the loading flag are
            // refreshed either way.
            StateHasChanged();
        }

        /// <summary>
        /// The item is cast to M_STD_LIST, so the combo must pass one of its list items. Changing
        /// the type updates the title prefix only and does not reload the rows.
        /// </summary>
        private void TypeChanged(object item)
        {
            if (item == null) return;
            sBook = ((M_STD_LIST)item).STD_VALUE;
        }

        /// <summary>
        /// Reruns the query with the current filter values.
        /// </summary>
        private async Task PayTypeValueChanged()
        {
            await LoadData();
        }

        #region private class.....

        /// <summary>
        /// Row shape that the stored procedure results are read into; the grid columns select its
        /// properties by name, and VOUCHER_ID is used only as the SuppressOn key and is not shown
        /// as a column.
        /// </summary>
        private class M_VOUCHER
        {
            // Voucher related
            public string? TRANS_TYPE { get; set; }
            public string? TRANS_NAME { get; set; }
            public string? VOU_CHR { get; set; }
            public int VOU_NO { get; set; }
            public DateTime VOU_DATE { get; set; }
            public int SR_NO { get; set; }

            // Accounts
            public string? CR_ACC_NAME { get; set; }
            public string? DR_ACC_NAME { get; set; }

            // Reference and Amounts
            public string? VOU_REF_NO { get; set; }
            public decimal NET_AMOUNT { get; set; }
            public string? NARRATION { get; set; }
            public string? REMARKS { get; set; }

            public string? REF_ACC_NAME { get; set; }

            public string? VOU_LINK { get; set; }

            //Internal Column
            public int VOUCHER_ID { get; set; }
        }
        #endregion

        /// <summary>
        /// Empties the lists the page owns when the component is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            detColumns.Clear();
            detailRows.Clear();
            entryTypeList.Clear();
            yearList.Clear();

            grpValues.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
