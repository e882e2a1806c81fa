/*
 * Backs a department master grid with an add, edit and delete form. On first render it gives each
 * data service the JS runtime, then loads the manager, operator and department-type lists and the
 * department rows, fills in each row's manager name, and defines the grid columns. The click
 * handlers set EntryStatus and prepare editRow. SaveData validates editRow, writes it with
 * UpdateAutoAsync, and then patches the in-memory dataItems so the grid changes without a reload.
 * EntryStatus is shared state: it selects both the write mode and the list update, and CloseModel
 * resets it to None.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using static valbemexBlazor.Controls.AllExtension;
using static valbemexBlazor.Sql_DB;
using static valbemexBlazor.Controls.ValbemexFuncs;
using belreTec.Model;
using valbemexBlazor.Controls;
using static valbemexBlazor.Controls.ValbemexIcon;
using System.Data;
using valbemexBlazor;

namespace belreTec.Pages.Masters
{
    public partial class DepartmentMst
    {
        /// <summary>
        /// The default text is replaced by the localized caption in OnInitialized, and it prefixes
        /// every success toast.
        /// </summary>
        string title = "Department";
        List<string> formControls = new();
        /// <summary>
        /// viewRow is the row picked in the grid, editRow the row being added, edited or deleted;
        /// both are passed to UpdateAutoAsync.
        /// </summary>
        M_DEPARTMENT viewRow = new(), editRow = new();
        List<M_DEPARTMENT> dataItems = new();
        private List<AccList> mngrList = new(), oprtrList = new();
        private List<valbemexCommon.Model.M_STD_LIST> deptTypes = new();
        List<DGColumn> columns = new();
        /// <summary>
        /// Shows 14 rows per page and allows edit, insert and delete; PageName is assigned in
        /// OnInitialized.
        /// </summary>
        DGPaging paging = new()
        {
            Enabled = true,
            PageSize = 14,
            UserCan = GridViewStatus.CanEdit | GridViewStatus.CanInsert | GridViewStatus.CanDelete
        };

        [Inject] private IJSRuntime _js { get; set; } = default!;
        [Inject] private IToastService tSrv { get; set; } = default!;
        [Inject] private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; } = default!;
        [Inject] private valbemexCommon.Model.ICommon_Service _dbCom { get; set; } = default!;
        [Inject] private IAccount_Services _dbAcc { get; set; } = default!;
        [Inject] private ISqlDB _db { get; set; } = default!;
        int CurrPage { get; set; } = 0;
        AEDVStatus EntryStatus = AEDVStatus.None;
        protected override void OnInitialized()
        {
            paging.PageName = "departmentmst";
            title = localizer["Department"];
            base.OnInitialized();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Each service gets the JS runtime before any query below runs, so this block only
                // runs on the first render.
                await _db.SetJS(_js);
                await _dbCom.SetJS(_js);
                await _dbAcc.SetJS(_js);
                mngrList = await _dbAcc.GetAccList(AccTypes.Manager, "");
                oprtrList = await _dbAcc.GetAccList(AccTypes.Operator, "");
                deptTypes = await  _dbCom.GetStdList("DEPT_TYPE", "");
                // After this, oprtrList holds the operators followed by the managers, while
                // mngrList still holds only managers.
                oprtrList.AddRange(mngrList);
                dataItems = await _dbAcc.GetDepartmentList(0, "");
                // MANAGER is a display name looked up by MANAGER_ID; a row whose MANAGER_ID
                // matches no manager gets a null name.
                dataItems.ForEach(d => d.MANAGER = mngrList.Find(m => m.ID == d.MANAGER_ID)?.ACC_NAME);
                columns.AddRange(new DGColumn[]
                {
                    new DGColumn { Name = "CODE", Caption = localizer["Code"], Width = "80px", CellAlignment = CellAlignment.Left },
                    new DGColumn { Name = "DEPARTMENT", Caption = localizer["Name"], Width = "250px", CellAlignment = CellAlignment.Left },
                    new DGColumn { Name = "DEPT_TYPE", Caption = localizer["Type"], Width = "100px", CellAlignment = CellAlignment.Left },
                    new DGColumn { Name = "MANAGER", Caption = localizer["Manager"], Width = "300px", CellAlignment = CellAlignment.Left },
                    new DGColumn { Name = "IS_ACTIVE", Caption = localizer["Active"], Width = "75px", InputType = inputType.tbCheckbox, CellAlignment = CellAlignment.Center }
                });
                // The lists and columns are filled after the first render, so a re-render is
                // requested to show them.
                StateHasChanged();
            }
        }
        void AddClick()
        {
            EntryStatus = AEDVStatus.Add;
            editRow = new M_DEPARTMENT ();
        }
        void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            viewRow = (M_DEPARTMENT?)e.Row;
            if (viewRow != null) editRow = _db.CopyClass(viewRow);
        }
        void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // The cast keeps the grid's own row object, so the later removal by ID finds it in
            // dataItems.
            editRow = (M_DEPARTMENT)e.Row;
        }
        void PageChange(int[] aPage)
        {
            // Only the first element of the page array is used as the current page.
            CurrPage = aPage[0];
            StateHasChanged();
        }
        async Task SaveData()
        {
            Dictionary<string, string> error = new();
            // Deletes skip the required-name and duplicate checks.
            if (paging.PageLastStatus != AEDVStatus.Delete)
            {
                if (editRow.DEPARTMENT.isEmpty())
                {
                    error.Add("txtName", localizer["{0} is required!!", localizer["Department"]]);
                }
                else
                {
                    // A nonzero result means another row already uses this code; ID != editRow.ID
                    // excludes the row being edited, so saving a row unchanged is not reported as
                    // a duplicate.
                    int nfind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_DEPARTMENT WHERE ID != {editRow.ID} AND CODE = {editRow.CODE.toSql("C", true)}");
                    if (nfind > 0)
                        error.Add("txtCode", localizer["{0} {1} already exists!", localizer["Code"], "'" + editRow.CODE + "'"]);
                    nfind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_DEPARTMENT WHERE ID != {editRow.ID} AND DEPARTMENT = {editRow.DEPARTMENT.toSql("C", true)}");
                    if (nfind > 0)
                        error.Add("txtName", localizer["{0} {1} already exists!", localizer["Department"], "'" + editRow.DEPARTMENT + "'"]);
                }
            }
            // The row is written only when the dictionary returned by IsValid is empty.
            Dictionary<string, string> err = paging.IsValid(error, null);
            if (err.Count == 0)
            {
                await _db.UpdateAutoAsync("@YEAR.[M_DEPARTMENT]", EntryStatus, editRow, viewRow);
                // Display names are refreshed from the loaded lists so the grid shows the new
                // manager and type; an ID with no match yields null.
                editRow.MANAGER = mngrList.Find(m => m.ID == editRow.MANAGER_ID)?.ACC_NAME;
                editRow.DEPT_TYPE = deptTypes.Find(t => t.STD_ID == editRow.DEPT_TYPE_ID)?.STD_VALUE;
                if (EntryStatus == AEDVStatus.Add)
                {
                    // UpdateAutoAsync handed this insert's own identity back to editRow, so the added
                    // grid row carries its key. Later edits and deletes find the row by ID.
                    dataItems.Add (editRow);
                }
                if (EntryStatus == AEDVStatus.Edit)
                {
                    // The edited row replaces the entry at the same index, which keeps the row's
                    // position in the grid.
                    viewRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    if (viewRow != null)
                    {
                        int n = dataItems.IndexOf(viewRow);
                        dataItems[n] = editRow;
                    }
                }
                else if (EntryStatus == AEDVStatus.Delete)
                {
                    viewRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    if (viewRow != null) dataItems.Remove(viewRow);
                }
                tSrv.ShowSuccess(title + " " + localizer[$"{paging.PageLastStatus}"] + " " + localizer["Successfully..."]);
                CloseModel();
            }
            else
            {
                // Messages are numbered from 1, one per line; for example, a duplicate code and a
                // duplicate name give "1. …" and "2. …".
                int nSr = 1;
                string errMsgs = "";
                foreach (KeyValuePair<string, string> item in error)
                    errMsgs += nSr++ + ". " + item.Value + Environment.NewLine;
                tSrv.ShowError(errMsgs);
            }
            StateHasChanged();
        }
        void CloseModel()
        {
            // Runs after a successful save and returns the page to its idle status.
            EntryStatus = AEDVStatus.None;
        }
    }
}
