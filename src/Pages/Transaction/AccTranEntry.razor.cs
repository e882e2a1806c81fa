/*
 * Runs a one-voucher-at-a-time entry screen for cash and bank receipts, cash and bank payments,
 * and journals, with TransType choosing which. On first render it reads the browser height, the
 * fiscal date bounds, the account lists and the page settings, and builds the grid column sets. It
 * may also fill dataItems with voucher IDs, which the pager walks through PageChange. The pager's
 * Add, Edit, Save and Cancel callbacks move values between bindRow (the form model), currRow and
 * the curr_ lists (the values before editing), and the detail and bill-adjustment lists. Pending
 * bills picked in the cellButtonClick dialog go through onOkClicked into allAdjBillDet, and each
 * line's amount is the sum of its adjustments. SaveClick validates, gives new rows real IDs, sets
 * each line's debit and credit accounts, and sends every statement through _db's Beging, AddSql
 * and End calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using belreTec.Model;
using belreTec.Prints;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;
namespace belreTec.Pages.Transaction;
/// <summary>
/// All state lives in the fields below and is shared by the event handlers. Most handlers expect
/// the first-render setup in OnAfterRenderAsync to have run, and recPayValueChanged checks for this
/// through detColumns. IDisposable is used only to empty the lists when the component is removed.
/// </summary>
public class AccTranEntry : ComponentBase, IDisposable
{
    /// <summary>
    /// A value above zero makes OnAfterRenderAsync put this ID into the pager as its only item,
    /// turn on online view and load that voucher. Zero or less falls back to the optional full
    /// list.
    /// </summary>
    [Parameter]
    public int EntryID { get; set; } = 0;
    /// <summary>
    /// OnInitialized and OnParametersSetAsync match RECC, RECB, PAYC and PAYB; any other value gets
    /// the journal page name and labels. Later code reads the REC or PAY prefix of the copy in
    /// curTransType to choose the bill lists, print calls and debit/credit sides.
    /// </summary>
    [Parameter]
    public string TransType { get; set; }="";
    [Inject]
    Blazored.Toast.Services.IToastService tSrv { get; set; } = null;
    [Inject]
    Microsoft.JSInterop.IJSRuntime js { get; set; } = null;
    [Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer<Resource> localizer { get; set; } = null;
    [Inject]
    private valbemexCommon.Model.ICommon_Service _dbCmn { get; set; } = null;
    [Inject]
    private IAccount_Services _dbAccLst { get; set; } = null;
    [Inject]
    private ISqlDB _db { get; set; } = null;
    /// <summary>
    /// Shared by the pager and every input. PageSize 1 shows one voucher per page, PageStatus and
    /// PageLastStatus choose the branches in SaveClick and CancelClick, and PageName keys the
    /// settings lookup and printing.
    /// </summary>
    private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
    /// <summary>
    /// Set only when the screen opens with an EntryID, and passed to the pager as OnLineView.
    /// </summary>
    private bool onlineView = false;
    /// <summary>
    /// True only when the first-render OBJECT_ID query finds the year's bill-adjustment table; it
    /// controls whether the Bill Adjust button is rendered.
    /// </summary>
    private bool allowBillAdj = false;
    /// <summary>
    /// Renders the pending-bill dialog. cellButtonClick sets it, and onOkClicked or onModelClose
    /// clears it.
    /// </summary>
    private bool showBillList = false;
    /// <summary>
    /// Renders the print dialog. PrintClick sets it; the close and cancel buttons and a finished
    /// PrintStart clear it.
    /// </summary>
    private bool print = false;
    /// <summary>
    /// Starts true so that recPayValueChanged does nothing until first-render setup clears it. That
    /// method also sets it while it runs to block re-entry, and the search grid shows loadingMsg
    /// while it is set.
    /// </summary>
    private bool loading = true;
    /// <summary>
    /// Radio value: 1 for PAY_TYPE true and 2 for false. PageChange and the radio's ValueChanged
    /// set it.
    /// </summary>
    private byte payType { get; set; } = 0;
    /// <summary>
    /// Number of copies passed to the print routine; the print dialog can change it.
    /// </summary>
    private byte noOfCopy = 2;
    /// <summary>
    /// Replaced on first render from the browser height and used as the search grid height.
    /// </summary>
    private int screenHeight = 350;
    /// <summary>
    /// Replaced on first render; the detail grid takes this height minus 210 while bill adjustment
    /// is on.
    /// </summary>
    private int detHeight = 350;
    /// <summary>
    /// Top position of the bill dialog, taken from the mouse position in cellButtonClick; until a
    /// real click sets it, it stays 0.
    /// </summary>
    private int listTop = 0;
    private string title = "";
    private string modelTitle = "";
    /// <summary>
    /// Copy of TransType made in OnParametersSetAsync; every handler reads this copy and not the
    /// parameter.
    /// </summary>
    private string curTransType = "JRN";
    /// <summary>
    /// Caption of the reference-account combo. It is replaced by the localized text, then by the
    /// REF_ACC setting when that setting is not empty.
    /// </summary>
    private string refAcc = "Ref A/c.";
    private string accTitle = "";
    private string entType = "";
    private string titleForAcc = "";
    /// <summary>
    /// Prefix and type of the vouchers to print; PrintClick copies them from the shown voucher.
    /// </summary>
    private string cPrintChr = "";
    private string cPrintTransType = "";
    /// <summary>
    /// Voucher-number range for printing. Both ends start at the shown voucher's number, and
    /// PrintStart reads them.
    /// </summary>
    private int nPrintFrom = 0;
    private int nPrintTo = 0;
    /// <summary>
    /// Month number of the highlighted month button, as a string; SearchClearClick empties it.
    /// </summary>
    private string srchMnth = "";
    private string searchChr = "";
    /// <summary>
    /// A from-number of 0 leaves the number filter out of SearchClick's query.
    /// </summary>
    private int searchFromNo = 0, searchToNo = 0;
    /// <summary>
    /// A from-date in year 2000 or earlier leaves the date filter out of SearchClick's query, and
    /// lets onSearchClick fill in default dates.
    /// </summary>
    private DateTime searchFromDate = DateTime.Now, searchToDate = DateTime.Now;
    /// <summary>
    /// Fiscal bounds read on first render. They limit the date input, AddClick's default date and
    /// SaveClick's date check.
    /// </summary>
    private DateTime minDate, maxDate;
    /// <summary>
    /// Start of the fiscal year; mnthClick takes its year as the base year.
    /// </summary>
    private DateTime fyFromDate;
    private string loadingMsg = "";
    private string vouNo = "";
    private string vouDate = "";
    private string remarks = "";
    /// <summary>
    /// Voucher IDs in pager order. PageChange maps page number n to dataItems[n - 1].
    /// </summary>
    List<int> dataItems = new List<int>();
    /// <summary>
    /// Radio captions. OnParametersSetAsync replaces them with localized Cash/Bank, or Credit/Debit
    /// for journals.
    /// </summary>
    List<string> recPayTypes = new List<string> { "Credit", "Debit" };
    /// <summary>
    /// Values from before Add or Edit. CancelClick restores from it, and SaveClick passes it to
    /// GetUpdateSql as the old row.
    /// </summary>
    T_VOUCHER currRow = new T_VOUCHER();
    /// <summary>
    /// Model of the EditForm and the row SaveClick writes. Inputs assign its fields directly
    /// through their ValueChanged lambdas.
    /// </summary>
    T_VOUCHER bindRow = new T_VOUCHER();
    List<VoucherList> searchViewRows = new List<VoucherList>();
    List<AccList> accViewRows = new List<AccList>();
    List<DGColumn> columns = new List<DGColumn>();
    List<DGColumn> billDetColumns = new List<DGColumn>();
    List<V_BILL_VIEW> billList = new List<V_BILL_VIEW>();
    T_VOUCHER_DET currDetRow = new T_VOUCHER_DET();
    /// <summary>
    /// Lines of the shown voucher and the detail grid's data. Line IDs below 1 belong to lines not
    /// yet saved.
    /// </summary>
    List<T_VOUCHER_DET> detailRows = new List<T_VOUCHER_DET>();
    /// <summary>
    /// Lines from before Edit, passed to GetUpdateSql as the old set. AddClick empties it.
    /// </summary>
    List<T_VOUCHER_DET> curr_vou_dets = new List<T_VOUCHER_DET>();
    /// <summary>
    /// The current line's adjustments, shown in the adjustment grid. It is always refiltered from
    /// allAdjBillDet by VOU_DET_ID.
    /// </summary>
    List<T_VOUCHER_BILL_ADJ> adjBillDet = new List<T_VOUCHER_BILL_ADJ>();
    /// <summary>
    /// Every adjustment of the voucher across all lines, each linked to its line by VOU_DET_ID.
    /// Rows not yet saved have negative IDs.
    /// </summary>
    List<T_VOUCHER_BILL_ADJ> allAdjBillDet = new List<T_VOUCHER_BILL_ADJ>();
    /// <summary>
    /// Adjustments from before Edit, passed to GetUpdateSql as the old set.
    /// </summary>
    List<T_VOUCHER_BILL_ADJ> curr_AllAdjBillDet = new List<T_VOUCHER_BILL_ADJ>();
    /// <summary>
    /// Source of the main account combo. recPayValueChanged replaces it with a filter of
    /// allAccountList.
    /// </summary>
    List<AccList> accountList = new List<AccList>();
    /// <summary>
    /// Full account list loaded once; the filter in recPayValueChanged always starts from it.
    /// </summary>
    List<AccList> allAccountList = new List<AccList>();
    /// <summary>
    /// Source of the reference-account combo.
    /// </summary>
    List<AccList> members = new List<AccList>();
    /// <summary>
    /// Default values for this page. The code reads REF_ACC, SHOW_ALL_DATA and the REC_LATE entries
    /// from it.
    /// </summary>
    List<valbemexCommon.Model.M_APP_SETTINGS> appSetting = new List<valbemexCommon.Model.M_APP_SETTINGS>();
    List<DGColumn> viewColumns = new List<DGColumn>();
    List<DGColumn> detColumns = new List<DGColumn>();
    List<DGColumn> adjDetColumns = new List<DGColumn>();
    /// <summary>
    /// Captured so that recPayValueChanged can call ColumnsChanges after changing a caption or a
    /// column's visibility.
    /// </summary>
    DataGridComponent<T_VOUCHER_DET> refDetGrid { get; set; }
    /// <summary>
    /// Captured so that onSearchRowClick can move the pager to the clicked voucher's page.
    /// </summary>
    Pagination<int> refAcntPage { get; set; }
    /// <summary>
    /// The integers are sequence numbers that Blazor's diff uses to match each call site between
    /// renders, so each must stay tied to its code position and keep rising. New calls need new
    /// numbers rather than a renumbering. The form gets three fragments (Pagination, SearchContent
    /// and ChildContent), and the print dialog is rendered after the form closes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Width", "95%");
        // The pager's callbacks all route to handlers in this class. PageChange receives an int
        // array holding either a 1-based page number first, or 0 first with a voucher ID third.
        builder.AddAttribute(3, "Pagination", (RenderFragment)(pg =>
        {
            pg.OpenComponent<Pagination<int>>(4);
            pg.AddComponentParameter(5, "DataItems", dataItems);
            pg.AddComponentParameter(6, "Paging", paging);
            pg.AddComponentParameter(7, "ShowInfo", false);
            pg.AddComponentParameter(8, "Loading", loading);
            pg.AddComponentParameter(9, "OnLineView", onlineView);
            pg.AddComponentParameter(10, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            pg.AddComponentParameter(11, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            pg.AddComponentParameter(12, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            pg.AddComponentParameter(13, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
            pg.AddComponentParameter(14, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
            pg.AddComponentParameter(15, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, onSearchClick));
            pg.AddComponentParameter(16, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            pg.AddComponentParameter(17, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            pg.AddComponentParameter(18, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.View | GridViewStatus.Search);
            // Keeps the pager instance so the search grid can set its current page.
            pg.AddComponentReferenceCapture(19, r => refAcntPage = (Pagination<int>)r);
            pg.CloseComponent();
        }));
        // Search panel: the voucher list grid, the number and date range inputs, the Search and
        // Clear buttons, and a row of month shortcuts.
        builder.AddAttribute(20, "SearchContent", (RenderFragment)(sc =>
        {
            sc.OpenElement(21, "table");
            sc.AddAttribute(22, "style", "table-layout:fixed");
            sc.OpenElement(23, "tr");
            sc.OpenElement(24, "td");
            sc.AddAttribute(25, "rowspan", "3");
            sc.AddAttribute(26, "style", "width:820px;");
            // Clicking a row loads that voucher through onSearchRowClick. The loading text is
            // passed only while loading is set.
            sc.OpenComponent<DataGridComponent<VoucherList>>(27);
            sc.AddComponentParameter(28, "DataItems", searchViewRows);
            sc.AddComponentParameter(29, "Columns", viewColumns);
            sc.AddComponentParameter(30, "Height", screenHeight.ToString() + "px");
            sc.AddComponentParameter(31, "Width", "805px");
            sc.AddComponentParameter(32, "GVStatus", GridViewStatus.None);
            sc.AddComponentParameter(33, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            sc.AddComponentParameter(34, "OrderColumns", "2:asc");
            sc.AddComponentParameter(35, "DataLoading", loading ? loadingMsg : "");
            sc.AddComponentParameter(36, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
            sc.CloseComponent();
            sc.CloseElement();
            sc.AddMarkupContent(37, "\n");
            sc.OpenElement(38, "td");
            sc.AddAttribute(39, "style", "align-content:center;");
            sc.OpenElement(40, "button");
            sc.AddAttribute(41, "class", "btn btn-primary");
            sc.AddAttribute(42, "type", "button");
            sc.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
            sc.AddContent(44, "Search");
            sc.CloseElement();
            sc.AddMarkupContent(45, "\n");
            sc.OpenElement(46, "button");
            sc.AddAttribute(47, "class", "btn btn-secondary");
            sc.AddAttribute(48, "type", "button");
            sc.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
            sc.AddContent(50, "Clear");
            sc.CloseElement();
            sc.CloseElement();
            sc.CloseElement();
            sc.AddMarkupContent(51, "\n");
            sc.OpenElement(52, "tr");
            sc.OpenElement(53, "td");
            sc.OpenElement(54, "div");
            sc.AddAttribute(55, "class", "container");
            sc.AddAttribute(56, "style", "width:400px;");
            // Entry prefix and number range; the lambdas write straight into the search fields
            // that SearchClick reads.
            sc.OpenComponent<ValbemexText_From_ToNo>(57);
            sc.AddComponentParameter(58, "Name", "txtsearchNo");
            sc.AddComponentParameter(59, "Caption", "Entry");
            sc.AddComponentParameter(60, "ToCaption", "To");
            sc.AddComponentParameter(61, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
            sc.AddComponentParameter(62, "Text", searchChr);
            sc.AddComponentParameter(63, "TextChanged", EventCallback.Factory.Create<string>(this, v => searchChr = v));
            sc.AddComponentParameter(64, "Number", searchFromNo);
            sc.AddComponentParameter(65, "NumberChanged", EventCallback.Factory.Create<int>(this, v => searchFromNo = v));
            sc.AddComponentParameter(66, "Number2", searchToNo);
            sc.AddComponentParameter(67, "Number2Changed", EventCallback.Factory.Create<int>(this, v => searchToNo = v));
            sc.CloseComponent();
            sc.AddMarkupContent(68, "\n<div style=\"height:20px;\"></div>\n");
            // Date range. Month buttons and SearchClearClick overwrite the same two fields.
            sc.OpenComponent<ValbemexDate_From_To>(69);
            sc.AddComponentParameter(70, "Type", inputType.Date);
            sc.AddComponentParameter(71, "Name", "txtSearchDate");
            sc.AddComponentParameter(72, "Caption", "Date");
            sc.AddComponentParameter(73, "ToCaption", "To");
            sc.AddComponentParameter(74, "Style", "width:60px|width:135px|width:40px|width:135px");
            sc.AddComponentParameter(75, "Value", searchFromDate);
            sc.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchFromDate = v));
            sc.AddComponentParameter(77, "ToValue", searchToDate);
            sc.AddComponentParameter(78, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchToDate = v));
            sc.CloseComponent();
            sc.CloseElement();
            sc.CloseElement();
            sc.CloseElement();
            sc.AddMarkupContent(79, "\n");
            sc.OpenElement(80, "tr");
            sc.OpenElement(81, "td");
            sc.OpenElement(82, "div");
            sc.AddAttribute(83, "class", "container");
            sc.AddAttribute(84, "style", "width:400px;");
            // Months are listed in fiscal order, April first. Each pair holds the number passed to
            // mnthClick and the button text.
            string[][] months =
            {
                new[] { "4", "Apr" }, new[] { "5", "May" }, new[] { "6", "Jun" }, new[] { "7", "Jul" },
                new[] { "8", "Aug" }, new[] { "9", "Sep" }, new[] { "10", "Oct" }, new[] { "11", "Nov" },
                new[] { "12", "Dec" }, new[] { "1", "Jan" }, new[] { "2", "Feb" }, new[] { "3", "Mar" }
            };
            // Every pass reuses sequence numbers 85 to 91, which Blazor allows because the numbers
            // mark code positions. mnthNo is a new local on each pass, so each click lambda
            // captures its own month.
            foreach (string[] month in months)
            {
                string mnthNo = month[0];
                sc.OpenElement(85, "button");
                // The button for srchMnth is drawn filled and the others as outlines; an empty
                // srchMnth leaves all of them outlined.
                sc.AddAttribute(86, "class", "btn " + (srchMnth.Equals(mnthNo) ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                sc.AddAttribute(87, "type", "button");
                sc.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(mnthNo)));
                sc.AddAttribute(89, "style", "width:80px;");
                sc.AddContent(90, month[1]);
                sc.CloseElement();
                sc.AddMarkupContent(91, "\n");
            }
            sc.CloseElement();
            sc.CloseElement();
            sc.CloseElement();
            sc.CloseElement();
        }));
        builder.AddAttribute(168, "ChildContent", (RenderFragment)(cc =>
        {
            // bindRow is the model, so the inputs below read and write its fields. Save runs
            // through the pager's callback, not a form submit.
            cc.OpenComponent<EditForm>(169);
            cc.AddComponentParameter(170, "Model", bindRow);
            cc.AddAttribute(171, "ChildContent", (RenderFragment<EditContext>)(context => ef =>
            {
                ef.OpenElement(172, "table");
                ef.AddAttribute(173, "class", "table table-bordered");
                ef.AddAttribute(174, "style", "table-layout:fixed;");
                ef.OpenElement(175, "thead");
                ef.OpenElement(176, "tr");
                ef.OpenElement(177, "th");
                ef.AddAttribute(178, "colspan", "4");
                // Main account, required. titleForAcc changes its caption between Cash/Bank for
                // cash and bank types and Credit/Debit for journals.
                ef.OpenComponent<ValbemexCombo<short, AccList>>(179);
                ef.AddComponentParameter(180, "Name", "cmbMAIN_ACC_ID");
                ef.AddComponentParameter(181, "DataSource", accountList);
                ef.AddComponentParameter(182, "FieldValue", "ID");
                ef.AddComponentParameter(183, "FieldText", "ACC_NAME");
                ef.AddComponentParameter(184, "Caption", titleForAcc);
                ef.AddComponentParameter(185, "Style", "width:105px|width:400px");
                ef.AddComponentParameter(186, "Required", true);
                ef.AddComponentParameter(187, "Paging", paging);
                ef.AddComponentParameter(188, "Value", bindRow.ACC_ID);
                ef.AddComponentParameter(189, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.ACC_ID = v));
                ef.CloseComponent();
                ef.AddMarkupContent(190, "\n");
                // Reference account. When it is above zero, cellButtonClick passes it to
                // GetPendingBill to narrow the pending bills.
                ef.OpenComponent<ValbemexCombo<short, AccList>>(191);
                ef.AddComponentParameter(192, "Name", "cmbREF_ACC_ID");
                ef.AddComponentParameter(193, "DataSource", members);
                ef.AddComponentParameter(194, "FieldValue", "ID");
                ef.AddComponentParameter(195, "FieldText", "ACC_NAME");
                ef.AddComponentParameter(196, "Caption", refAcc);
                ef.AddComponentParameter(197, "Style", "width:105px|width:400px");
                ef.AddComponentParameter(198, "Paging", paging);
                ef.AddComponentParameter(199, "Value", bindRow.REF_ACC_ID);
                ef.AddComponentParameter(200, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.REF_ACC_ID = v));
                ef.CloseComponent();
                ef.CloseElement();
                ef.AddMarkupContent(201, "\n");
                ef.OpenElement(202, "th");
                ef.AddAttribute(203, "colspan", "2");
                // Prefix plus number. A change to the prefix runs txt_VOU_NO_Change, which fetches
                // the next number for that prefix.
                ef.OpenComponent<ValbemexText_No>(204);
                ef.AddComponentParameter(205, "Name", "txt_VOU_CHR");
                ef.AddComponentParameter(206, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_VOU_NO_Change));
                ef.AddComponentParameter(207, "Caption", vouNo);
                ef.AddComponentParameter(208, "Style", "width:100px|width:50px;text-align:center|width:90px;text-align:center;");
                ef.AddComponentParameter(209, "Required", true);
                ef.AddComponentParameter(210, "Paging", paging);
                ef.AddComponentParameter(211, "Text", bindRow.VOU_CHR);
                ef.AddComponentParameter(212, "TextChanged", EventCallback.Factory.Create<string>(this, v => bindRow.VOU_CHR = v));
                ef.AddComponentParameter(213, "Number", bindRow.VOU_NO);
                ef.AddComponentParameter(214, "NumberChanged", EventCallback.Factory.Create<int>(this, v => bindRow.VOU_NO = v));
                ef.CloseComponent();
                ef.AddMarkupContent(215, "\n");
                // Bounded by the fiscal dates; SaveClick checks the same bounds again before
                // saving.
                ef.OpenComponent<ValbemexDate>(216);
                ef.AddComponentParameter(217, "Type", inputType.Date);
                ef.AddComponentParameter(218, "Name", "txtVOU_DATE");
                ef.AddComponentParameter(219, "Caption", vouDate);
                ef.AddComponentParameter(220, "MinDate", minDate);
                ef.AddComponentParameter(221, "MaxDate", maxDate);
                ef.AddComponentParameter(222, "Style", "width:100px|width:140px");
                ef.AddComponentParameter(223, "Paging", paging);
                ef.AddComponentParameter(224, "Value", bindRow.VOU_DATE);
                ef.AddComponentParameter(225, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => bindRow.VOU_DATE = v));
                ef.CloseComponent();
                ef.CloseElement();
                ef.AddMarkupContent(226, "\n");
                ef.OpenElement(227, "th");
                ef.AddAttribute(228, "colspan", "2");
                // Only journals get the Credit/Debit radio. The other types pick their Cash or
                // Bank option in code, from the type.
                if (TransType.Equals("JRN"))
                {
                    ef.OpenComponent<ValbemexRadioB>(229);
                    ef.AddComponentParameter(230, "Name", "radPAY_TYPE");
                    ef.AddComponentParameter(231, "Caption", entType);
                    ef.AddComponentParameter(232, "Values", recPayTypes);
                    ef.AddComponentParameter(233, "ItemChanged", EventCallback.Factory.Create<byte>(this, recPayValueChanged));
                    ef.AddComponentParameter(234, "Style", "width:60px|width:220px");
                    ef.AddComponentParameter(235, "Paging", paging);
                    // PAY_TYPE true shows as item 1 and false as item 2. ItemChanged redoes the
                    // captions and the account filter, while ValueChanged only stores payType.
                    ef.AddComponentParameter(236, "Value", (byte)(bindRow.PAY_TYPE ? 1 : 2));
                    ef.AddComponentParameter(237, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => payType = v));
                    ef.CloseComponent();
                }
                // Rendered only when the adjustment table exists; its class shows whether
                // IS_BILL_ADJ is on.
                if (allowBillAdj)
                {
                    ef.OpenElement(238, "div");
                    ef.AddAttribute(239, "style", "width:300px;");
                    ef.OpenElement(240, "buttom");
                    ef.AddAttribute(241, "class", "btn " + (bindRow.IS_BILL_ADJ ? "btn-primary" : "btn-light"));
                    ef.AddAttribute(242, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onBillAdjClick));
                    ef.AddAttribute(243, "style", "align-items:start");
                    ef.AddAttribute(244, "disabled", "true");
                    ef.AddContent(245, (string)localizer["Bill Adjust"]);
                    ef.CloseElement();
                    ef.CloseElement();
                }
                ef.CloseElement();
                ef.CloseElement();
                ef.AddMarkupContent(246, "\n");
                ef.OpenElement(247, "tr");
                ef.OpenElement(248, "th");
                ef.AddAttribute(249, "colspan", "8");
                ef.AddAttribute(250, "class", "p-1");
                // Voucher lines, edited inline. Each row event makes that row the current line and
                // refilters its adjustments.
                ef.OpenComponent<DataGridComponent<T_VOUCHER_DET>>(251);
                ef.AddComponentParameter(252, "Name", "detGrid");
                ef.AddComponentParameter(253, "DataItems", detailRows);
                ef.AddComponentParameter(254, "Columns", detColumns);
                // With detHeight 400, the grid is 400px normally and 190px while bill adjustment
                // is on, leaving room for the 120px adjustment grid.
                ef.AddComponentParameter(255, "Height", (detHeight - (bindRow.IS_BILL_ADJ ? 210 : 0)).ToString() + "px");
                ef.AddComponentParameter(256, "Searching", false);
                ef.AddComponentParameter(257, "Ordering", false);
                ef.AddComponentParameter(258, "FooterVisible", true);
                ef.AddComponentParameter(259, "EditAt", rowEditAt.Inline);
                ef.AddComponentParameter(260, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, vouDetRowClick));
                ef.AddComponentParameter(261, "onAddClick", EventCallback.Factory.Create<sRowEventArg>(this, vouDetAddClick));
                ef.AddComponentParameter(262, "onEditClick", EventCallback.Factory.Create<sRowEventArg>(this, vouDetEditClick));
                ef.AddComponentParameter(263, "onDeleteClick", EventCallback.Factory.Create<sRowEventArg>(this, vouDetDelClick));
                ef.AddComponentParameter(264, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.View);
                ef.AddComponentParameter(265, "Paging", paging);
                ef.AddComponentReferenceCapture(266, r => refDetGrid = (DataGridComponent<T_VOUCHER_DET>)r);
                ef.CloseComponent();
                ef.CloseElement();
                ef.CloseElement();
                ef.AddMarkupContent(267, "\n");
                ef.OpenElement(268, "tr");
                // The adjustment row stays in the tree and is only hidden, so its grid keeps its
                // state while bill adjustment is off.
                ef.AddAttribute(269, "hidden", !bindRow.IS_BILL_ADJ);
                ef.OpenElement(270, "th");
                ef.AddAttribute(271, "colspan", "8");
                ef.AddAttribute(272, "class", "p-1");
                // Adjustments of the current line. The BILL_NO cell button opens the pending-bill
                // dialog, cell validation recalculates amounts, and OK runs onRowOkClick.
                ef.OpenComponent<DataGridComponent<T_VOUCHER_BILL_ADJ>>(273);
                ef.AddComponentParameter(274, "Name", "adjBillDet");
                ef.AddComponentParameter(275, "DataItems", adjBillDet);
                ef.AddComponentParameter(276, "Columns", adjDetColumns);
                ef.AddComponentParameter(277, "Height", "120px");
                ef.AddComponentParameter(278, "CellButtonClick", EventCallback.Factory.Create<sColumnEventArg>(this, cellButtonClick));
                ef.AddComponentParameter(279, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, billDetCellValidated));
                ef.AddComponentParameter(280, "onOkClick", EventCallback.Factory.Create<sRowEventArg>(this, onRowOkClick));
                ef.AddComponentParameter(281, "Searching", false);
                ef.AddComponentParameter(282, "Ordering", false);
                ef.AddComponentParameter(283, "FooterVisible", true);
                ef.AddComponentParameter(284, "MinRowRequire", 0);
                ef.AddComponentParameter(285, "EditAt", rowEditAt.Inline);
                ef.AddComponentParameter(286, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.View);
                ef.AddComponentParameter(287, "Paging", paging);
                ef.CloseComponent();
                ef.CloseElement();
                ef.CloseElement();
                ef.AddMarkupContent(288, "\n");
                ef.OpenElement(289, "tr");
                ef.OpenElement(290, "th");
                ef.AddAttribute(291, "colspan", "8");
                ef.AddAttribute(292, "class", "p-1");
                ef.OpenComponent<ValbemexText>(293);
                ef.AddComponentParameter(294, "Name", "txtREMARKS");
                ef.AddComponentParameter(295, "Caption", remarks);
                ef.AddComponentParameter(296, "Style", "width:90px|width:350px");
                ef.AddComponentParameter(297, "Paging", paging);
                ef.AddComponentParameter(298, "Value", bindRow.REMARKS);
                ef.AddComponentParameter(299, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.REMARKS = v));
                ef.CloseComponent();
                ef.CloseElement();
                ef.CloseElement();
                ef.CloseElement();
                ef.CloseElement();
            }));
            cc.CloseComponent();
            // The dialog exists only while showBillList is set. It allows multiple row selection,
            // and onOkClicked receives the selected bill IDs.
            if (showBillList)
            {
                cc.OpenComponent<ValbemexModelDialog>(300);
                cc.AddComponentParameter(301, "Title", modelTitle);
                cc.AddComponentParameter(302, "Left", 100);
                cc.AddComponentParameter(303, "Top", listTop);
                cc.AddComponentParameter(304, "Width", 1050);
                cc.AddComponentParameter(305, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onOkClicked));
                cc.AddComponentParameter(306, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onModelClose));
                cc.AddAttribute(307, "ModelContent", (RenderFragment)(md =>
                {
                    md.OpenComponent<DataGridComponent<V_BILL_VIEW>>(308);
                    md.AddComponentParameter(309, "Name", "billDetGrid");
                    md.AddComponentParameter(310, "DataItems", billList);
                    md.AddComponentParameter(311, "Columns", billDetColumns);
                    md.AddComponentParameter(312, "RowSelection", rowSelection.Multiple);
                    md.AddComponentParameter(313, "Height", "170px");
                    md.AddComponentParameter(314, "Width", "1050px");
                    md.AddComponentParameter(315, "Searching", true);
                    md.AddComponentParameter(316, "Ordering", true);
                    md.AddComponentParameter(317, "FooterVisible", true);
                    md.AddComponentParameter(318, "Paging", new DGPaging() { Enabled = false, PageSize = 0 });
                    md.CloseComponent();
                }));
                cc.CloseComponent();
            }
        }));
        builder.CloseComponent();
        // Print dialog, drawn as a fixed Bootstrap modal; it closes by clearing print, not through
        // Bootstrap scripts.
        if (print)
        {
            string btnStyle = "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;";
            builder.OpenElement(319, "div");
            builder.AddAttribute(320, "class", "modal");
            builder.AddAttribute(321, "tabindex", "-1");
            builder.AddAttribute(322, "style", "display:block;");
            builder.OpenElement(323, "div");
            builder.AddAttribute(324, "class", "modal-dialog");
            builder.OpenElement(325, "div");
            builder.AddAttribute(326, "class", "modal-content");
            builder.AddAttribute(327, "style", "width:400px;");
            builder.OpenElement(328, "div");
            builder.AddAttribute(329, "class", "modal-header");
            builder.AddAttribute(330, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
            builder.OpenElement(331, "button");
            builder.AddAttribute(332, "type", "button");
            builder.AddAttribute(333, "class", "btn-close");
            builder.AddAttribute(334, "data-bs-dismiss", "modal");
            builder.AddAttribute(335, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddAttribute(336, "aria-label", "Close");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(337, "\n");
            builder.OpenElement(338, "div");
            builder.AddAttribute(339, "class", "p-3");
            // First voucher of the print range, with its prefix; the To number below ends the
            // range.
            builder.OpenComponent<ValbemexText_No>(340);
            builder.AddComponentParameter(341, "Name", "txtPrintFrom");
            builder.AddComponentParameter(342, "Caption", vouNo);
            builder.AddComponentParameter(343, "Style", "width:100px|width:50px;text-align:center|width:100px;text-align:center;");
            builder.AddComponentParameter(344, "Text", cPrintChr);
            builder.AddComponentParameter(345, "TextChanged", EventCallback.Factory.Create<string>(this, v => cPrintChr = v));
            builder.AddComponentParameter(346, "Number", nPrintFrom);
            builder.AddComponentParameter(347, "NumberChanged", EventCallback.Factory.Create<int>(this, v => nPrintFrom = v));
            builder.CloseComponent();
            builder.AddMarkupContent(348, "\n");
            builder.OpenComponent<ValbemexNum<int>>(349);
            builder.AddComponentParameter(350, "Name", "txtPrintTo");
            builder.AddComponentParameter(351, "Caption", (string)localizer["To"]);
            builder.AddComponentParameter(352, "Style", "width:100px|width:150px");
            builder.AddComponentParameter(353, "Value", nPrintTo);
            builder.AddComponentParameter(354, "ValueChanged", EventCallback.Factory.Create<int>(this, v => nPrintTo = v));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(355, "\n");
            builder.OpenElement(356, "div");
            builder.AddAttribute(357, "class", "modal-footer");
            builder.OpenComponent<ValbemexNum<byte>>(358);
            builder.AddComponentParameter(359, "Name", "txtNoOfCopy");
            builder.AddComponentParameter(360, "Caption", (string)localizer["Copy"]);
            builder.AddComponentParameter(361, "Style", "width:60px|width:50px");
            builder.AddComponentParameter(362, "Value", noOfCopy);
            builder.AddComponentParameter(363, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => noOfCopy = v));
            builder.CloseComponent();
            builder.AddMarkupContent(364, "\n");
            // The Download, Preview and Print buttons pass 0, 2 and 1 to PrintStart as the print
            // type.
            builder.OpenComponent<ValbemexBtn>(365);
            builder.AddComponentParameter(366, "Name", "btnDownload");
            builder.AddComponentParameter(367, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(0)));
            builder.AddComponentParameter(368, "CssClass", "btn bi-download ps-4");
            builder.AddComponentParameter(369, "Style", btnStyle);
            builder.CloseComponent();
            builder.AddMarkupContent(370, "\n");
            builder.OpenComponent<ValbemexBtn>(371);
            builder.AddComponentParameter(372, "Name", "btnPreview");
            builder.AddComponentParameter(373, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(2)));
            builder.AddComponentParameter(374, "CssClass", "btn bi-file-earmark pe-2");
            builder.AddComponentParameter(375, "Style", btnStyle);
            builder.CloseComponent();
            builder.AddMarkupContent(376, "\n");
            builder.OpenComponent<ValbemexBtn>(377);
            builder.AddComponentParameter(378, "Name", "btnPrint");
            builder.AddComponentParameter(379, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(1)));
            builder.AddComponentParameter(380, "CssClass", "btn bi-printer ps-2");
            builder.AddComponentParameter(381, "Style", btnStyle);
            builder.CloseComponent();
            builder.AddMarkupContent(382, "\n");
            builder.OpenComponent<ValbemexBtn>(383);
            builder.AddComponentParameter(384, "Name", "btnCancel");
            builder.AddComponentParameter(385, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddComponentParameter(386, "CssClass", "btn bi-x-square-fill");
            builder.AddComponentParameter(387, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
    /// <summary>
    /// Sets PageName once from the type. It keys GetDefValues on first render and is passed to the
    /// print routine.
    /// </summary>
    protected override void OnInitialized()
    {
        if (TransType.Equals("RECC")) paging.PageName = "receiptcash";
        else if (TransType.Equals("RECB")) paging.PageName = "receiptbank";
        else if (TransType.Equals("PAYC")) paging.PageName = "paymentcash";
        else if (TransType.Equals("PAYB")) paging.PageName = "paymentbank";
        else paging.PageName = "journal";
        base.OnInitialized();
    }
    /// <summary>
    /// Rebuilds every label from the localizer each time parameters are set. The type-specific
    /// labels come first, and the shared ones follow.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        curTransType = TransType;
        // Cash/Bank are the defaults for receipts and payments; only the journal branch replaces
        // them with Credit/Debit.
        recPayTypes = new List<string> { localizer["Cash"], localizer["Bank"] };
        titleForAcc = localizer["Cash"] + " " + localizer["A/c."];
        if (curTransType.Equals("RECC"))
        {
            accTitle = localizer["Cash"] + " " + localizer["Receipt"];
            entType = accTitle;
        }
        else if (curTransType.Equals("RECB"))
        {
            accTitle = localizer["Bank"] + " " + localizer["Receipt"];
            entType = accTitle;
        }
        else if (curTransType.Equals("PAYC"))
        {
            accTitle = localizer["Cash"] + " " + localizer["Payment"];
            entType = accTitle;
        }
        else if (curTransType.Equals("PAYB"))
        {
            accTitle = localizer["Bank"] + " " + localizer["Payment"];
            entType = accTitle;
        }
        else
        {
            recPayTypes = new List<string> { localizer["Credit"], localizer["Debit"] };
            accTitle = localizer["Journal"];
            entType = localizer["Type"];
            titleForAcc = localizer["Credit"] + " " + localizer["A/c."];
        }
        // For RECC this joins the localized Cash, Receipt and Entry with spaces.
        title = accTitle + " " + localizer["Entry"];
        loadingMsg = localizer["Data Loading..."];
        refAcc = localizer["Ref. A/c."];
        vouNo = localizer["Voucher No."];
        vouDate = localizer["Date"];
        remarks = localizer["Remarks"];
        return base.OnParametersSetAsync();
    }
    /// <summary>
    /// Runs its setup once, on the first render only. The setup needs JavaScript interop, which is
    /// available only after rendering.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            loading = true;
            // The first element of the returned array sets both heights. For example, 900 gives a
            // search grid of 450 and a detail grid of 400.
            int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0] - 450;
            detHeight = aHW[0] - 500;
            // The dialog title is Sales Bill for receipts and Purchase Bill for payments; journals
            // keep it empty.
            if (curTransType.StartsWith("REC")) modelTitle = localizer["Sales"] + " " + localizer["Bill"];
            else if (curTransType.StartsWith("PAY")) modelTitle = localizer["Purchase"] + " " + localizer["Bill"];
            // Fiscal end and start come from stored values through Common.GetValue. fyFromDate
            // keeps the start for the month buttons.
            maxDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();
            minDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
            fyFromDate = minDate;
            // SQL Server's OBJECT_ID returns NULL when no such object exists. A NULL result leaves
            // allowBillAdj false; otherwise it becomes true for a positive ID.
            int? nAdjFound = await _db.ExecScalerAsync<int?>("SELECT OBJECT_ID('@YEAR.T_VOUCHER_BILL_ADJ')");
            if (nAdjFound != null) this.allowBillAdj = nAdjFound > 0;
            // accountList starts as the same list object as allAccountList, until
            // recPayValueChanged assigns a filtered copy.
            allAccountList = await _dbAccLst.GetAccList(AccTypes.Account);
            accountList = allAccountList;
            members = await _dbAccLst.GetAccList(AccTypes.Members);
            appSetting = await _dbCmn.GetDefValues(paging.PageName);
            // The REF_ACC setting replaces the reference caption only when it has a value.
            var defVal = appSetting.Find(x => x.NAME == "REF_ACC");
            if (defVal != null && !defVal.VALUE.isEmpty())
            {
                refAcc = defVal.VALUE;
            }
            // Columns of the search grid, named after VoucherList fields; results are sorted by
            // date ascending.
            viewColumns.AddRange(new DGColumn[]
            {
                new DGColumn()
                {
                    Name = "VOU_DATE", Width = "100px", Caption= localizer["Date"],
                    InputType=inputType.Date, Format="dd-MM-yyyy", SortDirection=SortDirection.Ascending
                },
                new DGColumn()
                {
                    Name = "VOU_CHR", Width = "60px", Caption= localizer["Code"], CellAlignment=CellAlignment.MiddleCenter
                },
                new DGColumn()
                {
                    Name = "VOU_NO", Width = "90px", Caption= localizer["No."],
                    InputType=inputType.Number, CellAlignment=CellAlignment.MiddleCenter
                },
                new DGColumn()
                {
                    Name = "PAY_TYPE", Width = "70px", Caption= localizer["Type"], CellAlignment=CellAlignment.MiddleCenter
                },
                new DGColumn()
                {
                    Name = "ACC_NAME", Width = "320px", Caption= localizer["A/c."]
                },
                new DGColumn()
                {
                    Name = "NET_AMOUNT", Width = "100px", Caption= localizer["Amount"],
                    InputType=inputType.Number, Format="N2"
                }
            });
            // DET_ACC_ID's DataSource takes the list accountList points to at this moment, which
            // is allAccountList. Its caption is rewritten by recPayValueChanged.
            detColumns.AddRange(new DGColumn[]
            {
                new DGColumn(){ Name="SR_NO",Width="40px",Caption=localizer["Sr."], SortDirection=SortDirection.Ascending,
                    AllowEdit=false,FooterText="COUNT"},
                new DGColumn()
                {
                    Name = "DET_ACC_ID", Width = "360px", Caption= localizer["Credit"]+" "+ localizer["A/c."],
                    InputType=inputType.DataList, DataSource=accountList, ValueMember="ID", DisplayMember="ACC_NAME", Required=true,
                    FooterText=localizer["Total"]
                },
                new DGColumn()
                {
                    Name = "AMOUNT", Width = "120px", Caption= localizer["Amount"],
                    InputType=inputType.Number, Format="N2", Required=true, FooterText="SUM"
                }
            });
            // Bank types add cheque columns, which recPayValueChanged shows only when the second
            // option is chosen. Other types get a wider narration column instead.
            if (curTransType.Equals("RECB") || curTransType.Equals("PAYB"))
            {
                detColumns.Add(new DGColumn() { Name = "CHQ_BANK", Width = "250px", Caption = localizer["Chq.Bank"] });
                detColumns.Add(new DGColumn() { Name = "CHQ_BRANCH", Width = "150px", Caption = localizer["Chq.Branch"] });
                detColumns.Add(new DGColumn() { Name = "CHQ_NO", Width = "100px", Caption = localizer["Chq.No."] });
                detColumns.Add(new DGColumn()
                {
                    Name = "CHQ_DATE",
                    Width = "150px",
                    Caption = localizer["Chq.Date"],
                    InputType = inputType.Date,
                    Format = "dd-MM-yyyy"
                });
                detColumns.Add(new DGColumn() { Name = "NARRATION", Width = "250px", Caption = localizer["Narration"] });
            }
            else
            {
                detColumns.Add(new DGColumn() { Name = "NARRATION", Width = "400px", Caption = localizer["Narration"] });
            }
            // BILL_DATE, BILL_AMT, RCVD_AMT, ADD_AMT and TOT_AMT are read-only.
            // billDetCellValidated computes ADD_AMT and TOT_AMT from the editable cells.
            adjDetColumns.AddRange(new DGColumn[]
            {
                new DGColumn()
                {
                    Name = "BILL_NO", Width = "110px", Caption= localizer["Bill No."],
                    InputType=inputType.TextBox, FooterText="COUNT"
                },
                new DGColumn()
                {
                    Name = "BILL_DATE", Width = "120px", Caption= localizer["Bill"]+" "+ localizer["Date"],
                    InputType=inputType.Date, Format="dd-MM-yyyy", AllowEdit=false
                },
                new DGColumn()
                {
                    Name = "BILL_AMT", Width = "140px", Caption= localizer["Bill"]+" "+localizer["Amount"],
                    InputType=inputType.Number, Format="N2", AllowEdit=false, FooterText="SUM"
                },
                new DGColumn()
                {
                    Name = "RCVD_AMT", Caption= localizer["Received"]+" "+localizer["Amount"], Width = "140px",
                    InputType=inputType.Number, Format="N2", AllowEdit=false, FooterText="SUM"
                },
                new DGColumn()
                {
                    Name = "OS_AMT", Width = "140px", Caption= localizer["Pending"],
                    InputType=inputType.Number, Format="N2", FooterText="SUM"
                },
                new DGColumn()
                {
                    Name = "TOT_DAYS", Caption= localizer["Days"], Width = "100px",
                    InputType=inputType.Number, Format="N0"
                },
                new DGColumn()
                {
                    Name = "ADD_PER", Caption= localizer["Intrest"]+" %", Width = "90px",
                    InputType=inputType.Number, Format="N2"
                },
                new DGColumn()
                {
                    Name = "ADD_AMT", Caption= localizer["Intrest"]+" "+localizer["Amount"], Width = "100px",
                    InputType=inputType.Number, AllowEdit=false,Format="N2", FooterText="SUM"
                },
                new DGColumn()
                {
                    Name = "TOT_AMT", Width = "140px", Caption= localizer["Total"],
                    InputType=inputType.Number, Format="N2", AllowEdit=false, FooterText="SUM"
                },
                new DGColumn()
                {
                    Name = "ADJ_AMT", Width = "140px", Caption= localizer["Adjust"],
                    InputType=inputType.Number, Format="N2", FooterText="SUM"
                }
            });
            // Columns of the pending-bill dialog, bound to V_BILL_VIEW fields.
            billDetColumns.AddRange(new DGColumn[]
            {
                    new DGColumn()
                    {
                        Name="BILL_DATE",Width="120px", Caption=localizer["Bill"]+" "+localizer["Date"],
                            InputType=inputType.Date, Format="dd-MM-yyyy"
                    },
                    new DGColumn()
                    {
                        Name="BILL_NO",Width="100px", Caption=localizer["Bill No."],CellAlignment=CellAlignment.MiddleCenter,
                            FooterText="COUNT"
                    },
                    new DGColumn()
                    {
                        Name="PARTY",Width="310px", Caption=localizer["Party"]
                    },
                    new DGColumn()
                    {
                        Name="BILL_AMT",Caption=localizer["Bill"]+" "+localizer["Amount"], Width="140px",
                            InputType=inputType.Number, Format="N2", FooterText="SUM"
                    },
                    new DGColumn()
                    {
                        Name="RCVD_AMOUNT",Caption=localizer["Received"]+" "+localizer["Amount"], Width="140px",
                            InputType=inputType.Number, Format="N2", FooterText="SUM"
                    },
                    new DGColumn()
                    {
                        Name="OS_AMT",Width="140px", Caption=localizer["Pending"]+" "+localizer["Amount"],
                            InputType=inputType.Number, Format="N2", FooterText="SUM"
                    }
            });
            // Bank types start on the second (bank) option, all others on the first; loading is
            // cleared first, as recPayValueChanged skips its work while loading.
            loading = false;
            if (curTransType.Equals("RECB") || curTransType.Equals("PAYB")) recPayValueChanged(2);
            else recPayValueChanged(1);
            // An EntryID makes that voucher the pager's single item and loads it by ID.
            if (EntryID > 0)
            {
                dataItems.Add(EntryID);
                onlineView = true;
                PageChange(new int[] { 0, 0, EntryID });
            }
            else
            {
                // Without an EntryID, the full list loads only when the SHOW_ALL_DATA setting
                // equals yes; otherwise the pager starts empty.
                var showData = appSetting.Find(x => x.NAME == "SHOW_ALL_DATA");
                if (showData != null && showData.VALUE.equals("yes"))
                {
                    string cWhr = "TRANS_TYPE = " + curTransType.toSql("S", true);
                    // IDs come ordered by date, prefix and number, so the last item is the latest
                    // voucher.
                    dataItems = await _dbCmn.GetIDList("@YEAR.T_VOUCHER", "VOU_DATE, VOU_CHR, VOU_NO", cWhr);
                    if (dataItems.Count > 0)
                    {
                        // A two-item array sends PageChange to the page-number path. With 25 IDs,
                        // page 25 loads dataItems[24], the last voucher.
                        int[] aC = new int[] { dataItems.Count, dataItems[dataItems.Count - 1] };
                        PageChange(aC);
                    }
                }
            }
            // Set again because recPayValueChanged and PageChange change it while they run.
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// selectedIndex 1 is the first option (Cash, or Credit for journals) and 2 is the second.
    /// PAY_TYPE stores true for option 1.
    /// </summary>
    private void recPayValueChanged(byte selectedIndex)
    {
        // Returns before columns exist, during first-render setup, and on re-entry, because the
        // method sets loading itself while it works.
        if (detColumns.Count < 1 || loading) return;
        try
        {
            loading = true;
            bindRow.PAY_TYPE = selectedIndex == 1;
            if (curTransType.Equals("JRN"))
            {
                titleForAcc = bindRow.PAY_TYPE ? "Credit" : "Debit";
            }
            else
            {
                // Option 2 keeps accounts whose comma-separated ACC_TYPE_IDs contains the token 4,
                // and option 1 keeps those containing 3. Tokens match whole, so "3,7" passes for
                // option 1 but "13" does not.
                accountList = allAccountList.FindAll(x => x.ACC_TYPE_IDs.Split(",").Contains(selectedIndex == 2 ? "4" : "3"));
                // Only in Add mode is the main account reset to the first match, and only when it
                // is unset or missing from the filter. Edit and View keep the stored account.
                if (accountList.Count > 0 && paging.PageStatus == AEDVStatus.Add)
                {
                    if (bindRow.ACC_ID == 0 || accountList.Count(x => x.ID == bindRow.ACC_ID) == 0)
                        bindRow.ACC_ID = accountList[0].ID;
                }
                // Holds a resource key here; the next line turns it into the localized caption.
                titleForAcc = bindRow.PAY_TYPE ? "Cash" : "Bank";
            }
            titleForAcc = localizer[titleForAcc] + " " + localizer["A/c."];
            // Journals show Debit on the line column when PAY_TYPE is true. Other types show Debit
            // for payments and Credit for receipts.
            detColumns.GetColumn("DET_ACC_ID").Caption = localizer[(curTransType.Equals("JRN") ? bindRow.PAY_TYPE : curTransType.StartsWith("PAY")) ? "Debit" : "Credit"] + " " + localizer["A/c."];
            // Cheque columns are shown only when the second option is chosen on a bank type.
            if (curTransType.Equals("RECB") || curTransType.Equals("PAYB"))
            {
                bool lIsBank = selectedIndex == 2;
                detColumns.GetColumn("CHQ_BANK").Visible = lIsBank;
                detColumns.GetColumn("CHQ_BRANCH").Visible = lIsBank;
                detColumns.GetColumn("CHQ_NO").Visible = lIsBank;
                detColumns.GetColumn("CHQ_DATE").Visible = lIsBank;
            }
            // The grid may not exist yet, so the null-conditional call skips the refresh until it
            // has been captured.
            refDetGrid?.ColumnsChanges();
            loading = false;
        }
        catch (Exception ex)
        {
            // Clears the guard on failure so later selections still run.
            loading = false;
            tSrv.ShowError(ex.Message);
        }
        StateHasChanged();
    }
    /// <summary>
    /// Keeps the shown voucher in currRow and fills bindRow with the defaults for a new one. The
    /// first option is picked, or the second for bank types.
    /// </summary>
    private void AddClick()
    {
        // Resets the bound row (the shown one is kept for Cancel); a new voucher has no old lines or
        // adjustments to compare against, and no line chosen yet.
        this._db.CopyClassValue<T_VOUCHER>(currRow, bindRow);
        this._db.CopyClassValue<T_VOUCHER>(bindRow, new T_VOUCHER());
        currDetRow = new T_VOUCHER_DET();
        curr_vou_dets = new List<T_VOUCHER_DET>();
        curr_AllAdjBillDet = new List<T_VOUCHER_BILL_ADJ>();
        detailRows.Clear(); adjBillDet.Clear();
        bindRow.TRANS_TYPE = curTransType;
        bindRow.PAY_TYPE = true;
        // Runs without await, so the method continues at once and the next number appears when the
        // query finishes. A null argument means an empty prefix.
        txt_VOU_NO_Change(null);
        // The default date is today, or the fiscal end if that comes earlier.
        bindRow.VOU_DATE = maxDate < DateTime.Now.Date ? maxDate : DateTime.Now.Date;
        // Cleared so that the recPayValueChanged call below is not skipped by its loading guard.
        loading = false;
        if (curTransType.Equals("RECB") || curTransType.Equals("PAYB")) recPayValueChanged(2);
        else recPayValueChanged(1);
        StateHasChanged();
    }
    /// <summary>
    /// Asks GetMaxNoAsync for the voucher number among vouchers of this type with the same prefix;
    /// an empty prefix is compared through ISNULL(VOU_CHR,'').
    /// </summary>
    private async void txt_VOU_NO_Change(ChangeEventArgs? arg)
    {
        string xChr = "";
        // A null argument, as passed by AddClick, leaves the prefix empty.
        if (arg != null) xChr = arg.Value.toString();
        bindRow.VOU_NO = await _db.GetMaxNoAsync("@YEAR.T_VOUCHER", "VOU_NO",
            "TRANS_TYPE = " + curTransType.toSql("S", true) + " AND ISNULL(VOU_CHR,'') = " + xChr.toSql());
        StateHasChanged();
    }
    /// <summary>
    /// Only acts in Add or Edit mode. Turning it on opens the bill picker at once; turning it off
    /// drops every adjustment.
    /// </summary>
    private void onBillAdjClick()
    {
        if (paging.PageStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Edit)
        {
            bindRow.IS_BILL_ADJ = !bindRow.IS_BILL_ADJ;
            if (bindRow.IS_BILL_ADJ)
            {
                // A placeholder with ID -1. onOkClicked removes rows whose BILL_ID is still 0
                // before adding the picked bills.
                T_VOUCHER_BILL_ADJ r = new T_VOUCHER_BILL_ADJ();
                r.ID = -1;
                allAdjBillDet.Add(r);
                // This event carries no RealEventArg, so cellButtonClick keeps the previous
                // listTop for the dialog.
                sColumnEventArg x = new sColumnEventArg();
                x.Row = r;
                x.Column = adjDetColumns.GetColumn("BILL_NO");
                cellButtonClick(x);
            }
            else
            {
                // Both lists are emptied, so switching back on starts with no adjustments.
                allAdjBillDet.Clear(); adjBillDet.Clear();
            }
        }
    }
    /// <summary>
    /// Makes the clicked line current and shows only the adjustments tied to its ID.
    /// </summary>
    private void vouDetRowClick(sRowEventArg e)
    {
        currDetRow = e.Row as T_VOUCHER_DET;
        adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
        StateHasChanged();
    }
    private void vouDetAddClick(sRowEventArg? e)
    {
        currDetRow = e.Row as T_VOUCHER_DET;
        // A new line takes a temporary id below the others, so its adjustments stay its own until saved.
        currDetRow.ID = Math.Min(0, detailRows.Min(x => (int?)x.ID) ?? 0) - 1;
        adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
        StateHasChanged();
    }
    /// <summary>
    /// Same as a row click: the edited line becomes current so its adjustments show and later
    /// totals go to it.
    /// </summary>
    private void vouDetEditClick(sRowEventArg? e)
    {
        currDetRow = e.Row as T_VOUCHER_DET;
        adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
        StateHasChanged();
    }
    /// <summary>
    /// Makes the line being deleted current; its rows in allAdjBillDet stay as they are.
    /// </summary>
    private void vouDetDelClick(sRowEventArg? e)
    {
        currDetRow = e.Row as T_VOUCHER_DET;
        adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
        StateHasChanged();
    }
    /// <summary>
    /// Only the BILL_NO cell opens the pending-bill dialog. Other cell buttons do nothing.
    /// </summary>
    private async void cellButtonClick(sColumnEventArg? e)
    {
        if (e.Column.Name.Equals("BILL_NO"))
        {
            // Pending bills are fetched for the current line's party, so a line without an account
            // stops here with an error toast.
            if (currDetRow.DET_ACC_ID == 0)
            {
                tSrv.ShowError(localizer["{0} is required!", localizer["Party"]]);
                return;
            }
            // A reference account above zero narrows the pending bills; otherwise 0 is passed.
            if (bindRow.REF_ACC_ID > 0)
                billList = await _dbAccLst.GetPendingBill(currDetRow.DET_ACC_ID, curTransType, bindRow.REF_ACC_ID);
            else
                billList = await _dbAccLst.GetPendingBill(currDetRow.DET_ACC_ID, curTransType, 0);
            // Leaves out bills already adjusted on this voucher, matched by voucher ID, so the
            // same bill is not picked twice.
            var aUsedid = allAdjBillDet.Where(x => x.VOUCHER_ID == bindRow.ID).Select(x => x.BILL_ID).ToArray();
            var arr = billList.Where(x => !aUsedid.Contains(x.ID)).ToArray();
            // ToArray above runs the lazy filter before the list is cleared, so clearing and
            // refilling the same list is safe.
            billList.Clear();
            billList.AddRange(arr);
            foreach (var x in billList)
            {
                // Age of the bill at the voucher date: a bill dated 45 days before the voucher
                // gets 45, and one dated after it gets a negative value.
                x.TOT_DAYS = (short)(bindRow.VOU_DATE.Date - x.BILL_DATE.Date).TotalDays;
            }
            // The dialog opens 83 pixels above the click. ScreenY 400 gives 317, and any result
            // below 1, such as -33 from ScreenY 50, becomes 300.
            if (e.RealEventArg != null)
            {
                MouseEventArgs mea = (e.RealEventArg as MouseEventArgs);
                if (mea != null) listTop = (int)(mea.ScreenY - 83);
                if (listTop < 1) listTop = 300;
            }
            showBillList = true;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Recalculates an edited adjustment row, then sets the current line's amount to the sum of
    /// that line's adjustments.
    /// </summary>
    private void billDetCellValidated(sColumnEventArg? e)
    {
        T_VOUCHER_BILL_ADJ bill = e.Row as T_VOUCHER_BILL_ADJ;
        if (bill == null) return;
        if (e.Column.Name.Equals("ADD_PER") || e.Column.Name.Equals("TOT_DAYS") || e.Column.Name.Equals("OS_AMT"))
        {
            // Yearly rate on the pending amount, pro-rated by days. For 18% on 10000 over 30 days,
            // 1800 / 365 * 30 = 147.95, which Math.Round turns into 148.
            decimal ad = (bill.ADD_PER * bill.OS_AMT / 100);
            bill.ADD_AMT = Math.Round(ad / 365 * bill.TOT_DAYS, 0);
        }
        if (e.Column.Name.Equals("LESS_PER") || e.Column.Name.Equals("TOT_DAYS") || e.Column.Name.Equals("OS_AMT"))
        {
            // Deduction percentage on the pending amount, recomputed when the percentage, the days
            // or the pending amount changes.
            bill.LESS_AMT = (bill.LESS_PER * bill.OS_AMT / 100);
        }
        // With pending 10000, interest 148 and deduction 0, the total is 10148.
        bill.TOT_AMT = bill.OS_AMT + bill.ADD_AMT - bill.LESS_AMT;
        // Any edit except one to ADJ_AMT resets the adjusted amount to the full total; editing
        // ADJ_AMT keeps the typed value for the check below.
        if (!e.Column.Name.Equals("ADJ_AMT"))
        {
            bill.ADJ_AMT = bill.TOT_AMT;
        }
        // An adjustment above the total only raises an error toast, and the line amount is not
        // recalculated.
        if (bill.ADJ_AMT > bill.TOT_AMT)
        {
            tSrv.ShowError("Adjustment Value should be less then or equal to Bill Outstanding Amount!");
        }
        else
        {
            // When the full list is empty, it becomes the same list object as the current line's
            // list, so rows in that grid count toward the sum.
            if (allAdjBillDet.Count < 1) allAdjBillDet = adjBillDet;
            // The line's amount is the sum of its own adjustments, as in onOkClicked.
            currDetRow.AMOUNT = allAdjBillDet.Where(x => x.VOU_DET_ID == currDetRow.ID).Sum(x => x.ADJ_AMT);
            StateHasChanged();
        }
    }
    /// <summary>
    /// When the event is not an edit, the row with the same ID is taken out of the full adjustment
    /// list.
    /// </summary>
    private void onRowOkClick(sRowEventArg? e)
    {
        T_VOUCHER_BILL_ADJ d = e.Row as T_VOUCHER_BILL_ADJ;
        if (!e.IsEdit)
        {
            T_VOUCHER_BILL_ADJ z = allAdjBillDet.Find(x => x.ID == d.ID);
            if (z != null) allAdjBillDet.Remove(z);
        }
    }
    /// <summary>
    /// Keeps the values from before the edit. SaveClick passes them to GetUpdateSql as the old
    /// side, and CancelClick restores the header from currRow.
    /// </summary>
    private void EditClick()
    {
        _db.CopyClassValue<T_VOUCHER>(currRow, bindRow);
        curr_vou_dets = _db.CopyClass<T_VOUCHER_DET>(detailRows);
        curr_AllAdjBillDet = _db.CopyClass<T_VOUCHER_BILL_ADJ>(allAdjBillDet);
    }
    /// <summary>
    /// Fills the print range with the shown voucher's prefix, type and number, so printing covers
    /// that voucher unless the range is changed.
    /// </summary>
    private void PrintClick()
    {
        if (bindRow != null)
        {
            cPrintTransType = bindRow.TRANS_TYPE;
            cPrintChr = bindRow.VOU_CHR;
            nPrintFrom = bindRow.VOU_NO;
            nPrintTo = bindRow.VOU_NO;
        }
        print = true;
    }
    /// <summary>
    /// Collects the IDs of the vouchers in the range, then hands them to ACCPrints. Receipts and
    /// payments go through RecVouPrint, with the type passed as 0, 1 or 2 by the dialog buttons.
    /// </summary>
    private async void PrintStart(byte nPrintType = 1)
    {
        // The query builds one string from the matching IDs; vouchers 11 and 12 give "11,12,", and
        // TrimEnd below makes it "11,12".
        string cSql = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(V.ID) + ',' FROM @YEAR.T_VOUCHER V " +
                        " WHERE ISNULL(V.VOU_CHR,'') = " + cPrintChr.toSql() +
                        "  AND V.TRANS_TYPE = " + cPrintTransType.toSql("C", true) + " " +
                        $" AND V.VOU_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
                        " SELECT @X;";
        string cIds = _db.ExecScaler<string>(cSql).TrimEnd(',');
        if (!cIds.isEmpty())
        {
            var sp = new ACCPrints(_db, js);
            bool done = false;
            // Receipts pass 1 as the bill-adjust flag when the shown voucher has IS_BILL_ADJ set;
            // payments always pass 0.
            if (cPrintTransType.StartsWith("REC"))
            {
                done = await sp.RecVouPrint(cIds, paging.PageName, 0, (short)(bindRow.IS_BILL_ADJ ? 1 : 0), nPrintType, noOfCopy);
            }
            else if (cPrintTransType.StartsWith("PAY"))
            {
                done = await sp.RecVouPrint(cIds, paging.PageName, 0, 0, nPrintType, noOfCopy);
            }
            // A false result shows a missing-settings notice and keeps the dialog open.
            if (done)
                tSrv.ShowSuccess(this.title + " " + localizer["No."] + " \n" + bindRow.VOU_NO + " " + localizer["Entry Print Successfully."]);
            else
                tSrv.ShowInfo(localizer["Settings Not Found!"]);
            print = false; StateHasChanged();
        }
        else
            tSrv.ShowInfo(localizer["Data Not Found!"]);
    }
    private void DeleteClick()
    { }
    /// <summary>
    /// Checks the entry (skipped for a delete), drops lines with a zero amount, and gives new rows
    /// real IDs. It then sets each line's debit and credit accounts and queues the voucher, its
    /// lines, its adjustments, the outstanding updates and the journal update for _db.End.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;
            Dictionary<string, string> error = new Dictionary<string, string>();
            bindRow.TRANS_TYPE = curTransType;
            // A delete needs no checks, so it skips straight to building the statements.
            if (paging.PageLastStatus != AEDVStatus.Delete)
            {
                // A date outside the fiscal range on either side gives the same message, listing
                // the date and both bounds.
                if (maxDate < bindRow.VOU_DATE)
                    error.Add("txtVOU_DATE", localizer["{0} {1}, should be between {2} and {3}!",
                        vouDate, bindRow.VOU_DATE.ToString("dd-MM-yy"), minDate.ToString("dd-MM-yy"), maxDate.ToString("dd-MM-yy")]);
                else if (minDate > bindRow.VOU_DATE)
                    error.Add("txtVOU_DATE", localizer["{0} {1}, should be between {2} and {3}!",
                        vouDate, bindRow.VOU_DATE.ToString("dd-MM-yy"), minDate.ToString("dd-MM-yy"), maxDate.ToString("dd-MM-yy")]);
                // A number is a duplicate when another voucher ID has the same type, number and
                // prefix, with a null prefix counted as empty.
                if (!bindRow.VOU_NO.isEmpty())
                {
                    int nFind = _db.ExecScaler<int>("SELECT ID FROM @YEAR.T_VOUCHER WHERE ID != " + bindRow.ID +
                        " AND TRANS_TYPE = " + bindRow.TRANS_TYPE.toSql("S", true) + " AND VOU_NO = " + bindRow.VOU_NO.toSql("N", true) +
                        " AND ISNULL(VOU_CHR,'') = ISNULL(" + bindRow.VOU_CHR.toSql("C", true) + ",'')");
                    if (nFind > 0) error.Add("txt_VOU_CHR", localizer["{0} {1} already exist!", localizer["Voucher No."], bindRow.VOU_CHR + " " + bindRow.VOU_NO]);
                }
                // Lines whose amounts total less than 0.01 fail as a missing amount.
                if (detailRows.Sum(x => x.AMOUNT) < 0.01m) error.Add("detGrid", localizer["{0} is required!", localizer["Amount"]]);
                // Lets the paging object add its own checks to the error dictionary, which is
                // replaced by the returned one.
                error = paging.IsValid(error);
            }
            if (error.Count == 0)
            {
                // Lines with a zero amount are dropped before saving, on the delete path too.
                detailRows = detailRows.FindAll(x => x.AMOUNT != 0);
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // IDs below 1 mark unsaved rows; each one draws a new TRANS_ID.
                    if (bindRow.ID < 1) bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                    foreach (T_VOUCHER_DET row in detailRows)
                    {
                        if (row.VOUCHER_ID < 1) row.VOUCHER_ID = bindRow.ID;
                        // The temporary line ID is kept so this line's adjustments can be moved
                        // onto the real voucher and line IDs.
                        int lastID = row.ID;
                        if (row.ID < 1) row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        if (row.ID != lastID)
                        {
                            var ad = allAdjBillDet.FindAll(x => x.VOU_DET_ID == lastID);
                            foreach (var drw in ad)
                            {
                                drw.VOUCHER_ID = row.VOUCHER_ID;
                                drw.VOU_DET_ID = row.ID;
                            }
                        }
                        // Journals put the main account on the debit side when PAY_TYPE is true
                        // and the line account there otherwise. Payments always debit the main
                        // account, and receipts always credit it.
                        if (curTransType.Equals("JRN"))
                        {
                            if (bindRow.PAY_TYPE)
                            {
                                row.DR_ID = bindRow.ACC_ID;
                                row.CR_ID = row.DET_ACC_ID;
                            }
                            else
                            {
                                row.DR_ID = row.DET_ACC_ID;
                                row.CR_ID = bindRow.ACC_ID;
                            }
                        }
                        else if (curTransType.StartsWith("PAY"))
                        {
                            row.DR_ID = bindRow.ACC_ID;
                            row.CR_ID = row.DET_ACC_ID;
                        }
                        else if (curTransType.StartsWith("REC"))
                        {
                            row.CR_ID = bindRow.ACC_ID;
                            row.DR_ID = row.DET_ACC_ID;
                        }
                    }
                }
                // The header total is the sum of the lines kept after zero-amount lines are
                // dropped.
                bindRow.NET_AMOUNT = detailRows.Sum(X => X.AMOUNT);
                // On delete, the adjustment statements and the per-bill outstanding procedures are
                // queued here; payments use the purchase procedure and everything else the sales
                // one.
                if (paging.PageLastStatus == AEDVStatus.Delete && allAdjBillDet.Count > 0)
                {
                    _db.AddSql(_db.GetUpdateSql<T_VOUCHER_BILL_ADJ>("@YEAR.[T_VOUCHER_BILL_ADJ]",
                        paging.PageLastStatus, allAdjBillDet, curr_AllAdjBillDet));
                    if (curTransType.StartsWith("PAY")) { foreach (var abdet in allAdjBillDet) _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_BILL_OS] {abdet.BILL_ID}"); }
                    else { foreach (var abdet in allAdjBillDet) _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_BILL_OS] {abdet.BILL_ID}"); }
                }
                // Only adjustments that belong to this voucher and have a real bill are saved, so
                // the BILL_ID 0 placeholder from onBillAdjClick never reaches the table.
                allAdjBillDet = allAdjBillDet.FindAll(x => x.VOUCHER_ID == bindRow.ID && x.BILL_ID != 0);
                // Interest and deduction totals of the kept adjustments go into the header.
                bindRow.TOT_ADD = allAdjBillDet.Where(x => x.VOUCHER_ID == bindRow.ID).Sum(X => X.ADD_AMT);
                bindRow.TOT_LESS = allAdjBillDet.Where(x => x.VOUCHER_ID == bindRow.ID).Sum(X => X.LESS_AMT);

                //save to database start
                _db.Beging();
                // Each GetUpdateSql call receives the current values, the old values and the last
                // page status, which sets the kind of statement.
                _db.AddSql(_db.GetUpdateSql<T_VOUCHER>("@YEAR.[T_VOUCHER]", paging.PageLastStatus, bindRow, currRow));
                _db.AddSql(_db.GetUpdateSql<T_VOUCHER_DET>("@YEAR.[T_VOUCHER_DET]", paging.PageLastStatus, detailRows, curr_vou_dets));
                // After the adjustment rows are written, every adjusted bill has its outstanding
                // amount updated by the purchase or sales procedure.
                if (allAdjBillDet.Count > 0)
                {
                    _db.AddSql(_db.GetUpdateSql<T_VOUCHER_BILL_ADJ>("@YEAR.[T_VOUCHER_BILL_ADJ]",
                        paging.PageLastStatus, allAdjBillDet, curr_AllAdjBillDet));
                    if (curTransType.StartsWith("PAY")) { foreach (var abdet in allAdjBillDet) _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_BILL_OS] {abdet.BILL_ID}"); }
                    else { foreach (var abdet in allAdjBillDet) _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_BILL_OS] {abdet.BILL_ID}"); }
                }
                // Queued last, after the voucher, lines and adjustments, with the type and voucher
                // ID.
                _db.AddSql($"EXEC @YEAR.[UPDATE_JOURNAL] {bindRow.TRANS_TYPE.toSql("S", true)}, {bindRow.ID}");
                // End returns error text; an empty string means the batch succeeded.
                string cErr = await _db.End();
                if (cErr.isEmpty())
                {
                    // A delete shows a warning toast and an add or edit shows a success toast,
                    // each naming the last status.
                    if (paging.PageLastStatus == AEDVStatus.Delete) tSrv.ShowWarning(localizer["Entry {0} Successfully.", paging.PageLastStatus.ToString()]);
                    else tSrv.ShowSuccess(localizer["Entry {0} Successfully.", paging.PageLastStatus.ToString()]);
                    paging.PageStatus = AEDVStatus.View;
                    // Reloaded as saved, so the pager reaches the voucher; a deleted one leaves the pager's list.
                    if (paging.PageLastStatus != AEDVStatus.Delete) PageChange(new int[] { 0, 0, bindRow.ID });
                    else dataItems.Remove(bindRow.ID);
                }
                else
                {
                    // On failure, the page goes back to the mode it was saving from, so the entry
                    // can be corrected and saved again.
                    paging.PageStatus = paging.PageLastStatus;
                    tSrv.ShowError(cErr);
                }
            }
            else
            {
                // Builds a numbered message, one line per error; two errors give "1. first" and
                // "2. second" on separate lines.
                int nSr = 1;
                string errMsgs = "";
                foreach (var item in error)
                {
                    errMsgs += (nSr++) + ". " + item.Value + System.Environment.NewLine;
                }
                tSrv.ShowError(errMsgs);
            }
            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // On an exception the page mode is restored, and the message is shown and written to
            // the error table with user 0.
            paging.PageStatus = paging.PageLastStatus;
            tSrv.ShowError("AccTranEntry: " + ex.Message);
            await _db.UpdateSqlAsync("INSERT INTO @YEAR.Z_ERROR_INFO(PAGE_INFO, ERR_INFO, USER_ID) " +
                "VALUES('AccTranEntry', " + ex.Message.toSql("C", true) + ", 0)");
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Returns to view mode with the voucher shown before.
    /// </summary>
    private void CancelClick()
    {
        // In Edit mode the header from before the edit is copied back into bindRow.
        if (paging.PageStatus == AEDVStatus.Edit)
        {
            _db.CopyClassValue<T_VOUCHER>(bindRow, currRow);
        }
        // The voucher shown before is reloaded with its own lines and adjustments.
        PageChange(new int[] { 0, 0, paging.PageStatus == AEDVStatus.Add ? currRow.ID : bindRow.ID });
        // Set after PageChange is called, so the ID choice above still sees Add.
        paging.PageStatus = AEDVStatus.View;
        StateHasChanged();
    }
    /// <summary>
    /// The first time search opens with no results and no date set, it fills the range from the
    /// fiscal start up to now.
    /// </summary>
    private async void onSearchClick()
    {
        if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
        {
            searchFromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
            searchToDate = DateTime.Now;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Builds the WHERE text from the filled filters; the type filter is always present and the
    /// others are added only when set.
    /// </summary>
    private async void SearchClick()
    {
        loading = true;
        StateHasChanged();
        string cWhr = "TRANS_TYPE = " + curTransType.toSql("S", true);
        if (!searchChr.isEmpty()) cWhr += " AND ISNULL(VOU_CHR,'') = " + searchChr.toSql("C", true);
        if (searchFromNo > 0) cWhr += $" AND VOU_NO BETWEEN {searchFromNo} AND {searchToNo}";
        // Dates in year 2000 or earlier, such as those set by SearchClearClick, leave the date
        // filter out.
        if (searchFromDate.Year > 2000) cWhr += " AND VOU_DATE BETWEEN " + searchFromDate.toSql("D", true) + " AND " + searchToDate.toSql("D", true);
        searchViewRows = await _dbAccLst.GetVoucherList(cWhr);
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Searches one whole month of the fiscal year picked by a month button.
    /// </summary>
    private void mnthClick(string mnth)
    {
        srchMnth = mnth;
        int m = 0;
        // January to March belong to the calendar year after the fiscal start, and April to
        // December to the start year itself.
        if (srchMnth.toInteger() < 4) m = 1;
        searchFromDate = ((fyFromDate.Year + m).ToString() + "/" + srchMnth + "/01").toDateTime();
        // The range ends the day before the next month's first day, so February gets 28 or 29 days
        // as the year gives.
        searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
        SearchClick();
    }
    /// <summary>
    /// Resets every filter. The dates go to year 1, which turns the date filter off and lets
    /// onSearchClick fill defaults again; no search is run.
    /// </summary>
    private void SearchClearClick()
    {
        srchMnth = searchChr = "";
        searchFromNo = searchToNo = 0;
        searchFromDate = searchToDate = "0001/01/01".toDateTime();
    }
    /// <summary>
    /// Loads the clicked voucher. When it is in the pager's list, the pager also moves to its page.
    /// </summary>
    private void onSearchRowClick(sRowEventArg? e)
    {
        VoucherList row = e.Row as VoucherList;
        if (row == null) return;
        int curIdx = dataItems.IndexOf(row.ID);
        // Pager pages are 1-based, so the index gets 1 added.
        if (curIdx > -1) refAcntPage.CurrentPageNo = curIdx + 1;
        PageChange(new int[] { 0, 0, row.ID });
    }
    /// <summary>
    /// Loads one voucher with its lines, and with its adjustments when it has bill adjustment on.
    /// aPage holds either a page number, or 0 first with the voucher ID third.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        try
        {
            // The lists are emptied first, so the old voucher's lines never show with the new
            // header.
            detailRows.Clear(); allAdjBillDet.Clear(); adjBillDet.Clear();
            if (dataItems == null) return;
            int nId = 0;
            // {0, 0, 57} loads ID 57, while {3} loads dataItems[2].
            if (aPage[0] == 0 && aPage.Length > 2) nId = aPage[2];
            else nId = dataItems[aPage[0] - 1];
            string sql = $"SELECT V.* FROM @YEAR.T_VOUCHER V WHERE V.ID = {nId}";
            List<T_VOUCHER> aRows = await _db.GetDataAsync<T_VOUCHER>(sql);
            if (aRows != null && aRows.Count > 0)
            {
                _db.CopyClassValue(bindRow, aRows[0]);
                // A voucher reached by ID, such as one just saved, is added to the pager's list
                // when missing.
                if (!dataItems.Contains(bindRow.ID)) dataItems.Add(bindRow.ID);
            }
            else
            {
                // An ID with no row leaves the form blank instead of showing the previous voucher.
                _db.CopyClassValue(bindRow, new T_VOUCHER());
            }
            // DET_ACC_ID is whichever side is not the main account. With main account 5, a line
            // with CR_ID 5 and DR_ID 9 gets 9.
            sql = $"SELECT VD.*, (CASE WHEN VD.CR_ID = {bindRow.ACC_ID} THEN VD.DR_ID ELSE VD.CR_ID END) AS DET_ACC_ID FROM @YEAR.T_VOUCHER_DET VD WHERE VD.VOUCHER_ID = {nId}";
            detailRows = await _db.GetDataAsync<T_VOUCHER_DET>(sql);
            bool lBillAdj = aRows.Count > 0 && aRows[0].IS_BILL_ADJ;
            // Adjustments load only when the voucher has the flag and at least one line; the first
            // line becomes current, and its adjustments fill the grid.
            if (lBillAdj && detailRows.Count > 0)
            {
                currDetRow = detailRows[0];
                sql = $"SELECT VD.* FROM @YEAR.T_VOUCHER_BILL_ADJ VD WHERE VD.VOUCHER_ID = {nId}";
                allAdjBillDet = await _db.GetDataAsync<T_VOUCHER_BILL_ADJ>(sql);
                adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
            }
            payType = (byte)(bindRow.PAY_TYPE ? 1 : 2);
            // A journal's captions follow its stored Credit/Debit choice.
            if (curTransType.Equals("JRN")) recPayValueChanged(payType);
        }
        catch (Exception ex)
        {
            tSrv.ShowError(ex.Message);
        }
        StateHasChanged();
    }
    /// <summary>
    /// Closing the dialog without OK just hides it; no bill is added.
    /// </summary>
    private void onModelClose(sEventArgs e)
    {
        showBillList = false;
        StateHasChanged();
    }
    /// <summary>
    /// Turns the bills ticked in the dialog into adjustment rows on the current line, adds late
    /// interest from the REC_LATE day bands, and sets the line amount to their sum.
    /// </summary>
    private void onOkClicked(sEventArgs e)
    {
        object vals = e.Value;
        // The selected IDs arrive as a list of strings, and bills are matched on their ID text.
        List<V_BILL_VIEW> vs = billList.FindAll(x => ((List<string>)vals).Contains(x.ID.ToString()));
        // Every setting whose name starts with REC_LATE is a day band with FROM_VAL, TO_VAL and a
        // percentage in VALUE.
        List<valbemexCommon.Model.M_APP_SETTINGS> recs = appSetting.FindAll(x => x.NAME.StartsWith("REC_LATE"));
        // Placeholders without a bill are dropped first, so the count below covers real rows only.
        var ds = allAdjBillDet.FindAll(x => x.BILL_ID == 0);
        foreach (var d in ds) allAdjBillDet.Remove(d);
        // With 2 rows left, new rows get -3, -4 and so on.
        int eid = (allAdjBillDet.Count + 1) * -1;
        foreach (V_BILL_VIEW bill in vs)
        {
            T_VOUCHER_BILL_ADJ bd = new T_VOUCHER_BILL_ADJ();
            bd.ID = eid--;
            bd.VOUCHER_ID = bindRow.ID;
            bd.VOU_DET_ID = currDetRow.ID;
            bd.BILL_ID = bill.ID;
            bd.BILL_NO = bill.BILL_NO;
            bd.BILL_DATE = bill.BILL_DATE;
            bd.BILL_AMT = bill.BILL_AMT;
            bd.RCVD_AMT = bill.RCVD_AMOUNT;
            bd.TOT_DAYS = bill.TOT_DAYS;
            bd.OS_AMT = bill.OS_AMT;
            if (recs.Count > 0)
            {
                // The first band whose inclusive range holds the bill's days gives the rate. A
                // band from 31 to 60 at 12% on 5000 pending over 45 days gives 600 / 365 * 45 =
                // 73.97, which rounds to 74.
                var rec = recs.Find(x => bd.TOT_DAYS >= x.FROM_VAL.toInteger() && bd.TOT_DAYS <= x.TO_VAL.toInteger());
                if (rec != null)
                {
                    bd.ADD_PER = rec.VALUE.toDecimal();
                    decimal ad = (bd.ADD_PER * bill.OS_AMT / 100);
                    bd.ADD_AMT = Math.Round(ad / 365 * bd.TOT_DAYS, 0);
                }
            }
            // No deduction is applied here; with the example above, the total and the adjusted
            // amount are 5074.
            bd.TOT_AMT = bill.OS_AMT + bd.ADD_AMT;
            bd.ADJ_AMT = bd.TOT_AMT;
            allAdjBillDet.Add(bd);
        }
        // The grid is refiltered to the current line, and its adjusted amounts add up to the
        // line's amount.
        adjBillDet = allAdjBillDet.FindAll(x => x.VOU_DET_ID == currDetRow.ID);
        currDetRow.AMOUNT = adjBillDet.Sum(x => x.ADJ_AMT);
        showBillList = false;
        StateHasChanged();
    }
    /// <summary>
    /// Empties the lists and column sets when the component is removed.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        dataItems.Clear(); searchViewRows.Clear(); accViewRows.Clear(); columns.Clear();
        billDetColumns.Clear(); billList.Clear(); detailRows.Clear();curr_vou_dets.Clear();
        adjBillDet.Clear(); allAdjBillDet.Clear(); curr_AllAdjBillDet.Clear();
        accountList.Clear(); allAccountList.Clear(); members.Clear();appSetting.Clear();
        viewColumns.Clear(); detColumns.Clear(); adjDetColumns.Clear();
        // Tells the runtime not to run a finalizer for this object.
        GC.SuppressFinalize(this);
    }
}
