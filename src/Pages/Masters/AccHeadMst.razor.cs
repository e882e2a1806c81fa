/*
 * Runs the account head master screen: a paged grid of heads and a pop-up form that adds, edits or
 * deletes one head. The grid data and the parent-head choices are loaded once on the first render,
 * after both data services receive the JS runtime. The grid's add, edit and delete events set
 * EntryStatus and fill editRow, and a non-None status makes the form appear. SaveData writes
 * editRow through _db, then patches dataItems in place rather than reloading the grid. CloseModel
 * sets the status back to None, which hides the form again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;

namespace belreTec.Pages.Masters
{
    /// <summary>
    /// Reached at /accheadmst; the page title comes from the localizer.
    /// </summary>
    [Route("/accheadmst")]
    public class AccHeadMst : ComponentBase
    {
        #region Injected Variables

        /// <summary>
        /// Used only in OnAfterRenderAsync, to hand the runtime to both services and to read the
        /// browser size; JS interop is not available before the first render.
        /// </summary>
        [Inject]
        private IJSRuntime _js { get; set; } = null;    // Java Script Runtime
        [Inject]
        private IToastService tSrv { get; set; } = null;
        /// <summary>
        /// Resolves every caption, column header and toast message on the page, so a missing
        /// resource key shows up as text in the UI.
        /// </summary>
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; } = null;  // Language Translater
        /// <summary>
        /// Supplies the parent-head choices (GetAccHeadList); it is read once in ListData and again
        /// after each save.
        /// </summary>
        [Inject]
        private IAccount_Services _dbAcc { get; set; } = null;
        /// <summary>
        /// Handles the grid query, new IDs, row copies and the insert, update and delete call for
        /// M_ACC_HEAD.
        /// </summary>
        [Inject]
        private ISqlDB _db { get; set; } = null;

        #endregion
        #region Public Property

        #endregion
        #region Class Variables

        /// <summary>
        /// The same list instance is passed as FormControls to every input and to both footer
        /// buttons.
        /// </summary>
        List<String> formControls = new List<String>();

        /// <summary>
        /// Besides the grid row, this is the before-image passed to UpdateAutoAsync, and SaveData
        /// reuses it to find the row to replace or remove.
        /// </summary>
        M_ACC_HEAD accHeadRow = new M_ACC_HEAD();           // Acc Head Row for Grid table View
        /// <summary>
        /// Bound two-way to all five form inputs, so every keystroke or toggle changes this object
        /// directly.
        /// </summary>
        M_ACC_HEAD editRow = new M_ACC_HEAD();              // Acc Head Row for Add, Edit, and Delete

        /// <summary>
        /// Parent choices for the MainHead combo, shown by HEAD_NAME and keyed by ID; SaveData also
        /// reads this list to fill a saved row's P_HEAD text.
        /// </summary>
        private List<AccHeadList> accMainHeads = new List<AccHeadList>();
        /// <summary>
        /// One list instance feeds both the Pagination and the grid components, so adding,
        /// replacing or removing items here changes both after a re-render.
        /// </summary>
        private List<M_ACC_HEAD> dataItems = new List<M_ACC_HEAD>();
        /// <summary>
        /// Stays empty until the first render fills it; the grid is rendered before its columns
        /// exist.
        /// </summary>
        private List<DGColumn> columns = new List<DGColumn>();

        /// <summary>
        /// The same object goes to the pager and the grid, so both share the page size of 12.
        /// PageName is set in OnInitialized.
        /// </summary>
        DGPaging paging = new DGPaging { Enabled = true, PageSize = 12 };    // Pagination Object
        /// <summary>
        /// None hides the form. Any other value shows it, and Delete also locks the inputs and
        /// shows a red confirmation footer.
        /// </summary>
        AEDVStatus EntryStatus = AEDVStatus.None;           // Current Entry Mode [ Add, Edit, or Delete (Additionally View)]
        /// <summary>
        /// Grid height in pixels; 300 is used until the first render replaces it with the
        /// browser-based value.
        /// </summary>
        int screenHeight = 300;
        #endregion


        /// <summary>
        /// Builds the page markup. The numeric sequence arguments are fixed per position so
        /// Blazor's diffing can match old and new render output; they must stay unique and
        /// unchanged when markup is edited.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<ValbemexForm>(0);
            __builder.AddComponentParameter(1, "Title", ((string)(localizer["A/c. Head"])));
            __builder.AddComponentParameter(2, "Width", "835px");
            // The pager receives the same dataItems and paging as the grid. Its page number comes
            // back through PageChange and reaches the grid as CurrentPageNo.
            __builder.AddAttribute(3, "Pagination", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Pagination<M_ACC_HEAD>>(4);
                __builder2.AddComponentParameter(5, "DataItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<belreTec.Model.M_ACC_HEAD>>(dataItems));
                __builder2.AddComponentParameter(6, "Paging", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(paging));
                __builder2.AddComponentParameter(7, "ShowInfo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddComponentParameter(8, "GVStatus", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(valbemexBlazor.Controls.GridViewStatus.View));
                __builder2.AddComponentParameter(9, "onPageChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int[]>(this, PageChange)));
                __builder2.CloseComponent();
            }
            ));
            // The grid is always rendered; the modal below is rendered inside the same content
            // only while EntryStatus is not None.
            __builder.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // Row events from the grid drive the modal: onAddClick goes to AddClick,
                // onEditClick to EditClick and onDeleteClick to DeleteClick.
                __builder2.OpenComponent<DataGridComponent<M_ACC_HEAD>>(11);
                __builder2.AddComponentParameter(12, "DataItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<belreTec.Model.M_ACC_HEAD>>(dataItems));
                __builder2.AddComponentParameter(13, "Columns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>(columns));
                __builder2.AddComponentParameter(14, "GVStatus", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(valbemexBlazor.Controls.GridViewStatus.EditDelete));
                __builder2.AddComponentParameter(15, "OrderColumns", "2:asc");
                // Uses the height measured after the first render; for example, screenHeight 650
                // gives "650px".
                __builder2.AddComponentParameter(16, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(screenHeight.ToString() + "px"));
                __builder2.AddComponentParameter(17, "GridPaging", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(paging));
                __builder2.AddComponentParameter(18, "CurrentPageNo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(CurrPage));
                __builder2.AddComponentParameter(19, "onAddClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>(this, AddClick)));
                __builder2.AddComponentParameter(20, "onEditClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>(this, EditClick)));
                __builder2.AddComponentParameter(21, "onDeleteClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>(this, DeleteClick)));
                __builder2.CloseComponent();
                // With EntryStatus None the whole modal is left out of the tree, so closing the
                // form removes its inputs instead of hiding them.
                if (EntryStatus != AEDVStatus.None) {
                    __builder2.OpenElement(22, "div");
                    __builder2.AddAttribute(23, "class", "modal");
                    __builder2.AddAttribute(24, "tabindex", "-1");
                    // display:block keeps the Bootstrap modal visible without Bootstrap's own
                    // JavaScript; showing and hiding depend only on EntryStatus.
                    __builder2.AddAttribute(25, "style", "display:block;");
                    __builder2.OpenElement(26, "div");
                    __builder2.AddAttribute(27, "class", "modal-dialog");
                    __builder2.OpenElement(28, "div");
                    __builder2.AddAttribute(29, "class", "modal-content");
                    __builder2.AddAttribute(30, "style", "width:450px;");
                    __builder2.OpenElement(31, "div");
                    __builder2.AddAttribute(32, "class", "modal-header");
                    __builder2.AddAttribute(33, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                    __builder2.OpenElement(34, "h5");
                    __builder2.AddAttribute(35, "class", "modal-title");
                    __builder2.AddContent(36, (string)(localizer["A/c. Head"]));
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(37, "\r\n                            ");
                    __builder2.OpenElement(38, "button");
                    __builder2.AddAttribute(39, "type", "button");
                    __builder2.AddAttribute(40, "class", "btn-close");
                    __builder2.AddAttribute(41, "data-bs-dismiss", "modal");
                    // The header close button and the footer cancel button both call CloseModel,
                    // which only resets the status and does not undo edits already bound into
                    // editRow.
                    __builder2.AddAttribute(42, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CloseModel));
                    __builder2.AddAttribute(43, "aria-label", "Close");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(44, "\r\n                        ");
                    // The form model is editRow. In Edit mode it is set from CopyClass, while in
                    // Delete mode it is the grid row object itself.
                    __builder2.OpenComponent<EditForm>(45);
                    __builder2.AddComponentParameter(46, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(editRow));
                    __builder2.AddComponentParameter(47, "style", "margin:10px");
                    __builder2.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
                        __builder3.OpenComponent<ValbemexText>(49);
                        __builder3.AddComponentParameter(50, "Name", "txtAccHeadName");
                        __builder3.AddComponentParameter(51, "Caption", ((string)(localizer["Name"])));
                        __builder3.AddComponentParameter(52, "Style", "width:100px|width:300px");
                        __builder3.AddComponentParameter(53, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                        // Every input is disabled in Delete mode, so a delete is saved with the
                        // row values as loaded.
                        __builder3.AddComponentParameter(54, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EntryStatus == AEDVStatus.Delete));
                        __builder3.AddComponentParameter(55, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(editRow.HEAD_NAME));
                        __builder3.AddComponentParameter(56, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.HEAD_NAME = __value, editRow.HEAD_NAME))));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(57, "\r\n                            ");
                        // Nullable short values let the combo hold no parent at all, and null is
                        // left as it is by the parent checks in SaveData.
                        __builder3.OpenComponent<ValbemexCombo<short?, AccHeadList>>(58);
                        __builder3.AddComponentParameter(59, "Name", "cmbPHeadID");
                        __builder3.AddComponentParameter(60, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<belreTec.Model.AccHeadList>>(accMainHeads));
                        __builder3.AddComponentParameter(61, "FieldValue", "ID");
                        __builder3.AddComponentParameter(62, "FieldText", "HEAD_NAME");
                        __builder3.AddComponentParameter(63, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)(localizer["MainHead"]))));
                        __builder3.AddComponentParameter(64, "Style", "width:100px|width:300px");
                        __builder3.AddComponentParameter(65, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                        __builder3.AddComponentParameter(66, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EntryStatus == AEDVStatus.Delete));
                        __builder3.AddComponentParameter(67, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<short>>(editRow.P_HEAD_ID));
                        // The ValueChanged callbacks write straight into editRow, so SaveData
                        // reads whatever the user picked last.
                        __builder3.AddComponentParameter(68, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<short>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.P_HEAD_ID = __value, editRow.P_HEAD_ID))));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(69, "\r\n                            ");
                        // The MinValue, MaxValue and MaxLength settings (0, 300 and 3 digits) are
                        // handed to ValbemexNum for SORT_NO.
                        __builder3.OpenComponent<ValbemexNum<short>>(70);
                        __builder3.AddComponentParameter(71, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.inputType>(valbemexBlazor.Controls.inputType.num));
                        __builder3.AddComponentParameter(72, "Name", "ChkAccHeaSortNo");
                        __builder3.AddComponentParameter(73, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)(localizer["SortNo"]))));
                        __builder3.AddComponentParameter(74, "Style", "width:100px|width:80px");
                        __builder3.AddComponentParameter(75, "MinValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(0));
                        __builder3.AddComponentParameter(76, "MaxValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(300));
                        __builder3.AddComponentParameter(77, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(3));
                        __builder3.AddComponentParameter(78, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                        __builder3.AddComponentParameter(79, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EntryStatus == AEDVStatus.Delete));
                        __builder3.AddComponentParameter(80, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>(editRow.SORT_NO));
                        __builder3.AddComponentParameter(81, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.SORT_NO = __value, editRow.SORT_NO))));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(82, "\r\n                            ");
                        // EXPANDED and IS_ACTIVE are plain bools, so a new row starts with
                        // whatever defaults a new M_ACC_HEAD has.
                        __builder3.OpenComponent<ValbemexChkB>(83);
                        __builder3.AddComponentParameter(84, "Name", "chkExpanded");
                        __builder3.AddComponentParameter(85, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)(localizer["Expand"]))));
                        __builder3.AddComponentParameter(86, "Style", "width:100px|width:35px; height:38px;margin:0");
                        __builder3.AddComponentParameter(87, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                        __builder3.AddComponentParameter(88, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EntryStatus == AEDVStatus.Delete));
                        __builder3.AddComponentParameter(89, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(editRow.EXPANDED));
                        __builder3.AddComponentParameter(90, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.EXPANDED = __value, editRow.EXPANDED))));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(91, "\r\n                            ");
                        __builder3.OpenComponent<ValbemexChkB>(92);
                        __builder3.AddComponentParameter(93, "Name", "chkIsActive");
                        __builder3.AddComponentParameter(94, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)(localizer["Active"]))));
                        __builder3.AddComponentParameter(95, "Style", "width:100px|width:35px; height:38px;margin:0");
                        __builder3.AddComponentParameter(96, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                        __builder3.AddComponentParameter(97, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EntryStatus == AEDVStatus.Delete));
                        __builder3.AddComponentParameter(98, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(editRow.IS_ACTIVE));
                        __builder3.AddComponentParameter(99, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.IS_ACTIVE = __value, editRow.IS_ACTIVE))));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(100, "\r\n                        ");
                    __builder2.OpenElement(101, "div");
                    __builder2.AddAttribute(102, "class", "modal-footer");
                    // The footer text colour switches to red in Delete mode and yellow otherwise;
                    // it affects the AskDelete prompt just below.
                    __builder2.AddAttribute(103, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);"
 + ((EntryStatus == AEDVStatus.Delete) ? "color:red" : "color:yellow"));
                    // The confirmation text is added only for Delete; Add and Edit show just the
                    // two buttons.
                    if (EntryStatus == AEDVStatus.Delete) {
                        __builder2.OpenElement(104, "strong");
                        __builder2.AddContent(105, (string)(localizer["AskDelete"]));
                        __builder2.CloseElement();
                    }
                    // The save button runs SaveData for all three modes, and SaveData branches on
                    // EntryStatus.
                    __builder2.OpenComponent<ValbemexBtn>(106);
                    __builder2.AddComponentParameter(107, "Name", "btnSave");
                    __builder2.AddComponentParameter(108, "onClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SaveData)));
                    __builder2.AddComponentParameter(109, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                    __builder2.AddComponentParameter(110, "CssClass", "btn bi-check-square-fill");
                    __builder2.AddComponentParameter(111, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(112, "\r\n                            ");
                    __builder2.OpenComponent<ValbemexBtn>(113);
                    __builder2.AddComponentParameter(114, "Name", "btnCancel");
                    __builder2.AddComponentParameter(115, "onClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CloseModel)));
                    __builder2.AddComponentParameter(116, "FormControls", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<string>>(formControls));
                    __builder2.AddComponentParameter(117, "CssClass", "btn bi-x-square-fill");
                    __builder2.AddComponentParameter(118, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;");
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }
        /// <summary>
        /// Starts at 0 and is set only by PageChange; the grid receives it as CurrentPageNo.
        /// </summary>
        private int CurrPage { get; set; }
        #region Methods

        /// <summary>
        /// Runs before the first render, so the shared paging object carries its PageName before
        /// the pager and grid see it.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "accheadmst";
            base.OnInitialized();
        }
        /// <summary>
        /// Refreshes both lists the form needs: the parent choices first, then every head row for
        /// the grid.
        /// </summary>
        private async Task ListData()
        {
            accMainHeads = await _dbAcc.GetAccHeadList();
            // The LEFT JOIN keeps heads without a matching parent, whose P_HEAD then comes back
            // null. The @YEAR prefix stays in the SQL text exactly as written when it is passed to
            // GetDataAsync.
            string sql = "SELECT M.*, S.HEAD_NAME P_HEAD FROM @YEAR.M_ACC_HEAD AS M " +
                      " LEFT JOIN @YEAR.M_ACC_HEAD S ON M.P_HEAD_ID = S.ID";

            // Replaces the list object, which is why the grid and pager only pick up the new rows
            // on the StateHasChanged that follows.
            dataItems = await _db.GetDataAsync<M_ACC_HEAD>(sql, null, System.Data.CommandType.Text);
        }

        /// <summary>
        /// All loading is done here rather than in OnInitialized because it needs JS interop, which
        /// Blazor allows only after the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Guarding on firstRender keeps the load and the column setup from repeating, which
            // would add the five columns again on every render.
            if (firstRender) {
                // Both services get the runtime before ListData, which is the first call that uses
                // them.
                await _db.SetJS(_js);
                await _dbAcc.SetJS(_js);
                // The first element of the returned array is taken as the height. For example, 900
                // gives a grid of 900 - 250 = 650px.
                int[] aHW = await _js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = aHW[0] - 250;
                // The data is loaded before the columns are added, and both changes show up
                // together on the StateHasChanged call below.
                await ListData();

                //Column Settings for the Data Grid
                columns.AddRange(new DGColumn[] {
                   new DGColumn { Name = "HEAD_NAME", Caption = ((string)(localizer["Name"])), Width = "300px", CellAlignment = CellAlignment.Left },
                   new DGColumn { Name = "P_HEAD", Caption = ((string)(localizer["MainHead"])), Width = "200px", CellAlignment = CellAlignment.Left },
                   new DGColumn { Name = "SORT_NO", Caption = ((string)(localizer["SortNo"])), Width = "75px", InputType = valbemexBlazor.Controls.inputType.num, CellAlignment = CellAlignment.Center, SortDirection = SortDirection.Asc },
                   new DGColumn { Name = "EXPANDED", Caption = ((string)(localizer["Expand"])), Width = "75px", InputType = valbemexBlazor.Controls.inputType.checkbox, CellAlignment = CellAlignment.Right },
                   new DGColumn { Name = "IS_ACTIVE", Caption = ((string)(localizer["Active"])), Width = "75px", InputType = valbemexBlazor.Controls.inputType.checkbox, CellAlignment = CellAlignment.Right }
                });
                // Changes made in OnAfterRenderAsync do not re-render by themselves, so without
                // this call the new height, rows and columns would not appear.
                StateHasChanged();
            }
        }
        #endregion


        #region CRUD Methods

        /// <summary>
        /// Starts a blank entry; the ID is left for SaveData to assign from GetNewIDAsync.
        /// </summary>
        private void AddClick()
        {
            EntryStatus = AEDVStatus.Add;
            // accHeadRow is left as it was from any earlier edit and is still passed to
            // UpdateAutoAsync on save.
            editRow = new M_ACC_HEAD();
        }

        /// <summary>
        /// The form works on the result of CopyClass, while accHeadRow keeps the grid's own row,
        /// and both are passed to UpdateAutoAsync.
        /// </summary>
        private void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            accHeadRow = (M_ACC_HEAD)e.Row;
            // With a null row the status is still Edit, but editRow keeps whatever it held before.
            if (accHeadRow != null)
                editRow = _db.CopyClass<M_ACC_HEAD>(accHeadRow);
        }

        /// <summary>
        /// Opens the form in Delete mode, where the inputs are locked and the footer asks for
        /// confirmation.
        /// </summary>
        private void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // editRow is the grid row object itself, and accHeadRow is not changed here; SaveData
            // finds the list entry to remove by ID.
            editRow = (M_ACC_HEAD)e.Row;
        }

        #endregion


        #region Pagination Event

        /// <summary>
        /// The pager reports its page through this handler; only the first array element is used.
        /// </summary>
        private void PageChange(int[] aPage)
        {
            CurrPage = aPage[0];
            // Re-renders so the grid gets the new CurrentPageNo.
            StateHasChanged();
        }

        #endregion

        #region Save Data

        /// <summary>
        /// The steps run in a fixed order: assign an ID when adding, correct the parent, write to
        /// the database, fill the P_HEAD text, reload the parent list and patch dataItems. An
        /// exception at any step skips the remaining ones and CloseModel, so the form stays open
        /// with its values.
        /// </summary>
        private async Task SaveData()
        {
            try {
                if (EntryStatus == AEDVStatus.Add) {
                    // The new ID is fetched before the parent checks so they compare against the
                    // ID the row will really have; the result is cast to short to match ID.
                    editRow.ID = (short)await _db.GetNewIDAsync("@YEAR.[M_ACC_HEAD]", "ID", 1);
                }

                // A head chosen as its own parent is saved with parent 0. For example, ID 4 with
                // P_HEAD_ID 4 is saved with P_HEAD_ID 0. A null parent never equals ID and goes to
                // the else branch, where nothing matches it.
                if (editRow.ID == editRow.P_HEAD_ID) {  // When ID and P_HEAD_ID both are same then P_HEAD_ID = 0 
                    editRow.P_HEAD_ID = 0;
                }
                else {   // When ID is different then The ID value should not be same as P_HEAD_ID value
                    // Only the edited head's direct children are checked. If the chosen parent is
                    // one of them, the two heads would point at each other. For example, head 5
                    // has child 7 (7's P_HEAD_ID is 5), and head 5 is edited to take parent
                    // 7. The child is reported by name and the parent is reset to 0, and the save
                    // still goes ahead.
                    List<M_ACC_HEAD> aFind = dataItems.FindAll(x => x.P_HEAD_ID == editRow.ID);
                    if (aFind != null) {
                        M_ACC_HEAD xRow = aFind.Find(x => x.ID == editRow.P_HEAD_ID);
                        if (xRow != null) {
                            tSrv.ShowError($"{localizer["Check"]} : {xRow.HEAD_NAME} <- {xRow.P_HEAD}!");
                            editRow.P_HEAD_ID = 0;
                        }
                    }
                }
                // Runs after the parent correction, so the stored row never has itself or a direct
                // child as its parent.
                await _db.UpdateAutoAsync<M_ACC_HEAD>("@YEAR.[M_ACC_HEAD]", EntryStatus, editRow, accHeadRow);
                // The grid list is patched in place instead of being reloaded, so the row's
                // P_HEAD text is taken from the parent list, which is then read again to offer
                // the saved head.
                editRow.P_HEAD = accMainHeads.Find(x => x.ID == editRow.P_HEAD_ID)?.HEAD_NAME;
                // The P_HEAD lookup above uses the parent list as it was before this reload, so a
                // parent that was just added would not be found there. The reload lets the combo
                // offer the saved head next time.
                accMainHeads = await _dbAcc.GetAccHeadList();
                // Add appends at the end, so a new row shows after the existing ones.
                if (EntryStatus == AEDVStatus.Add)
                    dataItems.Add(editRow);
                else if (EntryStatus == AEDVStatus.Edit) {
                    // edit from dataItems
                    accHeadRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    // If no row with that ID is in the list, the list is left unchanged and the
                    // save still reports success.
                    if (accHeadRow != null) {
                        // The row is replaced at the same index, so the edited row keeps its place
                        // in the list.
                        int n = dataItems.IndexOf(accHeadRow);
                        dataItems[n] = editRow;
                    }
                }
                else if (EntryStatus == AEDVStatus.Delete) {
                    // Finds the row by ID, so removal works whether or not editRow is the same
                    // object as the list entry.
                    accHeadRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    if (accHeadRow != null)
                        dataItems.Remove(accHeadRow);
                }
                // The middle part of the message is PageLastStatus looked up in the localizer, and
                // the message is shown only when every step above succeeded.
                tSrv.ShowSuccess($"{localizer["Account Head"]} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                CloseModel();
            }
            catch (Exception ex) {
                // The error toast shows the exception message after the "Acc.Head: " prefix, and
                // EntryStatus is kept so the form stays open.
                tSrv.ShowError("Acc.Head: " + ex.Message);
            }
            // Runs on success and failure alike, so the grid and the form show the final state
            // either way.
            StateHasChanged();
        }

        #endregion

        #region Close Modal 

        /// <summary>
        /// Only hides the form. editRow and accHeadRow keep their values until the next add, edit
        /// or delete click replaces them.
        /// </summary>
        private void CloseModel()
        {
            EntryStatus = AEDVStatus.None;
        }

        #endregion
    }
}
