/*
 * Provides an employee entry screen that loads, adds, edits, deletes and searches employee account
 * records, each with process, family and address detail rows. The render tree wraps an EditForm
 * bound to bindRow around a form that holds a pager, a search panel and the entry fields. After
 * the first render, the lookup lists and the list of employee IDs are loaded, and the record of
 * the last ID is shown. From then on, the pager's buttons drive PageChange, AddClick, EditClick,
 * SaveClick and CancelClick. currRow and the last_ lists hold the state from before an add or
 * edit; SaveClick passes that state to the SQL builder and CancelClick restores it.
 */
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
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace belreTec.Pages.Masters
{
    /// <summary>
    /// The UI is produced in BuildRenderTree instead of Razor markup, so the route comes from this
    /// attribute. Its sequence numbers are fixed literals, and each must stay unique and unchanged
    /// at its place so the renderer can match frames across renders.
    /// </summary>
    [Route("/employeemst")]
    public class EmployeeMst : ComponentBase, IDisposable
    {
        [Inject] private IToastService tSrv { get; set; } = null!;
        [Inject] private IJSRuntime _js { get; set; } = null!;
        [Inject] private IStringLocalizer<Resource> localizer { get; set; } = null!;
        /// <summary>
        /// _db, _dbCom and _dbAcc each receive the JS runtime in OnAfterRenderAsync before the
        /// first query made through them.
        /// </summary>
        [Inject] private ICommon_Service _dbCom { get; set; } = null!;
        [Inject] private IAccount_Services _dbAcc { get; set; } = null!;
        [Inject] private ISqlDB _db { get; set; } = null!;

        /// <summary>
        /// One record per page. The pager's items are the employee IDs in dataItems, so page n
        /// shows the record whose ID is dataItems[n - 1]. This same object is handed to each entry
        /// input and detail grid, and its PageStatus and PageLastStatus decide what SaveClick
        /// writes.
        /// </summary>
        DGPaging paging = new DGPaging { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };
        /// <summary>
        /// Lookup lists for the address combos. The cascade handlers also search areas, cities and
        /// states to fill the next level, and the address grid's combo columns take cities and
        /// states as their options.
        /// </summary>
        private List<M_AREA> areas = new List<M_AREA>();
        private List<M_CITY> cities = new List<M_CITY>();
        private List<M_STATE> states = new List<M_STATE>();
        private List<M_COUNTRY> countries = new List<M_COUNTRY>();
        private List<AccHeadList> accHeadList = new List<AccHeadList>();
        private List<M_STD_LIST> accTypeList = new List<M_STD_LIST>();
        /// <summary>
        /// amtTypeList feeds the opening type combo and dsgnList feeds the designation combo, both
        /// keyed by STD_ID.
        /// </summary>
        private List<M_STD_LIST> amtTypeList = new List<M_STD_LIST>();
        private List<M_STD_LIST> dsgnList = new List<M_STD_LIST>();
        /// <summary>
        /// deptList and procList are fetched in OnAfterRenderAsync rather than in LoadData.
        /// deptList serves both the department combo of the form and the department column of the
        /// process grid.
        /// </summary>
        private List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
        private List<M_PROCESS> procList = new List<M_PROCESS>();
        private List<M_STD_LIST> addrTypeList = new List<M_STD_LIST>();
        private List<M_STD_LIST> relTypeList = new List<M_STD_LIST>();
        private List<M_STD_LIST> occupList = new List<M_STD_LIST>();

        /// <summary>
        /// currRow holds the account values from before an add or edit. AddClick and EditClick copy
        /// bindRow into it, SaveClick passes it to GetUpdateSql as the previous values, and
        /// CancelClick reads it back. bindRow is the EditForm model and the object each input
        /// writes to; its values are replaced by copying, never by assigning a new instance.
        /// </summary>
        private M_ACCOUNT currRow = new M_ACCOUNT();
        private M_ACCOUNT bindRow = new M_ACCOUNT();
        /// <summary>
        /// IDs of employee accounts, in the order the query returned them. This is the pager's item
        /// list: SaveClick appends an added ID or removes a deleted one, and the '*' search button
        /// shows its count.
        /// </summary>
        private List<int> dataItems = new List<int>();
        /// <summary>
        /// Captions of the first-letter buttons in the search panel, fetched on the first search.
        /// </summary>
        private List<string> nameChars = new List<string>();
        /// <summary>
        /// accViewRows is what the search grid shows, and allAccViewRows is the full list fetched
        /// on the first search. accViewRows is either that same list or a filtered subset of it.
        /// </summary>
        private List<AccList> accViewRows = new List<AccList>();
        private List<AccList> allAccViewRows = new List<AccList>();
        private List<DGColumn> columns = new List<DGColumn>();

        /// <summary>
        /// Detail rows of the employee on screen. PageChange loads them, the inline grids edit them
        /// and SaveClick writes them.
        /// </summary>
        private List<M_ACC_PROC> procDet = new List<M_ACC_PROC>();
        private List<M_ACC_ADDR> addrDet = new List<M_ACC_ADDR>();
        private List<M_ACC_FAMILY> familyDet = new List<M_ACC_FAMILY>();
        /// <summary>
        /// Detail rows as they were when an add or edit began. SaveClick hands each pair to
        /// GetUpdateSql as new and previous rows, and CancelClick puts them back after an edit.
        /// </summary>
        private List<M_ACC_PROC> last_procDet = new List<M_ACC_PROC>();
        private List<M_ACC_ADDR> last_addrDet = new List<M_ACC_ADDR>();
        private List<M_ACC_FAMILY> last_familyDet = new List<M_ACC_FAMILY>();
        private List<DGColumn> processColumns = new List<DGColumn>();
        private List<DGColumn> addrColumns = new List<DGColumn>();
        private List<DGColumn> familyColumns = new List<DGColumn>();
        /// <summary>
        /// True while the first load or a save is running; it is passed to the pager as Loading.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Selected detail tab: 1 is process, 2 is family and 3 is address. It decides which tab
        /// link and which pane get the active class.
        /// </summary>
        private byte activePgNo = 1;

        /// <summary>
        /// The EditForm's ChildContent is a RenderFragment&lt;EditContext&gt; whose lambda returns
        /// another fragment. The three regions of the form are delegated to BuildPagination,
        /// BuildSearch and BuildEntry, which add frames to the builder they are given.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            // bindRow is passed as Model on each render. Because its values are overwritten in
            // place, the reference stays the same across records, adds and cancels.
            builder.AddComponentParameter(1, "Model", bindRow);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<ValbemexForm>(3);
                form.AddComponentParameter(4, "Title", (string)localizer["Employee Entry"]);
                form.AddComponentParameter(5, "Width", "1100px");
                form.AddComponentParameter(6, "Pagination", (RenderFragment)BuildPagination);
                form.AddComponentParameter(19, "SearchContent", (RenderFragment)BuildSearch);
                form.AddComponentParameter(41, "ChildContent", (RenderFragment)BuildEntry);
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }
        /// <summary>
        /// The pager receives the employee ID list and the shared paging object, and it reports
        /// page moves as an int array. Its add, edit, save, cancel and search buttons are wired to
        /// this class's handlers.
        /// </summary>
        private void BuildPagination(RenderTreeBuilder b)
        {
            b.OpenComponent<Pagination<int>>(7);
            b.AddComponentParameter(8, "DataItems", dataItems);
            b.AddComponentParameter(9, "Paging", paging);
            b.AddComponentParameter(10, "ShowInfo", false);
            b.AddComponentParameter(11, "Loading", loading);
            // PageChange reads the first element of the array as a 1-based position in dataItems.
            b.AddComponentParameter(12, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            b.AddComponentParameter(13, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            b.AddComponentParameter(14, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            b.AddComponentParameter(15, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            b.AddComponentParameter(16, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            b.AddComponentParameter(17, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, SearchClick));
            b.AddComponentParameter(18, "GVStatus", GridViewStatus.All);
            b.CloseComponent();
        }
        /// <summary>
        /// Builds the search panel: a '*' button that shows how many employee IDs are loaded, one
        /// button per entry of nameChars, and a grid of accViewRows. Clicking a button filters the
        /// grid, and clicking a row loads that employee into the form.
        /// </summary>
        private void BuildSearch(RenderTreeBuilder b)
        {
            b.OpenElement(20, "button");
            b.AddAttribute(21, "id", "all");
            b.AddAttribute(22, "type", "button");
            // The '*' button passes "*" itself rather than its caption, and srchBtnClick treats
            // "*" as show all.
            b.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => srchBtnClick("*")));
            b.AddAttribute(24, "style", "width:40px;border-radius:7px;");
            // With 42 IDs loaded, the caption is a non-breaking space, '*', another non-breaking
            // space, two spaces and 42.
            b.AddContent(25, "\u00A0*\u00A0  " + dataItems.Count.ToString());
            b.CloseElement();
            // Sequence numbers 26 to 31 are reused on each pass of the loop, which the renderer
            // accepts for repeated content. The lambda captures item, and foreach gives each pass
            // its own variable, so each button filters by its own letter.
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
            b.OpenComponent<DataGridComponent<AccList>>(32);
            b.AddComponentParameter(33, "DataItems", accViewRows);
            b.AddComponentParameter(34, "Columns", columns);
            b.AddComponentParameter(35, "Height", "660px");
            b.AddComponentParameter(36, "Width", "900px");
            b.AddComponentParameter(37, "GVStatus", GridViewStatus.None);
            b.AddComponentParameter(38, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            b.AddComponentParameter(39, "OrderColumns", "2:asc");
            // A new paging object with PageSize 0 is built on each render, separate from the
            // shared paging used by the entry form.
            b.AddComponentParameter(40, "Paging", new DGPaging { Enabled = true, PageSize = 0 });
            b.CloseComponent();
        }
        /// <summary>
        /// Lays out the entry form as a borderless table with three rows. The first row has two
        /// header cells of three columns each: the left holds name, address and location fields,
        /// and the right holds code and contact fields. The second row holds department,
        /// designation and salary on the left, and opening amount, type and active flag on the
        /// right. The third row spans six columns and holds tabs over the three inline detail
        /// grids. Each input gets bindRow's current value and a ValueChanged callback that writes
        /// back to bindRow.
        /// </summary>
        private void BuildEntry(RenderTreeBuilder b)
        {
            b.OpenElement(42, "table");
            b.AddAttribute(43, "class", "table table-borderless");
            b.OpenElement(44, "thead");
            b.OpenElement(45, "tr");

            b.OpenElement(46, "th");
            b.AddAttribute(47, "colspan", "3");
            b.OpenComponent<ValbemexText>(48);
            b.AddComponentParameter(49, "Name", "txtACC_NAME");
            b.AddComponentParameter(50, "Caption", (string)localizer["Name"]);
            b.AddComponentParameter(51, "Style", "width:110px|width:400px");
            b.AddComponentParameter(52, "Required", true);
            b.AddComponentParameter(53, "Paging", paging);
            b.AddComponentParameter(54, "Value", bindRow.ACC_NAME);
            b.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.ACC_NAME = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(57);
            b.AddComponentParameter(58, "Name", "txtADDR_1");
            b.AddComponentParameter(59, "Caption", (string)localizer["Address"]);
            b.AddComponentParameter(60, "Style", "width:110px|width:400px");
            b.AddComponentParameter(61, "Paging", paging);
            b.AddComponentParameter(62, "Value", bindRow.ADDR_1);
            b.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.ADDR_1 = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(65);
            b.AddComponentParameter(66, "Name", "txtADDR_2");
            b.AddComponentParameter(67, "Caption", "");
            b.AddComponentParameter(68, "Style", "width:110px|width:400px");
            b.AddComponentParameter(69, "Paging", paging);
            b.AddComponentParameter(70, "Value", bindRow.ADDR_2);
            b.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.ADDR_2 = v));
            b.CloseComponent();
            b.OpenElement(73, "table");
            b.OpenElement(74, "tr");
            b.OpenElement(75, "td");
            b.OpenComponent<ValbemexCombo<int, M_AREA>>(76);
            b.AddComponentParameter(77, "Name", "cmbAREA_ID");
            b.AddComponentParameter(78, "DataSource", areas);
            b.AddComponentParameter(79, "FieldValue", "ID");
            b.AddComponentParameter(80, "FieldText", "AREA_NAME");
            b.AddComponentParameter(81, "Caption", (string)localizer["Area"]);
            b.AddComponentParameter(82, "Style", "width:110px|width:200px");
            // ItemChanged runs onAreaChanged, which may fill the city and pincode from the chosen
            // area; the city and state combos below chain the same way to state and country.
            b.AddComponentParameter(83, "ItemChanged", EventCallback.Factory.Create<object>(this, onAreaChanged));
            b.AddComponentParameter(84, "Paging", paging);
            b.AddComponentParameter(85, "Value", bindRow.AREA_ID);
            b.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<int>(this, v => bindRow.AREA_ID = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(88, "td");
            b.OpenComponent<ValbemexText>(89);
            b.AddComponentParameter(90, "Name", "txtPINCODE");
            b.AddComponentParameter(91, "Caption", (string)localizer["PinCode"]);
            b.AddComponentParameter(92, "Style", "width:80px|width:80px");
            b.AddComponentParameter(93, "MaxLength", 6m);
            b.AddComponentParameter(94, "Paging", paging);
            b.AddComponentParameter(95, "Value", bindRow.PINCODE);
            b.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.PINCODE = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.OpenComponent<ValbemexCombo<int, M_CITY>>(98);
            b.AddComponentParameter(99, "Name", "cmbCITY_ID");
            b.AddComponentParameter(100, "DataSource", cities);
            b.AddComponentParameter(101, "FieldValue", "ID");
            b.AddComponentParameter(102, "FieldText", "CITY_NAME");
            b.AddComponentParameter(103, "Caption", (string)localizer["City"]);
            b.AddComponentParameter(104, "Style", "width:110px|width:230px");
            b.AddComponentParameter(105, "ItemChanged", EventCallback.Factory.Create<object>(this, onCityChanged));
            b.AddComponentParameter(106, "Paging", paging);
            b.AddComponentParameter(107, "Value", bindRow.CITY_ID);
            b.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<int>(this, v => bindRow.CITY_ID = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexCombo<int, M_STATE>>(110);
            b.AddComponentParameter(111, "Name", "cmbSTATE_ID");
            b.AddComponentParameter(112, "DataSource", states);
            b.AddComponentParameter(113, "FieldValue", "ID");
            b.AddComponentParameter(114, "FieldText", "STATE_NAME");
            b.AddComponentParameter(115, "Caption", (string)localizer["State"]);
            b.AddComponentParameter(116, "Style", "width:110px|width:230px");
            b.AddComponentParameter(117, "ItemChanged", EventCallback.Factory.Create<object>(this, onStateChanged));
            b.AddComponentParameter(118, "Paging", paging);
            b.AddComponentParameter(119, "Value", bindRow.STATE_ID);
            b.AddComponentParameter(120, "ValueChanged", EventCallback.Factory.Create<int>(this, v => bindRow.STATE_ID = v));
            b.CloseComponent();
            // The country combo has no ItemChanged handler, so the area, city, state cascade ends
            // at country.
            b.OpenComponent<ValbemexCombo<short, M_COUNTRY>>(122);
            b.AddComponentParameter(123, "Name", "cmbCOUNTRY_ID");
            b.AddComponentParameter(124, "DataSource", countries);
            b.AddComponentParameter(125, "FieldValue", "ID");
            b.AddComponentParameter(126, "FieldText", "COUNTRY_NAME");
            b.AddComponentParameter(127, "Caption", (string)localizer["Country"]);
            b.AddComponentParameter(128, "Style", "width:110px|width:230px");
            b.AddComponentParameter(129, "Paging", paging);
            b.AddComponentParameter(130, "Value", bindRow.COUNTRY_ID);
            b.AddComponentParameter(131, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.COUNTRY_ID = v));
            b.CloseComponent();
            b.CloseElement();

            b.OpenElement(133, "th");
            b.AddAttribute(134, "colspan", "3");
            b.OpenComponent<ValbemexNum<int>>(135);
            b.AddComponentParameter(136, "Name", "numACC_CODE");
            b.AddComponentParameter(137, "Caption", (string)localizer["A/c No."]);
            b.AddComponentParameter(138, "Type", inputType.Number);
            b.AddComponentParameter(139, "Paging", paging);
            b.AddComponentParameter(140, "Required", true);
            b.AddComponentParameter(141, "Style", "width:100px|width:110px");
            b.AddComponentParameter(142, "Value", bindRow.ACC_CODE);
            b.AddComponentParameter(143, "ValueChanged", EventCallback.Factory.Create<int>(this, v => bindRow.ACC_CODE = v));
            b.CloseComponent();
            b.AddMarkupContent(144, "<div style=\"height:43px\"></div>");
            b.OpenElement(145, "table");
            b.OpenElement(146, "tr");
            b.OpenElement(147, "td");
            b.OpenComponent<ValbemexText>(148);
            b.AddComponentParameter(149, "Name", "txtMOBILE_1");
            b.AddComponentParameter(150, "Caption", (string)localizer["Mobile"]);
            b.AddComponentParameter(151, "Style", "width:100px|width:160px");
            b.AddComponentParameter(152, "Paging", paging);
            b.AddComponentParameter(153, "Value", bindRow.MOBILE_1);
            b.AddComponentParameter(154, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.MOBILE_1 = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(156, "td");
            b.OpenComponent<ValbemexText>(157);
            b.AddComponentParameter(158, "Name", "txtMOBILE_2");
            b.AddComponentParameter(159, "Style", "width:1px|width:160px");
            b.AddComponentParameter(160, "Paging", paging);
            b.AddComponentParameter(161, "Value", bindRow.MOBILE_2);
            b.AddComponentParameter(162, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.MOBILE_2 = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.OpenComponent<ValbemexText>(164);
            b.AddComponentParameter(165, "Name", "txtPHONE_1");
            b.AddComponentParameter(166, "Caption", (string)localizer["Phone"]);
            b.AddComponentParameter(167, "Style", "width:100px|width:160px");
            b.AddComponentParameter(168, "Paging", paging);
            b.AddComponentParameter(169, "Value", bindRow.PHONE_1);
            b.AddComponentParameter(170, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.PHONE_1 = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(172);
            b.AddComponentParameter(173, "Name", "txtEMAIL_ADDR");
            b.AddComponentParameter(174, "Caption", (string)localizer["Email"]);
            b.AddComponentParameter(175, "Style", "width:100px|width:300px");
            b.AddComponentParameter(176, "Paging", paging);
            b.AddComponentParameter(177, "Value", bindRow.EMAIL_ADDR);
            b.AddComponentParameter(178, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.EMAIL_ADDR = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(180);
            b.AddComponentParameter(181, "Name", "txtADHAR_CARD");
            b.AddComponentParameter(182, "Caption", "Adhar Card");
            b.AddComponentParameter(183, "Style", "width:100px|width:200px");
            b.AddComponentParameter(184, "Paging", paging);
            b.AddComponentParameter(185, "Value", bindRow.ADHAR_CARD);
            b.AddComponentParameter(186, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.ADHAR_CARD = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(188);
            b.AddComponentParameter(189, "Name", "txtPAN_NO");
            b.AddComponentParameter(190, "Caption", "PAN No.:");
            b.AddComponentParameter(191, "Style", "width:100px|width:200px");
            b.AddComponentParameter(192, "Paging", paging);
            b.AddComponentParameter(193, "Value", bindRow.PAN_NO);
            b.AddComponentParameter(194, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.PAN_NO = v));
            b.CloseComponent();
            b.CloseElement();
            // This closes the first row; the second and third rows are also opened inside thead.
            b.CloseElement();

            b.OpenElement(196, "tr");
            b.OpenElement(197, "th");
            b.AddAttribute(198, "colspan", "3");
            b.OpenComponent<ValbemexCombo<short, M_DEPARTMENT>>(199);
            b.AddComponentParameter(200, "Name", "cmbDEPT_ID");
            b.AddComponentParameter(201, "DataSource", deptList);
            b.AddComponentParameter(202, "FieldValue", "ID");
            b.AddComponentParameter(203, "FieldText", "DEPARTMENT");
            b.AddComponentParameter(204, "Caption", "Deptartment");
            b.AddComponentParameter(205, "Style", "width:110px|width:300px");
            b.AddComponentParameter(206, "Required", true);
            b.AddComponentParameter(207, "Paging", paging);
            b.AddComponentParameter(208, "Value", bindRow.DEPT_ID);
            b.AddComponentParameter(209, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.DEPT_ID = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(211);
            b.AddComponentParameter(212, "Name", "cmbDESIGNATION_ID");
            b.AddComponentParameter(213, "DataSource", dsgnList);
            b.AddComponentParameter(214, "FieldValue", "STD_ID");
            b.AddComponentParameter(215, "FieldText", (string)localizer["STD_VALUE"]);
            b.AddComponentParameter(216, "Caption", (string)localizer["Designation"]);
            b.AddComponentParameter(217, "Style", "width:110px|width:300px");
            b.AddComponentParameter(218, "Required", true);
            b.AddComponentParameter(219, "Paging", paging);
            b.AddComponentParameter(220, "Value", bindRow.DESIGNATION_ID);
            b.AddComponentParameter(221, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => bindRow.DESIGNATION_ID = v));
            b.CloseComponent();
            // Salary is shown with format N0 and limited to 0 through 99999999 and to 8
            // characters.
            b.OpenComponent<ValbemexNum<decimal>>(223);
            b.AddComponentParameter(224, "Type", inputType.Number);
            b.AddComponentParameter(225, "Name", "numSALARY");
            b.AddComponentParameter(226, "Caption", (string)localizer["Salary"]);
            b.AddComponentParameter(227, "Style", "width:110px|width:150px");
            b.AddComponentParameter(228, "Format", "N0");
            b.AddComponentParameter(229, "MinValue", 0m);
            b.AddComponentParameter(230, "MaxValue", 99999999m);
            b.AddComponentParameter(231, "MaxLength", 8);
            b.AddComponentParameter(232, "Paging", paging);
            b.AddComponentParameter(233, "Value", bindRow.SALARY);
            b.AddComponentParameter(234, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => bindRow.SALARY = v));
            b.CloseComponent();
            b.CloseElement();

            b.OpenElement(236, "th");
            b.AddAttribute(237, "colspan", "3");
            b.OpenComponent<ValbemexNum<decimal>>(238);
            b.AddComponentParameter(239, "Type", inputType.Number);
            b.AddComponentParameter(240, "Name", "numOPEN_AMT");
            b.AddComponentParameter(241, "Caption", (string)localizer["A/c Opening"]);
            b.AddComponentParameter(242, "Style", "width:110px|width:150px");
            b.AddComponentParameter(243, "MinValue", 0m);
            b.AddComponentParameter(244, "MaxValue", 99999999m);
            b.AddComponentParameter(245, "MaxLength", 8);
            b.AddComponentParameter(246, "Paging", paging);
            b.AddComponentParameter(247, "Value", bindRow.OPEN_AMT);
            b.AddComponentParameter(248, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => bindRow.OPEN_AMT = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(250);
            b.AddComponentParameter(251, "Name", "cmbOPEN_TYPE_ID");
            b.AddComponentParameter(252, "DataSource", amtTypeList);
            b.AddComponentParameter(253, "FieldValue", "STD_ID");
            b.AddComponentParameter(254, "FieldText", (string)localizer["STD_VALUE"]);
            b.AddComponentParameter(255, "Caption", (string)localizer["Type"]);
            b.AddComponentParameter(256, "Style", "width:110px|width:150px");
            b.AddComponentParameter(257, "Required", true);
            b.AddComponentParameter(258, "Paging", paging);
            b.AddComponentParameter(259, "Value", bindRow.OPEN_TYPE_ID);
            b.AddComponentParameter(260, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => bindRow.OPEN_TYPE_ID = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexChkB>(262);
            b.AddComponentParameter(263, "Name", "chkIsActive");
            b.AddComponentParameter(264, "Caption", (string)localizer["Active"]);
            b.AddComponentParameter(265, "Style", "width:110px|width:35px; height:38px;margin:0");
            b.AddComponentParameter(266, "Paging", paging);
            b.AddComponentParameter(267, "Value", bindRow.IS_ACTIVE);
            b.AddComponentParameter(268, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => bindRow.IS_ACTIVE = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(270, "tr");
            b.OpenElement(271, "th");
            b.AddAttribute(272, "colspan", "6");
            b.OpenElement(273, "ul");
            b.AddAttribute(274, "class", "nav nav-tabs");
            b.OpenElement(275, "li");
            b.AddAttribute(276, "class", "nav-item");
            b.OpenElement(277, "a");
            b.AddAttribute(278, "class", "nav-link " + (activePgNo == 1 ? "active" : ""));
            b.AddAttribute(279, "data-toggle", "tab");
            // The click only sets activePgNo. Because the EventCallback targets this component, a
            // re-render follows and the classes on the links and panes change.
            b.AddAttribute(280, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => activePgNo = 1));
            b.AddAttribute(281, "href", "#doing");
            b.AddContent(282, "Process");
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(284, "li");
            b.AddAttribute(285, "class", "nav-item");
            b.OpenElement(286, "a");
            b.AddAttribute(287, "class", "nav-link " + (activePgNo == 2 ? "active" : ""));
            b.AddAttribute(288, "data-toggle", "tab");
            b.AddAttribute(289, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => activePgNo = 2));
            b.AddAttribute(290, "href", "#family");
            b.AddContent(291, "Family");
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(293, "li");
            b.AddAttribute(294, "class", "nav-item");
            b.OpenElement(295, "a");
            b.AddAttribute(296, "class", "nav-link " + (activePgNo == 3 ? "active" : ""));
            b.AddAttribute(297, "data-toggle", "tab");
            b.AddAttribute(298, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => activePgNo = 3));
            b.AddAttribute(299, "href", "#address");
            b.AddContent(300, "Address");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(302, "div");
            b.AddAttribute(303, "class", "tab-content");
            b.OpenElement(304, "div");
            b.AddAttribute(305, "id", "doing");
            b.AddAttribute(306, "class", "container m-1 tab-pane " + (activePgNo == 1 ? "active" : "fade"));
            // Each detail grid edits its rows inline and is bound to a list field. PageChange,
            // AddClick and CancelClick replace those fields with other lists, and the grids pick
            // up the new lists on the next render.
            b.OpenComponent<DataGridComponent<M_ACC_PROC>>(307);
            b.AddComponentParameter(308, "Name", "detGridProc");
            b.AddComponentParameter(309, "DataItems", procDet);
            b.AddComponentParameter(310, "Columns", processColumns);
            b.AddComponentParameter(311, "Height", "120px");
            b.AddComponentParameter(312, "Width", "940px");
            b.AddComponentParameter(313, "MinRowRequire", 0);
            b.AddComponentParameter(314, "Searching", false);
            b.AddComponentParameter(315, "Ordering", false);
            b.AddComponentParameter(316, "EditAt", rowEditAt.Inline);
            b.AddComponentParameter(317, "GVStatus", GridViewStatus.All);
            b.AddComponentParameter(318, "Paging", paging);
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(320, "div");
            b.AddAttribute(321, "id", "family");
            b.AddAttribute(322, "class", "container m-1 tab-pane " + (activePgNo == 2 ? "active" : "fade"));
            b.OpenComponent<DataGridComponent<M_ACC_FAMILY>>(323);
            b.AddComponentParameter(324, "Name", "detGridFamily");
            b.AddComponentParameter(325, "DataItems", familyDet);
            b.AddComponentParameter(326, "Columns", familyColumns);
            b.AddComponentParameter(327, "Height", "120px");
            b.AddComponentParameter(328, "Width", "940px");
            b.AddComponentParameter(329, "MinRowRequire", 0);
            b.AddComponentParameter(330, "Searching", false);
            b.AddComponentParameter(331, "Ordering", false);
            b.AddComponentParameter(332, "EditAt", rowEditAt.Inline);
            b.AddComponentParameter(333, "GVStatus", GridViewStatus.All);
            b.AddComponentParameter(334, "Paging", paging);
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(336, "div");
            b.AddAttribute(337, "id", "address");
            b.AddAttribute(338, "class", "container m-1 tab-pane " + (activePgNo == 3 ? "active" : "fade"));
            b.OpenComponent<DataGridComponent<M_ACC_ADDR>>(339);
            b.AddComponentParameter(340, "Name", "detGridAddr");
            b.AddComponentParameter(341, "DataItems", addrDet);
            b.AddComponentParameter(342, "Columns", addrColumns);
            b.AddComponentParameter(343, "Height", "120px");
            b.AddComponentParameter(344, "Width", "940px");
            b.AddComponentParameter(345, "MinRowRequire", 0);
            b.AddComponentParameter(346, "Searching", false);
            b.AddComponentParameter(347, "Ordering", false);
            b.AddComponentParameter(348, "EditAt", rowEditAt.Inline);
            b.AddComponentParameter(349, "GVStatus", GridViewStatus.All);
            b.AddComponentParameter(350, "Paging", paging);
            b.CloseComponent();
            b.CloseElement();
            // Closes tab-content, then the six-column header cell, its row, thead and the outer
            // table, in that order.
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }
        /// <summary>
        /// The page name is set before the first render, so the pager already has it when it first
        /// renders; it matches the route segment.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "employeemst";
            base.OnInitialized();
        }
        /// <summary>
        /// Fills the lookup lists one awaited query at a time and then the employee ID list. Each
        /// result replaces its field, so anything that captures a list, such as a column's
        /// DataSource, has to be built after this call.
        /// </summary>
        private async Task LoadData()
        {
            areas = await _dbCom.GetAreaList();
            cities = await _dbCom.GetCityList();
            states = await _dbCom.GetStateList();
            countries = await _dbCom.GetCountryList();

            accTypeList = await _dbCom.GetStdList("ACC_AS", "", "");
            dsgnList = await _dbCom.GetStdList("DESIGNATION", "", "");
            amtTypeList = await _dbCom.GetStdList("AMT_TYPE", "", "");
            accHeadList = await _dbAcc.GetAccHeadList();
            relTypeList = await _dbCom.GetStdList("RELATION_TYPE", "", "");
            occupList = await _dbCom.GetStdList("OCCUPATION", "", "");
            // Only accounts whose M_ACC_TYPE row has ACC_TYPE_IDs '6' are listed. SaveClick stamps
            // the same value on each save, and AddClick's next-code query uses the same filter, so
            // the three must change together.
            dataItems = await _db.GetDataAsync<int>("SELECT M.ID FROM @YEAR.M_ACCOUNT M JOIN @YEAR.M_ACC_TYPE MT ON M.ID = MT.ID WHERE MT.ACC_TYPE_IDs IN ('6')", null, CommandType.Text);
        }
        /// <summary>
        /// Runs its body on the first render only. It hands the JS runtime to the three data
        /// services, loads lookups and IDs, defines the columns of the search grid and the three
        /// detail grids, shows the last employee if there is one, then clears loading and
        /// re-renders. The services get the runtime before LoadData because each load goes through
        /// them.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                loading = true;
                await _db.SetJS(_js);
                await _dbCom.SetJS(_js);
                await _dbAcc.SetJS(_js);
                await LoadData();
                // Columns of the search grid; each Name names an AccList property to show, and
                // rows start sorted ascending by name.
                columns.AddRange(new DGColumn[]{
                    new DGColumn{Name="ACC_CODE",Width="80px",Caption = localizer["Code"]},
                    new DGColumn{Name="ACC_NAME",Width="300px",Caption = localizer["Name"],SortDirection =SortDirection.Ascending},
                    new DGColumn{Name="ACC_HEAD",Width="200px",Caption = localizer["Type"]},
                    new DGColumn{Name="CITY_NAME",Width="120px",Caption = localizer["City"],CellAlignment =CellAlignment.Center},
                    new DGColumn{Name="MOBILE",Width="120px",Caption = localizer["Mobile"],CellAlignment =CellAlignment.Center}
                });

                deptList = await _dbAcc.GetDepartmentList(0, "");
                procList = await _dbAcc.GetProcesseList();
                // Combo columns take their options from the list given as DataSource at this
                // moment. For that reason, deptList and procList are fetched just above, and
                // addrTypeList is fetched before the address columns.
                processColumns.AddRange(new DGColumn[]{
                    new DGColumn{
                        Name="DEPT_ID",Width="200px",Caption = localizer["Department"],InputType=inputType.Combo,
                        RowValueField = "DEPT_ID",DataSource=deptList,ValueMember="ID",DisplayMember="DEPARTMENT"},
                    new DGColumn{
                        Name="PROC_ID",Width="200px",Caption = localizer["Process"],InputType=inputType.Combo,
                        RowValueField = "PROC_ID",DataSource=procList,ValueMember="ID",DisplayMember="PROCESS"},
                    new DGColumn{
                        Name="FROM_DATE",Width="150px",Caption = localizer["From Date"],
                        InputType=inputType.DateTime,Format="dd-MMM-yyyy",CellAlignment =CellAlignment.Center},
                });

                addrTypeList = await _dbCom.GetStdList("ADDR_TYPE", "", "");
                // The address grid's city and state combos reuse the cities and states lists
                // loaded for the form's own combos.
                addrColumns.AddRange(new DGColumn[]{
                    new DGColumn{
                        Name="ADDR_TYPE_ID",Width="120px",Caption = localizer["Addr.Type"],InputType=inputType.Combo,
                        RowValueField = "ADDR_TYPE_ID",DataSource=addrTypeList,ValueMember="STD_ID",DisplayMember="STD_VALUE"},
                    new DGColumn{Name="ADDR_1",Width="200px",Caption = localizer["Address 1"]},
                    new DGColumn{Name="ADDR_2",Width="200px",Caption = localizer["Address 2"]},
                    new DGColumn{
                        Name="CITY_ID",Width="120px",Caption = localizer["City"],InputType=inputType.Combo,
                        RowValueField = "CITY_ID",DataSource=cities,ValueMember="ID",DisplayMember="CITY_NAME"},
                    new DGColumn{
                        Name="STATE_ID",Width="120px",Caption = localizer["State"],InputType=inputType.Combo,
                        RowValueField = "STATE_ID",DataSource=states,ValueMember="ID",DisplayMember="STATE_NAME"},
                    new DGColumn{
                        Name="PINCODE",Width="90px",Caption = localizer["PinCode"],CellAlignment =CellAlignment.Center
                    }
                });

                familyColumns.AddRange(new DGColumn[]{
                    new DGColumn{
                        Name="REL_TYPE_ID",Width="130px",Caption = localizer["Rel.Type"],InputType=inputType.Combo,
                        RowValueField = "REL_TYPE_ID",DataSource=relTypeList,ValueMember="STD_ID",DisplayMember="STD_VALUE"},
                    new DGColumn{Name="REL_NAME",Width="300px",Caption = localizer["Name"]},
                    new DGColumn{Name="MOBILE_NO",Width="150px",Caption = localizer["Mobile"],CellAlignment =CellAlignment.Center},
                    new DGColumn{Name="DOB",Width="150px",Caption = localizer["DOB"],
                        InputType=inputType.DateTime,Format="dd-MMM-yyyy",CellAlignment =CellAlignment.Center},
                    new DGColumn{
                        Name="OCCUPATION_ID",Width="150px",Caption = localizer["Occupation"],InputType=inputType.Combo,
                        RowValueField = "OCCUPATION_ID",DataSource=occupList,ValueMember="STD_ID",DisplayMember="STD_VALUE"},
                });
                // Without IDs, no record is loaded and the form keeps its empty bindRow. With IDs,
                // the call asks for the last page: for dataItems [5, 9, 12], the array [3, 12]
                // makes PageChange read dataItems[3 - 1], so employee 12 is shown.
                if (dataItems.Count > 0)
                {
                    await PageChange([dataItems.Count, dataItems[dataItems.Count - 1]]);
                }
                loading = false;
                // Changes made in OnAfterRenderAsync are not shown until a re-render is requested,
                // so loading = false and the loaded lists appear only after this call.
                StateHasChanged();
            }
        }
        /// <summary>
        /// Keeps the record on screen in currRow and resets bindRow to a fresh account with opening
        /// type 2 preselected. It then empties the detail lists and their snapshots and proposes
        /// the next account code. Because it is async void, the code query finishes after the
        /// pager's add call has returned, and the code shows through the StateHasChanged below.
        /// </summary>
        private async void AddClick()
        {
            // The first argument receives the values, as the load in PageChange shows. Here
            // bindRow's values go into currRow, so CancelClick can reload that record by its ID.
            _db.CopyClassValue<M_ACCOUNT>(currRow, bindRow);
            // Values are copied into the existing bindRow instead of assigning a new object, so
            // the EditForm model and the inputs keep pointing at the same instance.
            _db.CopyClassValue<M_ACCOUNT>(bindRow, new M_ACCOUNT());
            bindRow.OPEN_TYPE_ID = 2;

            // A new employee starts with empty detail grids and empty snapshots, so the save
            // inserts every row entered.
            procDet = new(); addrDet = new(); familyDet = new();
            last_procDet = new(); last_addrDet = new(); last_familyDet = new();

            int? code = await _db.ExecScalerAsync<int?>("SELECT MAX(A.ACC_CODE) FROM @YEAR.[M_ACCOUNT] A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE AT.ACC_TYPE_IDs IN ('6')", null, CommandType.Text);
            // The proposed code is one more than the highest ACC_CODE among employee-type
            // accounts: if the highest is 57, the new employee gets 58.
            bindRow.ACC_CODE = code.toInteger() + 1;
            StateHasChanged();
        }
        /// <summary>
        /// Takes the before-edit state. The values on screen go into currRow, and the CopyClass
        /// results for the three detail lists become the last_ lists, which SaveClick compares
        /// against and CancelClick restores.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue<M_ACCOUNT>(currRow, bindRow);

            last_procDet = _db.CopyClass<M_ACC_PROC>(procDet);
            last_addrDet = _db.CopyClass<M_ACC_ADDR>(addrDet);
            last_familyDet = _db.CopyClass<M_ACC_FAMILY>(familyDet);
        }
        /// <summary>
        /// Fills the city from the chosen area, and the pincode as well when it is empty, but only
        /// while no city is chosen, so a city the user picked is not overwritten here. For example,
        /// choosing an area whose CITY_ID is 12 sets CITY_ID to 12 only while CITY_ID is 0.
        /// </summary>
        private void onAreaChanged()
        {
            if (bindRow.AREA_ID > 0 && bindRow.CITY_ID == 0)
            {
                bindRow.CITY_ID = areas.Find(x => x.ID == bindRow.AREA_ID)!.CITY_ID;
                // The pincode is taken from existing accounts in the same area. ORDER BY 1 DESC
                // sorts on PINCODE, so the highest one is picked, and when the query gives null,
                // the ?? keeps the current value. This query runs synchronously.
                if (bindRow.PINCODE.isEmpty())
                bindRow.PINCODE = _db.ExecScaler<string>($"SELECT TOP 1 PINCODE FROM @YEAR.M_ACCOUNT WHERE AREA_ID = {bindRow.AREA_ID} AND PINCODE IS NOT NULL ORDER BY 1 DESC", null, CommandType.Text) ?? bindRow.PINCODE;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Fills the state from the chosen city's STATE_ID, only while no state is chosen.
        /// </summary>
        private void onCityChanged()
        {
            if (bindRow.CITY_ID > 0 && bindRow.STATE_ID == 0)
            {
                bindRow.STATE_ID = cities.Find(x => x.ID == bindRow.CITY_ID)!.STATE_ID;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Fills the country from the chosen state's COUNTRY_ID, only while no country is chosen.
        /// </summary>
        private void onStateChanged()
        {
            if (bindRow.STATE_ID > 0 && bindRow.COUNTRY_ID == 0)
            {
                bindRow.COUNTRY_ID = states.Find(x => x.ID == bindRow.STATE_ID)!.COUNTRY_ID;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Validates the record and builds SQL for the account, its type row and the three detail
        /// tables from the new and previous values for the last page status. It queues those
        /// statements in one batch and reports the result. The name check is merged with the field
        /// checks from paging.IsValid. The handler is async void, so its own try/catch has to
        /// report failures, because no caller sees the exception.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();
                // The duplicate-name check is skipped on delete and when the name is empty. The
                // record itself is excluded by ID != bindRow.ID, so an edit that keeps its name
                // passes, while a new record with ID 0 is compared against all accounts.
                if (!bindRow.ACC_NAME.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
                {
                    int nFind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ACCOUNT WHERE ID != {bindRow.ID} AND ACC_NAME = {bindRow.ACC_NAME.toSql()}", null, CommandType.Text);
                    // The error key is the input's Name, txtACC_NAME. The localized format
                    // receives the word Name for {0} and the quoted name for {1}.
                    if (nFind > 0) error.Add("txtACC_NAME", localizer["{0} {1} already exist!", localizer["Name"], "'" + bindRow.ACC_NAME + "'"]);
                }
                // IsValid takes the name-error dictionary and returns the errors to act on; the
                // save goes ahead only when it returns none.
                Dictionary<string, string> err = paging.IsValid(error);
                if (err.Count == 0)
                {
                    // A new record (ID below 1) gets a fresh ID from GetNewIDAsync before the
                    // detail rows need it. The result is cast to short, the type of ID.
                    if (bindRow.ID < 1) bindRow.ID = (short)await _db.GetNewIDAsync("@YEAR.M_ACCOUNT", "ID", 1);
                    short nID = bindRow.ID;
                    // Detail rows added in the grids have no ACC_ID yet, so they take the
                    // account's ID, while rows loaded from the database keep theirs. This step is
                    // skipped on delete.
                    if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                        foreach (M_ACC_PROC row in procDet)
                        {
                            if (row.ACC_ID < 1) row.ACC_ID = nID;
                        }
                        foreach (M_ACC_ADDR row in addrDet)
                        {
                            if (row.ACC_ID < 1) row.ACC_ID = nID;
                        }
                        foreach (M_ACC_FAMILY row in familyDet)
                        {
                            if (row.ACC_ID < 1) row.ACC_ID = nID;
                        }
                    }
                    // Stamps the employee type value that the ID list in LoadData and the code
                    // query in AddClick filter on.
                    bindRow.ACC_TYPE_IDs = "6";
                    // Beging opens a batch and each AddSql queues one statement. The awaited End
                    // returns an error text that is empty on success. The account statement is
                    // queued before its type row and the detail rows. GetUpdateSql gets the page
                    // status along with new and previous values, so the same lines serve add, edit
                    // and delete.
                    _db.Beging();
                    _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACCOUNT]", paging.PageLastStatus, bindRow, currRow));
                    // The type table is built from the same M_ACCOUNT pair. PageChange reads
                    // OPEN_AMT, OPEN_TYPE_ID, ACC_TYPE_IDs and DESIGNATION_ID back from this
                    // table.
                    _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACC_TYPE]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql<M_ACC_PROC>("@YEAR.[M_ACC_PROC]", paging.PageLastStatus, procDet, last_procDet));
                    _db.AddSql(_db.GetUpdateSql<M_ACC_ADDR>("@YEAR.[M_ACC_ADDR]", paging.PageLastStatus, addrDet, last_addrDet));
                    // Family rows are written to M_ACC_RELATIVE, the same table PageChange reads
                    // them from.
                    _db.AddSql(_db.GetUpdateSql<M_ACC_FAMILY>("@YEAR.[M_ACC_RELATIVE]", paging.PageLastStatus, familyDet, last_familyDet));
                    string cErr = await _db.End();
                    if (cErr.isEmpty())
                    {
                        tSrv.ShowSuccess(localizer["Employee Entry"] + " " + localizer[paging.PageLastStatus.ToString()] + " " + localizer["Successfully..."]);
                        // After success, the page leaves add or edit mode. dataItems gains the new
                        // ID after an add so the pager counts it, loses the ID after a delete, and
                        // is unchanged after an edit.
                        paging.PageStatus = AEDVStatus.None;
                        if (paging.PageLastStatus == AEDVStatus.Add) dataItems.Add(bindRow.ID);
                        else if (paging.PageLastStatus == AEDVStatus.Delete) dataItems.Remove(bindRow.ID);
                    }
                    else
                    {
                        tSrv.ShowError("Employee: " + cErr);
                    }
                }
                else
                {
                    // Builds the message by numbering the entries of error from 1, one per line,
                    // such as "1. " followed by the name error.
                    int nSr = 1; string errMsgs = "";
                    foreach (var item in error)
                    {
                        errMsgs += nSr++ + ". " + item.Value + Environment.NewLine;
                    }
                    tSrv.ShowError(errMsgs);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Shows the message, then logs it to Z_ERROR_INFO with the page name and user 0.
                // Loading is cleared here as well, because the reset in the try block is skipped
                // once an exception is thrown.
                tSrv.ShowError("Employee: " + ex.Message);
                await _db.UpdateSqlAsync("INSERT INTO @YEAR.Z_ERROR_INFO(PAGE_INFO, ERR_INFO, USER_ID) VALUES('EmployeeMst', " + ex.Message.toSql() + ", 0)", null, CommandType.Text);
                loading = false;
                StateHasChanged();
            }
        }
        private async Task CancelClick()
        {
            // An add reads the record shown before it (kept in currRow) again, with its details.
            if (paging.PageStatus == AEDVStatus.Add) await PageChange([0, 0, currRow.ID]);
            else if (paging.PageStatus == AEDVStatus.Edit)
            {
                // On cancel of an edit, the values loaded before editing are copied back from
                // currRow, and the detail rows from their snapshots.
                _db.CopyClassValue<M_ACCOUNT>(bindRow, currRow);
                procDet = last_procDet; addrDet = last_addrDet; familyDet = last_familyDet;
            }
            // Any other status only resets the page to None and re-renders.
            paging.PageStatus = AEDVStatus.None;
            StateHasChanged();
        }
        /// <summary>
        /// Fetches the letter buttons and the employee list for the search panel only while they
        /// are still empty, so later searches reuse them. Both list fields point at the same list
        /// until a letter filters accViewRows.
        /// </summary>
        private async void SearchClick()
        {
            if (nameChars.Count < 1) nameChars = await _dbAcc.GetNameChars(AccTypes.Employee, "");
            if (accViewRows.Count < 1)
            {
                accViewRows = allAccViewRows = await _dbAcc.GetAccList(AccTypes.Employee, "", false);
                StateHasChanged();
            }
        }
        /// <summary>
        /// Does nothing until SearchClick has loaded the rows. It keeps only the first
        /// space-separated word, trimmed of spaces and non-breaking spaces: a non-breaking space,
        /// '*', a non-breaking space, two spaces and 42 becomes "*". An empty value or "*" shows
        /// the full list. Any other value keeps the names that start with it, case-sensitively, in
        /// a new list, so allAccViewRows stays whole.
        /// </summary>
        private void srchBtnClick(string cFltrVal)
        {
            if (allAccViewRows.Count > 0)
            {
                cFltrVal = cFltrVal.Split(' ')[0].Trim([' ', '\u00A0']);
                if (cFltrVal.isEmpty() || cFltrVal.Equals("*"))
                    accViewRows = allAccViewRows;
                else accViewRows = allAccViewRows.FindAll(x=>x.ACC_NAME.StartsWith(cFltrVal));
            }
        }

        /// <summary>
        /// The clicked row is an AccList. Its ID is passed as the third element after two zeros,
        /// which PageChange takes as a direct ID instead of a page number.
        /// </summary>
        private async Task onSearchRowClick(sRowEventArg e)
        {
            if (e.Row == null) return;
            await PageChange([0, 0, ((AccList)e.Row).ID]);
        }

        /// <summary>
        /// Resolves the account ID, then loads the account with its type row and three detail
        /// lists. The array [0, 0, id] names the ID directly, while [n, ...] with n from 1 to
        /// dataItems.Count picks dataItems[n - 1]. For dataItems [5, 9, 12], [2, 9] loads ID 9 and
        /// [0, 0, 40] loads ID 40.
        /// </summary>
        private async Task PageChange(int[] aPage)
        {
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2) nId = aPage[2];
            else nId = dataItems[aPage[0] - 1];
            // The LEFT JOIN lets an account without an M_ACC_TYPE row still load; its opening,
            // type and designation fields come from that row when it exists.
            string sql = "SELECT A.ID, A.ACC_CODE, A.PREFIX, A.ACC_NAME, A.ADDR_1, A.ADDR_2, A.AREA_ID, A.CITY_ID, A.STATE_ID, A.COUNTRY_ID, A.PINCODE, "
                + " A.PHONE_1, A.PHONE_2, A.EMAIL_ADDR, A.MOBILE_1, A.MOBILE_2, A.ACC_HEAD_ID, A.P_ACC_ID, A.DEPT_ID, A.SALARY, "
                + " A.PAN_NO, A.GST_NO, A.ADHAR_CARD, AT.OPEN_AMT, AT.OPEN_TYPE_ID, AT.ACC_TYPE_IDs, AT.DESIGNATION_ID, A.IS_ACTIVE "
                + " FROM @YEAR.M_ACCOUNT A "
                + " LEFT JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID "
                + " ";
            sql += $" WHERE A.ID = {nId}";
            List<M_ACCOUNT> aRows = await _db.GetDataAsync<M_ACCOUNT>(sql, null, CommandType.Text);
            // When no account has this ID, bindRow is reset to a new account's values instead of
            // keeping the previous record.
            _db.CopyClassValue(bindRow, aRows is not null && aRows.Count > 0 ? aRows[0] : new M_ACCOUNT());

            // Each detail list is replaced by a fresh query for this ID. The last_ snapshots are
            // not touched here; EditClick takes them again when an edit begins.
            procDet = await _db.GetDataAsync<M_ACC_PROC>($"SELECT AP.* FROM @YEAR.M_ACC_PROC AP WHERE AP.ACC_ID = {nId}", null, CommandType.Text);
            addrDet = await _db.GetDataAsync<M_ACC_ADDR>($"SELECT AA.* FROM @YEAR.M_ACC_ADDR AA WHERE AA.ACC_ID = {nId}", null, CommandType.Text);
            familyDet = await _db.GetDataAsync<M_ACC_FAMILY>($"SELECT AR.* FROM @YEAR.M_ACC_RELATIVE AR WHERE AR.ACC_ID = {nId}", null, CommandType.Text);
            StateHasChanged();
        }
        /// <summary>
        /// Empties the lookup, detail, snapshot and ID lists, along with the three detail column
        /// lists, when the renderer disposes the component.
        /// </summary>
        void IDisposable.Dispose()
        {
            dataItems.Clear();

            areas.Clear();
            cities.Clear();
            states.Clear();
            countries.Clear();
            accHeadList.Clear();
            accTypeList.Clear();
            amtTypeList.Clear();
            dsgnList.Clear();
            deptList.Clear();
            procList.Clear();
            addrTypeList.Clear();
            relTypeList.Clear();
            occupList.Clear();
            procDet.Clear();
            addrDet.Clear();
            familyDet.Clear();
            last_procDet.Clear();
            last_addrDet.Clear();
            last_familyDet.Clear();

            processColumns.Clear();
            addrColumns.Clear();
            familyColumns.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
