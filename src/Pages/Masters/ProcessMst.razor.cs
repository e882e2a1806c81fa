/*
 * Backs a Blazor page that lists, adds, edits and deletes process master rows, each of which may
 * name a parent process. On first render it hands the JS runtime to both data services, loads the
 * parent lookup list and the grid rows, then defines the grid columns. Grid events set the shared
 * EntryStatus, editRow and viewRow fields, and SaveData reads them to write the row. After the
 * write it patches the local dataItems list rather than re-querying, then returns to View.
 */
#pragma warning disable BL0005
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using Blazored;
using Microsoft.JSInterop;
using Blazored.Toast.Services;
using System.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;


namespace belreTec.Pages.Masters
{
    [Route("/processmst")]   
    public partial class ProcessMst
    {
        [Inject]
        private IToastService tSrv { get; set; } = null!;

        [Inject]
        private IJSRuntime _js { get; set; } = null!;

        [Inject]
        private IAccount_Services _dbAcc { get; set; } = null!;

        [Inject]
        private ISqlDB _db { get; set; } = null!;

        private List<string> formControls = [];
        private M_PROCESS viewRow = new();
        private M_PROCESS editRow = new();

        private List<M_PROCESS> dataItems = [];
        private List<M_PROCESS> processList = [];

        private List<DGColumn> columns = [];
        private int CurrPage { get; set; }

        /// <summary>
        /// The grid pages 14 rows at a time and offers add, edit and delete; PageName is filled in
        /// during OnInitialized.
        /// </summary>
        private DGPaging paging = new() { Enabled = true, PageSize = 14, UserCan = GridViewStatus.CanAdd | GridViewStatus.CanEdit | GridViewStatus.CanDelete };
        private AEDVStatus EntryStatus = AEDVStatus.View;


        protected override void OnInitialized()
        {
            paging.PageName = "processmst";
            base.OnInitialized();
        }
        #region Table

        private async Task ListData()
        {
            // Lookup used to resolve PARENT_ID to a name after saving; SaveData reloads it after
            // each write.
            processList = await _dbAcc.GetProcesseList();

            // The self LEFT JOIN keeps processes without a parent, leaving PARENT_PROCESS null for
            // them.
            string sql = @"SELECT S.ID, S.CODE, S.PROCESS, S.CHARGE_IN, S.CHARGE_OUT, S.PARENT_ID, S.IS_ACTIVE, P.PROCESS PARENT_PROCESS 
                        FROM @YEAR.M_PROCESS S 
                        LEFT JOIN @YEAR.M_PROCESS P ON S.PARENT_ID = P.ID 
                        ORDER BY S.PROCESS";

            dataItems = await _db.GetDataAsync<M_PROCESS>(sql, null, CommandType.Text);
        }
        #endregion Table
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {   
            // JS interop is unavailable before the first render, so SetJS and the first data load
            // wait until here.
            if (firstRender)
            {
                await _db.SetJS(_js);
                await _dbAcc.SetJS(_js);

                await ListData();

                columns.AddRange(new List<DGColumn>
                {
                    new() { Name = "CODE",  Caption = "Code", Width = "80px" },
                    new() { Name = "PROCESS",  Caption = "Process", Width = "250px" },
                    new() { Name = "CHARGE_IN", Caption = "Charge In", Width = "100px" },
                    new() { Name = "CHARGE_OUT", Caption = "Charge Out", Width = "100px" },    
                    new() { Name = "PARENT_PROCESS", Caption = "Parent", Width = "250px" },
                    new() { Name = "IS_ACTIVE", Caption = "Active", Width = "65px", CellAlignment = CellAlignment.Center },
                });

                // The data and columns arrive after the first render, so without this the grid
                // would stay empty until another event.
                StateHasChanged();
            }

        }
        #region DGEvent

        private void AddClick() { 
            EntryStatus = AEDVStatus.Add;
            editRow = new();          
        }

        private void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            viewRow = (M_PROCESS)e.Row;
            // Editing works on a copy, so the grid row is untouched if the form is left without
            // saving; viewRow keeps the original for UpdateAutoAsync.
            if (viewRow != null) editRow = _db.CopyClass<M_PROCESS>(viewRow);
        }

        private void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // Delete uses the grid's own row object, since nothing is edited.
            editRow = (M_PROCESS)e.Row;
        }

        private void PageChange(int[] aPage)
        {
            // Only the first element of the paging array is used.
            CurrPage = aPage[0];
            StateHasChanged();
        }

        #endregion DGEvent

        #region Data Action
        private async Task SaveData()
        {
            // Writes the row; in Add mode UpdateAutoAsync hands this insert's own identity back to
            // editRow, so the added grid row carries its key.
            await _db.UpdateAutoAsync<M_PROCESS>("@YEAR.[M_PROCESS]", EntryStatus, editRow, viewRow);
            // The grid's Parent column and the Parent list show what was saved.
            editRow.PARENT_PROCESS = processList.Find(x => x.ID == editRow.PARENT_ID)?.PROCESS;

            // The in-memory list is patched per mode instead of rerunning the query.
            if (EntryStatus == AEDVStatus.Add)
            {
                dataItems.Add(editRow);
            }
            else if (EntryStatus == AEDVStatus.Edit)
            {
                // Matched by ID, not reference, because editRow is a copy; replacing at the same
                // index keeps the row's position in the grid.
                viewRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                if (viewRow != null)
                {
                    int index = dataItems.IndexOf(viewRow);
                    dataItems[index] = editRow;
                }
            }
            else if (EntryStatus == AEDVStatus.Delete)
            {
                viewRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                // Nothing changes if no row with this ID is found.
                if (viewRow != null) dataItems.Remove(viewRow);
            }

            processList = await _dbAcc.GetProcesseList();
            CloseModel();
            StateHasChanged();
        }

        #endregion Data Action

        private void CloseModel()
        {
            // Setting View ends the add, edit or delete mode.
            EntryStatus = AEDVStatus.View;
        }

    }   // End Class
}
