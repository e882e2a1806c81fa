/*
 * Builds an account-entry page at /accmst that shows one account at a time and lets the user add,
 * edit, save or cancel it. The render tree and its fragments are built in code. After the first
 * render it reads the browser height, loads the lookup lists and the list of account IDs, and then
 * opens the last ID. PageChange loads a record by ID into bindRow, the single EditForm model that
 * every field control reads and writes. currRow holds a snapshot taken before Add or Edit, which
 * Cancel uses and which SaveClick passes with bindRow to the SQL builder. A separate search panel
 * loads the full account list once and filters it by first-character buttons.
 */
using System.Data;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;

namespace belreTec.Pages.Masters;
/// <summary>
/// Routed component with no markup file: all output comes from BuildRenderTree, and IDisposable is
/// used only to empty the lists when the page goes away.
/// </summary>
[Route("/accmst")]
public class AccMst : ComponentBase, IDisposable
{
    [Inject]
    private IToastService tSrv { get; set; } = null!;
    [Inject]
    private IJSRuntime _js { get; set; } = null!;
    [Inject]
    private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; } = null!;

    /// <summary>
    /// The three data services are given the JS runtime through SetJS on the first render, before
    /// LoadData runs any query, so none of them is used before OnAfterRenderAsync.
    /// </summary>
    [Inject]
    private valbemexCommon.Model.ICommon_Service _dbCom { get; set; } = null!;
    [Inject]
    private IAccount_Services _dbAcc { get; set; } = null!;
    [Inject]
    private ISqlDB _db { get; set; } = null!;
    
    /// <summary>
    /// Starts true so the pagination control gets Loading and the grid shows "Data Loading..."
    /// until the first render has loaded its data.
    /// </summary>
    private bool loading = true;
    /// <summary>
    /// Selects the active tab: 1 is the Tax pane and 2 is the Bank pane. The tab links set it, and
    /// the pane classes switch between "active" and "fade" from it.
    /// </summary>
    private byte activePgNo = 1;
    /// <summary>
    /// Fallback grid height used until OnAfterRenderAsync replaces it with the browser height minus
    /// 550.
    /// </summary>
    private int screenHeight = 450;
    
    /// <summary>
    /// Selected values of the multi-select Use As combo. PageChange fills it from the comma list in
    /// ACC_TYPE_IDs, AddClick empties it, and SaveClick drops zeros before joining it back into
    /// that field.
    /// </summary>
    private List<byte>            aAccType   = new();
    /// <summary>
    /// Account IDs that the pagination walks through. Pagination position n maps to dataItems[n -
    /// 1], and SaveClick appends to it on Add and removes from it on Delete.
    /// </summary>
    private List<int>             dataItems  = new();
    /// <summary>
    /// Labels for the quick-filter buttons in the search panel. They are fetched on the first
    /// search only and stay loaded afterwards.
    /// </summary>
    private List<string>          nameChars  = new();

    /// <summary>
    /// Area, city, state and country lists feed the address combos. Their change handlers cascade
    /// through these lists: area sets city, city sets state, state sets country.
    /// </summary>
    private List<M_AREA>            areas      = new();
    private List<M_CITY>            cities     = new();
    private List<M_STATE>           states     = new();
    private List<M_COUNTRY>         countries  = new();
    /// <summary>
    /// Account heads offered in the A/c Head combo, loaded once in LoadData.
    /// </summary>
    private List<AccHeadList>       accHeads   = new();
    /// <summary>
    /// Standard-list lookups loaded by key in LoadData: ACC_AS, TAX_TYPE and AMT_TYPE.
    /// </summary>
    private List<M_STD_LIST>        accTypes   = new();
    private List<M_STD_LIST>        taxTypes   = new();
    private List<M_STD_LIST>        accAmtTypes = new();
    /// <summary>
    /// Choices for the Main A/c combo. The list is always rebuilt from allAccountList keeping only
    /// rows with P_ACC_ID == 0, and EditClick also drops the record being edited.
    /// </summary>
    private List<AccList>      accountList = new();
    /// <summary>
    /// Full account list used as the source for accountList. It is loaded in LoadData and read
    /// again after every successful save.
    /// </summary>
    private List<AccList>      allAccountList = new();

    /// <summary>
    /// Snapshot of the record shown before Add or Edit. Cancel restores from it, and SaveClick
    /// passes it to GetUpdateSql beside bindRow.
    /// </summary>
    private M_ACCOUNT          currRow    = new();
    /// <summary>
    /// The EditForm model. It is never reassigned; CopyClassValue writes new values into it, so
    /// every bound control keeps pointing at the same instance.
    /// </summary>
    private M_ACCOUNT          bindRow    = new();

    /// <summary>
    /// Rows the search grid currently shows. It is either the whole of allAccViewRows or a
    /// prefix-filtered subset of it.
    /// </summary>
    private List<AccList>      accViewRows  = new();
    /// <summary>
    /// Cache of the full search list. SearchClick loads it only while it is empty, so later
    /// searches reuse it.
    /// </summary>
    private List<AccList>      allAccViewRows  = new();
    
    //all page variables
    private List<DGColumn> columns = new List<DGColumn>();
    
    // Combo box
    private ComboListData comboSettings = new ComboListData();
    /// <summary>
    /// One paging object is shared by the pagination bar and every field control. PageSize 1 shows
    /// one account per page. Its PageStatus and PageLastStatus decide what SaveClick, CancelClick
    /// and the address change handlers do.
    /// </summary>
    private DGPaging paging = new()
    {
        Enabled = true, PageSize = 1,
        PageStatus = AEDVStatus.View
    };
    /// <summary>
    /// Account head IDs to leave out of the search list. SearchClick adds -1 when it is empty so
    /// the generated NOT IN (...) clause always has at least one value.
    /// </summary>
    private List<int> aNotInAcc = new();
    
    /// <summary>
    /// Builds four fragments (pagination, search panel, form and EditForm wrapper) and hands the
    /// first, second and fourth to ValbemexForm as its Pagination, SearchContent and ChildContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Wires the pagination bar's add, edit, save, cancel, search and page-change events to
        // this page's handlers, and passes dataItems as the list being paged.
        RenderFragment paginationContent = b =>
        {
            b.OpenComponent<Pagination<int>>(0);
            b.AddComponentParameter(1, "DataItems", dataItems);
            b.AddComponentParameter(2, "Paging", paging);
            b.AddComponentParameter(3, "ShowInfo", false);
            b.AddComponentParameter(4, "Loading", loading);
            b.AddComponentParameter(5, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            b.AddComponentParameter(6, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            b.AddComponentParameter(7, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            b.AddComponentParameter(8, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            b.AddComponentParameter(9, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            b.AddComponentParameter(10, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, SearchClick));
            b.AddComponentParameter(11, "GVStatus", GridViewStatus.All);
            b.CloseComponent();
        };

        // The "*" button label shows the number of paged IDs (dataItems.Count), not the number of
        // search rows. One more button is rendered per entry in nameChars.
        RenderFragment searchContent = b =>
        {
            b.OpenElement(20, "button");
            b.AddAttribute(21, "id", "all");
            b.AddAttribute(22, "type", "button");
            b.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => srchBtnClick("*")));
            b.AddAttribute(24, "style", "width:40px;border-radius:7px;");
            b.AddContent(25, "\u00A0* " + dataItems.Count);
            b.CloseElement();
            // The foreach variable is a new variable on each pass, so each button's lambda passes
            // its own label to srchBtnClick.
            foreach (string item in nameChars)
            {
                b.OpenElement(26, "button");
                b.AddAttribute(27, "id", item);
                b.AddAttribute(28, "type", "button");
                b.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => srchBtnClick(item)));
                b.AddAttribute(30, "style", "width:40px;border-radius:7px;");
                b.AddContent(31, item);
                b.CloseElement();
            }
            // Read-only grid over accViewRows. Clicking a row goes to onSearchRowClick, which
            // loads that account into the form.
            b.OpenComponent<DataGridComponent<AccList>>(32);
            b.AddComponentParameter(33, "Name", "dgAccView");
            b.AddComponentParameter(34, "DataItems", accViewRows);
            b.AddComponentParameter(35, "Columns", columns);
            b.AddComponentParameter(36, "Height", screenHeight.ToString() + "px");
            b.AddComponentParameter(37, "GVStatus", GridViewStatus.ReadOnly);
            b.AddComponentParameter(38, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            b.AddComponentParameter(39, "OrderColumns", "2:asc");
            b.AddComponentParameter(40, "DataLoading", loading ? "Data Loading..." : "");
            b.AddComponentParameter(41, "Paging", new DGPaging { Enabled = true, PageSize = 0 });
            b.CloseComponent();
        };

        // The EditContext argument is ignored. The method group BuildAccountForm is turned into
        // the RenderFragment that draws the fields.
        RenderFragment<EditContext> formContent = context => BuildAccountForm;

        // EditForm is given bindRow as its Model. Because that object is only ever updated in
        // place, validation state stays tied to the same instance across record changes.
        RenderFragment childContent = b =>
        {
            b.OpenComponent<EditForm>(50);
            b.AddComponentParameter(51, "Model", bindRow);
            b.AddComponentParameter(52, "ChildContent", formContent);
            b.CloseComponent();
        };

        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", (string)localizer["Account Entry"]);
        builder.AddComponentParameter(2, "Width", "1000px");
        builder.AddComponentParameter(3, "Pagination", paginationContent);
        builder.AddComponentParameter(4, "SearchContent", searchContent);
        builder.AddComponentParameter(5, "ChildContent", childContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the whole entry form as nested tables and Bootstrap rows. Sequence numbers are fixed
    /// literals, and each AddText call uses its base number through base + 8. Base values are
    /// therefore spaced at least 9 apart, and new fields must keep to that gap.
    /// </summary>
    private void BuildAccountForm(RenderTreeBuilder b)
    {
        b.OpenElement(0, "table");
        b.AddAttribute(1, "class", "table table-borderless");
        b.OpenElement(2, "thead");

        b.OpenElement(3, "tr");
        b.OpenElement(4, "th");
        b.AddAttribute(5, "colspan", "3");
        // Name is the only text field marked Required. The code and amount-type controls are the
        // other required inputs.
        AddText(b, 10, "txtACC_NAME", (string)localizer["Name"], "width:100px|width:400px", bindRow.ACC_NAME, value => bindRow.ACC_NAME = value, required: true);
        AddText(b, 20, "txtENG_NAME", "Eng. Name", "width:100px|width:400px", bindRow.ENG_NAME, value => bindRow.ENG_NAME = value);
        b.OpenElement(30, "table");
        b.OpenElement(31, "tr");
        b.OpenElement(32, "td");
        // Account number input. AddClick pre-fills it with the highest existing code plus one, and
        // SaveClick rejects a code already used by another qualifying account.
        b.OpenComponent<ValbemexNum<int>>(33);
        b.AddComponentParameter(34, "Name", "numACC_CODE");
        b.AddComponentParameter(35, "Caption", (string)localizer["A/c No."]);
        b.AddComponentParameter(36, "Type", inputType.Number);
        b.AddComponentParameter(37, "Paging", paging);
        b.AddComponentParameter(38, "Required", true);
        b.AddComponentParameter(39, "Style", "width:100px|width:100px");
        b.AddComponentParameter(40, "Value", bindRow.ACC_CODE);
        b.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<int>(this, value => bindRow.ACC_CODE = value));
        b.CloseComponent();
        b.CloseElement();
        b.AddMarkupContent(42, "<td width=\"20px\"></td>");
        b.OpenElement(43, "td");
        AddText(b, 50, "txtSHORT_NAME", (string)localizer["Short Name"], "width:100px|width:180px", bindRow.SHORT_NAME, value => bindRow.SHORT_NAME = value);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        // Tax type combo. Its text column is taken from the localizer, so the displayed field name
        // can change with the active language.
        b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(60);
        b.AddComponentParameter(61, "Name", "cmbTAX_TYPE");
        b.AddComponentParameter(62, "DataSource", taxTypes);
        b.AddComponentParameter(63, "FieldValue", "STD_ID");
        b.AddComponentParameter(64, "FieldText", (string)localizer["STD_VALUE"]);
        b.AddComponentParameter(65, "Caption", (string)localizer["Tax Type"]);
        b.AddComponentParameter(66, "Style", "width:100px|width:180px");
        b.AddComponentParameter(67, "Paging", paging);
        b.AddComponentParameter(68, "Value", bindRow.TAX_TYPE);
        b.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.TAX_TYPE = value));
        b.CloseComponent();
        b.CloseElement();

        b.OpenElement(70, "th");
        b.AddAttribute(71, "colspan", "3");
        // Use As is a multiselect bound only through Values = aAccType, with no Value or
        // ValueChanged pair. SaveClick reads aAccType to build ACC_TYPE_IDs.
        b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(72);
        b.AddComponentParameter(73, "Values", aAccType);
        b.AddComponentParameter(74, "Name", "cmbACC_TYPE_ID");
        b.AddComponentParameter(75, "DataSource", accTypes);
        b.AddComponentParameter(76, "FieldValue", "STD_ID");
        b.AddComponentParameter(77, "FieldText", (string)localizer["STD_VALUE"]);
        b.AddComponentParameter(78, "Caption", (string)localizer["Use As"]);
        b.AddComponentParameter(79, "Style", "width:100px|width:280px");
        b.AddComponentParameter(80, "Multiselection", true);
        b.AddComponentParameter(81, "Paging", paging);
        b.CloseComponent();
        // Changing the account head only triggers a re-render through accHeadChanged. The chosen
        // value itself is written through ValueChanged.
        b.OpenComponent<ValbemexCombo<short, AccHeadList>>(90);
        b.AddComponentParameter(91, "Name", "cmbACC_HEAD_ID");
        b.AddComponentParameter(92, "DataSource", accHeads);
        b.AddComponentParameter(93, "FieldValue", "ID");
        b.AddComponentParameter(94, "FieldText", "HEAD_NAME");
        b.AddComponentParameter(95, "Caption", (string)localizer["A/c Head"]);
        b.AddComponentParameter(96, "Style", "width:100px|width:280px");
        b.AddComponentParameter(97, "ItemChanged", EventCallback.Factory.Create<object>(this, accHeadChanged));
        b.AddComponentParameter(98, "Paging", paging);
        b.AddComponentParameter(99, "Value", bindRow.ACC_HEAD_ID);
        b.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.ACC_HEAD_ID = value));
        b.CloseComponent();
        // Main (parent) account combo over accountList. Only top-level accounts appear, so a
        // parent chosen here never has a parent of its own.
        b.OpenComponent<ValbemexCombo<short, AccList>>(110);
        b.AddComponentParameter(111, "Name", "cmbP_ACC_ID");
        b.AddComponentParameter(112, "DataSource", accountList);
        b.AddComponentParameter(113, "FieldValue", "ID");
        b.AddComponentParameter(114, "FieldText", "ACC_NAME");
        b.AddComponentParameter(115, "Caption", (string)localizer["Main"] + " " + (string)localizer["A/c."]);
        b.AddComponentParameter(116, "Style", "width:100px|width:250px");
        b.AddComponentParameter(117, "Paging", paging);
        b.AddComponentParameter(118, "Value", bindRow.P_ACC_ID);
        b.AddComponentParameter(119, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.P_ACC_ID = value));
        b.CloseComponent();
        b.AddMarkupContent(120, "<div style=\"height:45px;\"></div>");
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(130, "tr");
        b.OpenElement(131, "th");
        b.AddAttribute(132, "colspan", "3");
        AddText(b, 140, "txtADDR_1", (string)localizer["Address"], "width:100px|width:400px", bindRow.ADDR_1, value => bindRow.ADDR_1 = value);
        AddText(b, 150, "txtADDR_2", "", "width:100px|width:400px", bindRow.ADDR_2, value => bindRow.ADDR_2 = value);
        b.OpenElement(160, "div");
        b.AddAttribute(161, "class", "container p-0");
        b.OpenElement(162, "div");
        b.AddAttribute(163, "class", "row");
        b.OpenElement(164, "div");
        b.AddAttribute(165, "style", "width:330px;");
        // Choosing an area runs onAreaChanged, which fills in the city and a pincode. Both changes
        // happen only while adding or editing.
        b.OpenComponent<ValbemexCombo<int, M_AREA>>(170);
        b.AddComponentParameter(171, "Name", "cmbAREA_ID");
        b.AddComponentParameter(172, "DataSource", areas);
        b.AddComponentParameter(173, "FieldValue", "ID");
        b.AddComponentParameter(174, "FieldText", "AREA_NAME");
        b.AddComponentParameter(175, "Caption", (string)localizer["Area/Village"]);
        b.AddComponentParameter(176, "Style", "width:100px|width:200px");
        b.AddComponentParameter(177, "ItemChanged", EventCallback.Factory.Create<object>(this, onAreaChanged));
        b.AddComponentParameter(178, "Paging", paging);
        b.AddComponentParameter(179, "Value", bindRow.AREA_ID);
        b.AddComponentParameter(180, "ValueChanged", EventCallback.Factory.Create<int>(this, value => bindRow.AREA_ID = value));
        b.CloseComponent();
        b.CloseElement();
        b.OpenElement(181, "div");
        b.AddAttribute(182, "class", "p-0");
        b.AddAttribute(183, "style", "width:170px;");
        // Pincode text is capped at 6 characters. onAreaChanged may overwrite it.
        AddText(b, 190, "txtPINCODE", (string)localizer["PinCode"], "width:90px|width:90px", bindRow.PINCODE, value => bindRow.PINCODE = value, maxLength: 6);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        // Choosing a city runs onCityChanged, which copies that city's state into bindRow.
        b.OpenComponent<ValbemexCombo<int, M_CITY>>(200);
        b.AddComponentParameter(201, "Name", "cmbCITY_ID");
        b.AddComponentParameter(202, "DataSource", cities);
        b.AddComponentParameter(203, "FieldValue", "ID");
        b.AddComponentParameter(204, "FieldText", "CITY_NAME");
        b.AddComponentParameter(205, "Caption", (string)localizer["City"]);
        b.AddComponentParameter(206, "Style", "width:100px|width:200px");
        b.AddComponentParameter(207, "ItemChanged", EventCallback.Factory.Create<object>(this, onCityChanged));
        b.AddComponentParameter(208, "Paging", paging);
        b.AddComponentParameter(209, "Value", bindRow.CITY_ID);
        b.AddComponentParameter(210, "ValueChanged", EventCallback.Factory.Create<int>(this, value => bindRow.CITY_ID = value));
        b.CloseComponent();
        b.OpenElement(211, "div");
        b.AddAttribute(212, "class", "container p-0");
        b.OpenElement(213, "div");
        b.AddAttribute(214, "class", "row");
        b.OpenElement(215, "div");
        b.AddAttribute(216, "style", "width:330px;");
        // Choosing a state runs onStateChanged, which copies that state's country into bindRow.
        b.OpenComponent<ValbemexCombo<int, M_STATE>>(220);
        b.AddComponentParameter(221, "Name", "cmbSTATE_ID");
        b.AddComponentParameter(222, "DataSource", states);
        b.AddComponentParameter(223, "FieldValue", "ID");
        b.AddComponentParameter(224, "FieldText", "STATE_NAME");
        b.AddComponentParameter(225, "Caption", (string)localizer["State"]);
        b.AddComponentParameter(226, "Style", "width:100px|width:200px");
        b.AddComponentParameter(227, "ItemChanged", EventCallback.Factory.Create<object>(this, onStateChanged));
        b.AddComponentParameter(228, "Paging", paging);
        b.AddComponentParameter(229, "Value", bindRow.STATE_ID);
        b.AddComponentParameter(230, "ValueChanged", EventCallback.Factory.Create<int>(this, value => bindRow.STATE_ID = value));
        b.CloseComponent();
        b.CloseElement();
        b.OpenElement(231, "div");
        b.AddAttribute(232, "class", "p-0");
        b.AddAttribute(233, "style", "width:220px;");
        b.OpenComponent<ValbemexCombo<short, M_COUNTRY>>(240);
        b.AddComponentParameter(241, "Name", "cmbCOUNTRY_ID");
        b.AddComponentParameter(242, "DataSource", countries);
        b.AddComponentParameter(243, "FieldValue", "ID");
        b.AddComponentParameter(244, "FieldText", "COUNTRY_NAME");
        b.AddComponentParameter(245, "Caption", (string)localizer["Country"]);
        b.AddComponentParameter(246, "Style", "width:70px|width:150px");
        b.AddComponentParameter(247, "Paging", paging);
        b.AddComponentParameter(248, "Value", bindRow.COUNTRY_ID);
        b.AddComponentParameter(249, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.COUNTRY_ID = value));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(250, "th");
        b.AddAttribute(251, "colspan", "3");
        b.OpenElement(252, "div");
        b.AddAttribute(253, "class", "container");
        b.OpenElement(254, "div");
        b.AddAttribute(255, "class", "row");
        b.OpenElement(256, "div");
        b.AddAttribute(257, "class", "col p-0");
        AddText(b, 260, "txtMOBILE_1", (string)localizer["Mobile"], "width:100px|width:160px", bindRow.MOBILE_1, value => bindRow.MOBILE_1 = value);
        b.CloseElement();
        b.OpenElement(270, "div");
        b.AddAttribute(271, "class", "col px-0");
        // A null caption makes AddText skip the Caption parameter. The 1px label width lets this
        // second mobile box sit beside the first one without a visible label.
        AddText(b, 280, "txtMOBILE_2", null, "width:1px|width:160px", bindRow.MOBILE_2, value => bindRow.MOBILE_2 = value);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.OpenElement(290, "div");
        b.AddAttribute(291, "class", "container");
        b.OpenElement(292, "div");
        b.AddAttribute(293, "class", "row");
        b.OpenElement(294, "div");
        b.AddAttribute(295, "class", "col p-0");
        AddText(b, 300, "txtPHONE_1", (string)localizer["Phone"], "width:100px|width:160px", bindRow.PHONE_1, value => bindRow.PHONE_1 = value);
        b.CloseElement();
        b.OpenElement(310, "div");
        b.AddAttribute(311, "class", "col px-0");
        AddText(b, 320, "txtPHONE_2", null, "width:1px|width:160px", bindRow.PHONE_2, value => bindRow.PHONE_2 = value);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        AddText(b, 330, "txtEMAIL_ADDR", (string)localizer["Email"], "width:100px|width:250px", bindRow.EMAIL_ADDR, value => bindRow.EMAIL_ADDR = value);
        b.OpenElement(340, "div");
        b.AddAttribute(341, "class", "container");
        b.OpenElement(342, "div");
        b.AddAttribute(343, "class", "row");
        b.OpenElement(344, "div");
        b.AddAttribute(345, "class", "col p-0");
        // Opening amount is limited to 0 through 99999999 with at most 8 digits. PageChange stores
        // the absolute value of the loaded amount, so the field never shows a negative number.
        b.OpenComponent<ValbemexNum<decimal>>(346);
        b.AddComponentParameter(347, "Type", inputType.Number);
        b.AddComponentParameter(348, "Name", "numOPEN_AMT");
        b.AddComponentParameter(349, "Caption", (string)localizer["A/c Opening"]);
        b.AddComponentParameter(350, "Style", "width:100px|width:160px");
        b.AddComponentParameter(351, "MinValue", 0m);
        b.AddComponentParameter(352, "MaxValue", 99999999m);
        b.AddComponentParameter(353, "MaxLength", 8);
        b.AddComponentParameter(354, "Paging", paging);
        b.AddComponentParameter(355, "Value", bindRow.OPEN_AMT);
        b.AddComponentParameter(356, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => bindRow.OPEN_AMT = value));
        b.CloseComponent();
        b.CloseElement();
        b.OpenElement(360, "div");
        b.AddAttribute(361, "class", "col px-0");
        // Amount type beside the opening amount, from the AMT_TYPE list. It is required.
        b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(362);
        b.AddComponentParameter(363, "Name", "cmbOPEN_TYPE_ID");
        b.AddComponentParameter(364, "DataSource", accAmtTypes);
        b.AddComponentParameter(365, "FieldValue", "STD_ID");
        b.AddComponentParameter(366, "FieldText", (string)localizer["STD_VALUE"]);
        b.AddComponentParameter(367, "Style", "width:60px|width:90px");
        b.AddComponentParameter(368, "Required", true);
        b.AddComponentParameter(369, "Paging", paging);
        b.AddComponentParameter(370, "Value", bindRow.OPEN_TYPE_ID);
        b.AddComponentParameter(371, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.OPEN_TYPE_ID = value));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.OpenElement(380, "table");
        b.OpenElement(381, "tr");
        b.OpenElement(382, "td");
        b.AddAttribute(383, "class", "pe-5");
        b.OpenComponent<ValbemexChkB>(384);
        b.AddComponentParameter(385, "Name", "chkIS_BLACKLIST");
        b.AddComponentParameter(386, "Caption", (string)localizer["Black List"]);
        b.AddComponentParameter(387, "Style", "width:100px|width:35px; height:38px;margin:0");
        b.AddComponentParameter(388, "Paging", paging);
        b.AddComponentParameter(389, "Value", bindRow.IS_BLACKLIST);
        b.AddComponentParameter(390, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => bindRow.IS_BLACKLIST = value));
        b.CloseComponent();
        b.CloseElement();
        b.OpenElement(391, "td");
        b.AddAttribute(392, "class", "ps-5");
        b.OpenComponent<ValbemexChkB>(393);
        b.AddComponentParameter(394, "Name", "chkIsActive");
        b.AddComponentParameter(395, "Caption", (string)localizer["Active"]);
        b.AddComponentParameter(396, "Style", "width:100px|width:35px; height:38px;margin:0");
        b.AddComponentParameter(397, "Paging", paging);
        b.AddComponentParameter(398, "Value", bindRow.IS_ACTIVE);
        b.AddComponentParameter(399, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => bindRow.IS_ACTIVE = value));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        // Tab strip. Each link's onclick only sets activePgNo, and the re-render that follows the
        // EventCallback applies the active and fade classes. The Bank link targets the pane whose
        // id is "address".
        b.OpenElement(400, "tr");
        b.OpenElement(401, "th");
        b.AddAttribute(402, "colspan", "6");
        b.OpenElement(403, "ul");
        b.AddAttribute(404, "class", "nav nav-tabs");
        b.OpenElement(405, "li");
        b.AddAttribute(406, "class", "nav-item");
        b.OpenElement(407, "a");
        b.AddAttribute(408, "class", "py-1 px-3 nav-link " + (activePgNo == 1 ? "active" : ""));
        b.AddAttribute(409, "data-toggle", "tab");
        b.AddAttribute(410, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => activePgNo = 1));
        b.AddAttribute(411, "href", "#taxs");
        b.AddContent(412, (string)localizer["Tax"]);
        b.CloseElement();
        b.CloseElement();
        b.OpenElement(413, "li");
        b.AddAttribute(414, "class", "nav-item");
        b.OpenElement(415, "a");
        b.AddAttribute(416, "class", "py-1 px-3 nav-link " + (activePgNo == 2 ? "active" : ""));
        b.AddAttribute(417, "data-toggle", "tab");
        b.AddAttribute(418, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => activePgNo = 2));
        b.AddAttribute(419, "href", "#address");
        b.AddContent(420, (string)localizer["Bank"]);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        // Both panes are always rendered. Only their CSS classes change, so values typed in the
        // hidden pane stay bound to bindRow.
        b.OpenElement(421, "div");
        b.AddAttribute(422, "class", "tab-content");
        b.OpenElement(423, "div");
        b.AddAttribute(424, "id", "address");
        b.AddAttribute(425, "class", "container m-1 tab-pane " + (activePgNo == 2 ? "active" : "fade"));
        b.AddAttribute(426, "style", "height:130px;");
        b.OpenElement(427, "table");
        b.OpenElement(428, "tr");
        b.OpenElement(429, "th");
        b.AddAttribute(430, "colspan", "3");
        AddText(b, 440, "txtBANK_ACC_NAME", (string)localizer["Bank A/c."], "width:110px|width:250px", bindRow.BANK_ACC_NAME, value => bindRow.BANK_ACC_NAME = value);
        AddText(b, 450, "txtBANK_ACC_NO", (string)localizer["Bank A/c. No."], "width:110px|width:200px", bindRow.BANK_ACC_NO, value => bindRow.BANK_ACC_NO = value);
        AddText(b, 460, "txtBANK_IFSC", "IFS Code", "width:110px|width:150px", bindRow.BANK_IFSC, value => bindRow.BANK_IFSC = value);
        b.CloseElement();
        b.OpenElement(470, "th");
        b.AddAttribute(471, "colspan", "3");
        AddText(b, 480, "txtBANK_SWIFT", "SWIFT Code", "width:110px|width:150px", bindRow.BANK_SWIFT, value => bindRow.BANK_SWIFT = value);
        AddText(b, 490, "txtBANK_NAME", (string)localizer["Bank Name"], "width:110px|width:200px", bindRow.BANK_NAME, value => bindRow.BANK_NAME = value);
        AddText(b, 500, "txtBANK_BRANCH", (string)localizer["Bank Branch"], "width:110px|width:200px", bindRow.BANK_BRANCH, value => bindRow.BANK_BRANCH = value);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(510, "div");
        b.AddAttribute(511, "id", "taxs");
        b.AddAttribute(512, "class", "container m-1 tab-pane " + (activePgNo == 1 ? "active" : "fade"));
        b.AddAttribute(513, "style", "height:130px;");
        b.OpenElement(514, "table");
        b.OpenElement(515, "tr");
        b.OpenElement(516, "th");
        // GST, CST, PAN and TAN numbers are plain text fields with no format check in this
        // component.
        AddText(b, 520, "txtGST_NO", "GST No.:", "width:100px|width:180px", bindRow.GST_NO, value => bindRow.GST_NO = value);
        AddText(b, 530, "txtCST_NO", "CST No.:", "width:100px|width:180px", bindRow.CST_NO, value => bindRow.CST_NO = value);
        b.CloseElement();
        b.AddMarkupContent(540, "<th width=\"100\"></th>");
        b.OpenElement(541, "th");
        AddText(b, 550, "txtPAN_NO", "PAN No.:", "width:100px|width:180px", bindRow.PAN_NO, value => bindRow.PAN_NO = value);
        AddText(b, 560, "txtTAN_NO", "TAN No.:", "width:100px|width:180px", bindRow.TAN_NO, value => bindRow.TAN_NO = value);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        // These closes unwind the tab-content div, the th and tr of that row, the thead and the
        // outer table. Every Open earlier in the method must have a matching Close here.
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
    }

    /// <summary>
    /// Renders one ValbemexText control using sequence numbers seq through seq + 8. Optional
    /// parameters that are left out still keep their fixed offsets, so each parameter keeps a
    /// stable sequence number across renders. A caption of "" is passed on, while only null is
    /// skipped.
    /// </summary>
    private void AddText(RenderTreeBuilder b, int seq, string name, string? caption, string style, string value, Action<string> setter, bool required = false, decimal? maxLength = null)
    {
        b.OpenComponent<ValbemexText>(seq);
        b.AddComponentParameter(seq + 1, "Name", name);
        if (caption != null) b.AddComponentParameter(seq + 2, "Caption", caption);
        b.AddComponentParameter(seq + 3, "Style", style);
        if (required) b.AddComponentParameter(seq + 4, "Required", true);
        if (maxLength != null) b.AddComponentParameter(seq + 5, "MaxLength", maxLength.Value);
        b.AddComponentParameter(seq + 6, "Paging", paging);
        b.AddComponentParameter(seq + 7, "Value", value);
        // The setter lambda writes straight into bindRow. EventCallback re-renders this component
        // after each change.
        b.AddComponentParameter(seq + 8, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        b.CloseComponent();
    }
    
    /// <summary>
    /// Sets only the page name. Data loading waits until OnAfterRenderAsync because the services
    /// need the JS runtime first.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "accmst";
        base.OnInitialized();
    }
    /// <summary>
    /// Loads every lookup list one after another, then the list of account IDs to page through.
    /// accountList is derived from allAccountList and holds only entries with P_ACC_ID == 0.
    /// </summary>
    private async Task LoadData()
    {
        areas = await _dbCom.GetAreaList();
        cities = await _dbCom.GetCityList();
        states = await _dbCom.GetStateList();
        countries = await _dbCom.GetCountryList();
        accTypes = await _dbCom.GetStdList("ACC_AS");
        accAmtTypes = await _dbCom.GetStdList("AMT_TYPE");
        accHeads = await _dbAcc.GetAccHeadList();
        taxTypes = await _dbCom.GetStdList("TAX_TYPE");
        allAccountList = await _dbAcc.GetAccList(AccTypes.Account, "", true);
        accountList = allAccountList.FindAll(x=>x.P_ACC_ID == 0);

        // comboSettings is given the same source and member names as the Use As combo.
        comboSettings.DataSource = accTypes;
        comboSettings.ValueMember = "STD_ID";
        comboSettings.TextMember = "STD_VALUE";

        // Only accounts that join to an M_ACC_TYPE row are paged. The NOT IN test compares the
        // whole ACC_TYPE_IDS string (null becomes '0'), so a combined value such as '1,3' is not
        // excluded by it.
        dataItems = await _db.GetDataAsync<int>("SELECT A.ID FROM @YEAR.M_ACCOUNT A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE ISNULL(AT.ACC_TYPE_IDS,'0') NOT IN ('1','2','6')");
    }
    /// <summary>
    /// Runs its body only once. It attaches JS to the services, sizes the grid, loads data, defines
    /// the grid columns, and then opens the last paged account.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if(firstRender)
        {
            loading = true;
            await _db.SetJS(_js);
            await _dbCom.SetJS(_js);
            await _dbAcc.SetJS(_js);
            // The first element of the returned array is used as the height. For example, 1000
            // gives a grid height of 450px.
            int[] aHW = await _js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0] - 550;
            await LoadData();

            // Grid columns are added once. Their names must match AccList properties, including
            // OPEN_TYPE, which SearchClick may replace with localized text.
            columns.AddRange([
                    new DGColumn{Name = "ACC_CODE", Width="80px", Caption = (string)localizer["A/c No."], InputType = inputType.Number},
                    new DGColumn{Name = "ACC_NAME", Width="300px", Caption = (string)localizer["Name"], SortDirection = SortDirection.Asc},
                    new DGColumn{Name = "MOBILE", Width="120px", CellAlignment = CellAlignment.Center, Caption = (string)localizer["Mobile"]},
                    new DGColumn{Name = "USE_AS", Width="200px", Caption = (string)localizer["Use As"]},
                    new DGColumn{Name = "ACC_HEAD", Width="200px", Caption = (string)localizer["A/c Head"]},
                    new DGColumn{Name = "CITY_NAME", Width="120px", CellAlignment = CellAlignment.Center, Caption = (string)localizer["City"]},
                    new DGColumn{Name = "OPEN_AMT", Width="130px", InputType = inputType.Number, Format = "N2", Caption = (string)localizer["Opening"] },
                    new DGColumn{Name = "OPEN_TYPE", Width="30px", CellAlignment = CellAlignment.Center, Caption = "." }
                ]);
            // For an empty ID list no record is opened, and the form keeps its blank bindRow.
            if (dataItems.Count > 0)
            {
                // Position dataItems.Count selects the last ID. For example, with 5 IDs PageChange
                // reads dataItems[4]; the second array element is not read. PageChange is not
                // awaited and calls StateHasChanged itself once the record arrives.
                PageChange([dataItems.Count, dataItems[^1]]);
            }
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Prepares a blank form for a new account. It narrows the parent choices, keeps the shown
    /// record, clears bindRow and the Use As selection, and pre-fills the next account code.
    /// </summary>
    private async void AddClick()
    {
        accountList = allAccountList.FindAll(x => x.P_ACC_ID == 0);

        // The shown record is kept in currRow for Cancel.
        _db.CopyClassValue<M_ACCOUNT>(currRow, bindRow);
        // Copying a fresh M_ACCOUNT over bindRow resets every field while keeping the same model
        // instance the EditForm holds.
        _db.CopyClassValue<M_ACCOUNT>(bindRow, new M_ACCOUNT());
        aAccType = new();
        // The maximum is taken over accounts whose trimmed ACC_TYPE_IDS (null becomes '0') is not
        // exactly '6'. For example, a maximum of 105 pre-fills 106.
        int? code = await _db.ExecScalerAsync<int?>("SELECT MAX(A.ACC_CODE) FROM @YEAR.[M_ACCOUNT] A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE ISNULL(RTRIM(AT.ACC_TYPE_IDS),'0') != '6'");
        bindRow.ACC_CODE = code.toInteger() + 1;
        StateHasChanged();
    }
    /// <summary>
    /// Removes the record being edited from the parent choices so it cannot be picked as its own
    /// Main A/c. It then snapshots the record for Cancel and for the SQL builder's before-image.
    /// </summary>
    private void EditClick()
    {
        accountList = allAccountList.FindAll(x => x.ID != bindRow.ID && x.P_ACC_ID == 0);

        _db.CopyClassValue<M_ACCOUNT>(currRow, bindRow);
    }
    /// <summary>
    /// A null item (for example, a cleared selection) is ignored. Any other choice only re-renders.
    /// </summary>
    private void accHeadChanged(object e)
    {
        if (e == null) return;
        StateHasChanged();
    }
    /// <summary>
    /// Ignored in View and Audited states, so browsing records never changes them. An area ID of 0
    /// or less leaves the city and pincode alone.
    /// </summary>
    private void onAreaChanged()
    {
        if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Audited) return;
        if (bindRow.AREA_ID > 0)
        {
            var area = areas.Find(x => x.ID == bindRow.AREA_ID);
            if (area != null) bindRow.CITY_ID = area.CITY_ID;
            // ORDER BY 1 sorts on PINCODE itself, so this picks the highest pincode already used
            // by an account in that area. When no account has one, the current pincode is kept
            // through ??.
            bindRow.PINCODE = _db.ExecScaler<string>($"SELECT TOP 1 PINCODE FROM @YEAR.M_ACCOUNT WHERE AREA_ID = {bindRow.AREA_ID} AND PINCODE IS NOT NULL ORDER BY 1 DESC") ?? bindRow.PINCODE;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Same guard as onAreaChanged. When the city is found, its STATE_ID replaces the current
    /// state. An unknown ID changes nothing but still re-renders.
    /// </summary>
    private void onCityChanged()
    {
        if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Audited) return;
        if (bindRow.CITY_ID > 0)
        {
            var city = cities.Find(x => x.ID == bindRow.CITY_ID);
            if (city != null) bindRow.STATE_ID = city.STATE_ID;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Same guard again. When the state is found, it sets the country, which ends the chain that
    /// started at area.
    /// </summary>
    private void onStateChanged()
    {
        if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Audited) return;
        if (bindRow.STATE_ID > 0)
        {
            var state = states.Find(x => x.ID == bindRow.STATE_ID);
            if (state != null) bindRow.COUNTRY_ID = state.COUNTRY_ID;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Saves the action recorded in paging.PageLastStatus. It first runs duplicate checks, which
    /// are skipped for Delete. If they pass, it assigns an ID for new rows and writes M_ACCOUNT and
    /// M_ACC_TYPE in one batch. Any exception is shown as a toast and logged.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;

            Dictionary<string, string> error = new();
            // The code must be unique among other accounts (ID != current) outside the listed type
            // codes. A non-zero ID returned by the query means a clash and adds an error under the
            // numACC_CODE field name.
            if (!bindRow.ACC_CODE.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
            {
                int nFind = await _db.ExecScalerAsync<int>($"SELECT A.ID FROM @YEAR.M_ACCOUNT A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE A.ID != {bindRow.ID} AND ISNULL(AT.ACC_TYPE_IDS,'0') NOT IN ('1','2','6') AND A.ACC_CODE = {bindRow.ACC_CODE.toSql()}");
                if (nFind > 0) error.Add("numACC_CODE", ((string)localizer["{0} {1} already exist!", localizer["Code"], "'" + bindRow.ACC_CODE + "'"]));
            }
            // The name is checked across all other accounts regardless of type. The error is keyed
            // to txtACC_NAME so it can be matched to that field.
            if (!bindRow.ACC_NAME.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
            {
                int nFind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ACCOUNT WHERE ID != {bindRow.ID} AND ACC_NAME = {bindRow.ACC_NAME.toSql()}");
                if (nFind > 0) error.Add("txtACC_NAME", ((string)localizer["{0} {1} already exist!", localizer["Name"], "'" + bindRow.ACC_NAME + "'"]));
            }
            // paging.IsValid receives the collected duplicate errors and returns the list that
            // decides whether to save.
            var err = paging.IsValid(error);
            if (err.Count == 0)
            {
                // Zeros are dropped before joining. For example, [0, 3, 5] becomes "3,5", and an
                // empty selection becomes "" and is then replaced with "0".
                aAccType = aAccType.Where(x => x != 0).ToList();
                bindRow.ACC_TYPE_IDs = string.Join(',', aAccType);
                if (bindRow.ID < 1)
                {
                    // Only new rows (ID below 1) get an ID. The value from GetNewIDAsync is cast
                    // to short.
                    bindRow.ID = (short)await _db.GetNewIDAsync("@YEAR.M_ACCOUNT", "ID", 1);
                }
                if (bindRow.ACC_TYPE_IDs.isEmpty()) bindRow.ACC_TYPE_IDs = "0";
                // Both statements are queued between Beging and End and run as one batch. End
                // returns error text, and an empty string means success.
                _db.Beging();
                _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACCOUNT]", paging.PageLastStatus, bindRow, currRow));
                // The same bindRow/currRow pair feeds both statements; the table name decides
                // which columns each statement touches.
                _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACC_TYPE]", paging.PageLastStatus, bindRow, currRow));
                string cErr = await _db.End();
                if (cErr.isEmpty())
                {
                    // Keeps the pager in step with the data: a new ID is appended as the last
                    // page, and a deleted ID is removed.
                    if (paging.PageLastStatus == AEDVStatus.Add) dataItems.Add(bindRow.ID);
                    else if (paging.PageLastStatus == AEDVStatus.Delete) dataItems.Remove(bindRow.ID);
                    // The Main A/c. list offers what was saved.
                    allAccountList = await _dbAcc.GetAccList(AccTypes.Account, "", true);
                    // The localized action name comes from the PageLastStatus enum's text, for
                    // example "Add" or "Edit".
                    tSrv.ShowSuccess(@$"{localizer["Account Entry"]} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                    paging.PageStatus = AEDVStatus.View;
                }
                else
                {
                    tSrv.ShowError("Account: " + cErr);
                }
            }
            else
            {
                // Numbers the duplicate messages. For example, two clashes produce "1. ..." and
                // "2. ..." on separate lines in one error toast.
                int nSr = 1;
                string errMsgs = "";
                foreach (KeyValuePair<string, string> item in error)
                {
                    errMsgs += nSr++ + ". " + item.Value + Environment.NewLine;
                }
                tSrv.ShowError(errMsgs);
            }
            // loading is cleared on both the success and failure branches, as well as in the catch
            // block.
            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // The exception message is also written to Z_ERROR_INFO with USER_ID 0. It goes
            // through toSql like the other user-derived values.
            tSrv.ShowError("Account: " + ex.Message);
            await _db.UpdateSqlAsync($"INSERT INTO @YEAR.Z_ERROR_INFO(PAGE_INFO, ERR_INFO, USER_ID) VALUES('AccountMst', {ex.Message.toSql()}, 0)");
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// An edit is rolled back to the snapshot; an add reads the record shown before it again.
    /// </summary>
    private void CancelClick()
    {
        // [0, 0, id] asks PageChange to load by ID. currRow.ID is the record shown before Add.
        // PageChange returns early when the ID is 0, leaving the form unchanged.
        if (paging.PageStatus == AEDVStatus.Add) PageChange([0, 0, currRow.ID]);
        else if (paging.PageStatus == AEDVStatus.Edit)
        {
            _db.CopyClassValue<M_ACCOUNT>(bindRow, currRow);
        }
        paging.PageStatus = AEDVStatus.View;
        StateHasChanged();
    }
    /// <summary>
    /// Fills the search panel on the first search only. Later clicks reuse allAccViewRows and
    /// nameChars, so new or changed accounts do not appear in it until the page is reloaded.
    /// </summary>
    private async void SearchClick()
    {
        if (allAccViewRows.Count < 1) 
        { 
            loading = true;
            StateHasChanged();
            if (aNotInAcc.Count < 1) aNotInAcc.Add(-1);
            if (nameChars.Count < 1) nameChars = await _dbAcc.GetNameChars(AccTypes.Account, "ISNULL(ACC_HEAD_ID,0) NOT IN (" + string.Join(',', aNotInAcc) + ")");

            allAccViewRows = await _dbAcc.GetAccList(AccTypes.Account, "ISNULL(ACC_HEAD_ID,0) NOT IN (" + string.Join(',', aNotInAcc) + ")", false);
            // OPEN_TYPE values are translated only when the localizer returns text other than
            // "Cr." itself, which means a non-default translation is active.
            if ((string)localizer["Cr."] != "Cr.")
            {
                foreach (AccList row in allAccViewRows)
                    row.OPEN_TYPE = (string)localizer[row.OPEN_TYPE];
            }
            accViewRows = allAccViewRows;
            loading = false;
            StateHasChanged(); 
        }
    }
    /// <summary>
    /// Keeps the text before the first space and trims spaces and non-breaking spaces. For example,
    /// a label "A (12)" filters on "A". "*" or an empty result shows every row. Before the first
    /// search nothing changes.
    /// </summary>
    private void srchBtnClick(string cFltrVal)
    {
        if (allAccViewRows.Count > 0)
        {
            cFltrVal = cFltrVal.Split(' ')[0].Trim(' ', '\u00A0');
            if (cFltrVal.isEmpty() || cFltrVal.Equals("*")) accViewRows = allAccViewRows;
            else accViewRows = allAccViewRows.FindAll(x => x.ACC_NAME.StartsWith(cFltrVal));
        }
    }
    /// <summary>
    /// Clicks that carry no row are ignored. Otherwise the row's ID is loaded through the by-ID
    /// form of PageChange.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
        if (e.Row == null) return;
        PageChange(new int[] { 0, 0, ((AccList)e.Row).ID });
    }
    /// <summary>
    /// Takes either [position, ...], where a 1-based position maps to dataItems[position - 1] (for
    /// example, [3, x] loads dataItems[2]), or [0, 0, id] for a direct ID. An ID of 0 loads
    /// nothing. It reads the account with its type row and copies it into bindRow.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        if (dataItems == null) return;

        int nId = 0;
        if (aPage[0] == 0 && aPage.Length > 2) nId = aPage[2];
        else if (dataItems.Count > 0) nId = dataItems[aPage[0] - 1];
        if (nId == 0) return;

        string sql = @"SELECT A.ID, A.ACC_CODE, A.PREFIX, A.ACC_NAME, A.SHORT_NAME, A.ENG_NAME, A.ADDR_1, A.ADDR_2, A.AREA_ID, A.CITY_ID, A.STATE_ID, A.COUNTRY_ID, A.PINCODE, 
 A.PHONE_1, A.PHONE_2, A.FAX, A.EMAIL_ADDR, A.MOBILE_1, A.MOBILE_2, A.ACC_HEAD_ID, A.P_ACC_ID, A.TAX_TYPE, A.PAN_NO, A.TAN_NO, A.GST_NO, 
 A.CST_NO, AT.OPEN_AMT, AT.OPEN_TYPE_ID, ISNULL(AT.ACC_TYPE_IDs,'0') ACC_TYPE_IDs, AT.DESIGNATION_ID, A.BANK_ACC_NAME, A.BANK_ACC_NO, A.BANK_IFSC, 
 A.BANK_SWIFT, A.BANK_NAME, A.BANK_BRANCH, A.IS_BLACKLIST, A.IS_ACTIVE 
 FROM @YEAR.M_ACCOUNT A
 LEFT JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID ";
        sql += $" WHERE A.ID = {nId}";
        // When no row is found, a blank M_ACCOUNT is copied in, so the form clears instead of
        // keeping the previous record.
        var aRows = await _db.GetDataAsync<M_ACCOUNT>(sql);
        _db.CopyClassValue<M_ACCOUNT>(bindRow, aRows != null && aRows.Count > 0 ? aRows[0] : new M_ACCOUNT());
        bindRow.OPEN_AMT = Math.Abs(bindRow.OPEN_AMT);
        // Converts the comma list to bytes for the Use As combo. For example, "3,5" becomes [3,
        // 5], and "0" becomes [0], which SaveClick later drops.
        string[] aType = (bindRow.ACC_TYPE_IDs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        aAccType = Array.ConvertAll(aType, s => byte.Parse(s)).ToList();

        StateHasChanged();
    }

    /// <summary>
    /// Empties the cached lists when the component is removed. GC.SuppressFinalize is called even
    /// though the class declares no finalizer.
    /// </summary>
    void IDisposable.Dispose()
    {
        dataItems.Clear();
        areas.Clear();
        cities.Clear();
        states.Clear();
        countries.Clear();
        accHeads.Clear();
        accTypes.Clear();
        accAmtTypes.Clear();
        accViewRows.Clear();
        columns.Clear();

        GC.SuppressFinalize(this);
    }
}
