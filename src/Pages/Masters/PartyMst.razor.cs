/*
 * Runs a party master page. On first render it loads lookup lists and the IDs of party accounts,
 * builds the grid column definitions, and shows the last of those IDs. PageChange reads one
 * account, its type IDs and its process and address rows into bindRow, aAccType, procDet and
 * addrDet, and the form edits these. AddClick and EditClick set currRow and the last_ snapshots
 * before editing. SaveClick passes the edited and snapshot values to GetUpdateSql inside one
 * Beging/End batch, so the matching click must run first. CancelClick restores the snapshots or
 * reloads the account, and the search handlers load a name list that is filtered in memory.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using System.Data;

namespace belreTec.Pages.Masters
{
    [Route("/partymst")]
    public partial class PartyMst: ComponentBase, IDisposable
    {
        [Inject] private IToastService? tSrv { get; set; } = null;
        [Inject] private IJSRuntime? _js { get; set; } = null;
        [Inject] private IStringLocalizer<Resource> localizer { get; set; } = null;

        [Inject] private ICommon_Service _dbCom { get; set; } = null;
        [Inject] private IAccount_Services _dbAcc { get; set; } = null;
        [Inject] private ISqlDB _db { get; set; } = null;

        /// <summary>
        /// loading stays true until the first-render loading is done, and SaveClick sets it again
        /// for the length of a save.
        /// </summary>
        private bool loading = true;
        private byte activePgNo = 1;

        /// <summary>
        /// Holds the chosen Use As type IDs. SaveClick joins them with commas into ACC_TYPE_IDs and
        /// PageChange parses them back, so [3, 5] is stored as "3,5".
        /// </summary>
        private List<byte> aAccType = new List<byte>();
        private List<M_AREA> areas = new List<M_AREA>();
        private List<M_CITY> cities = new List<M_CITY>();
        private List<M_STATE> states = new List<M_STATE>();
        private List<M_COUNTRY> countries = new List<M_COUNTRY>();
        private List<AccHeadList> accHeads = new List<AccHeadList>();
        private List<M_STD_LIST> accTypes = new();
        private List<M_STD_LIST> accAmtTypes = new();

        /// <summary>
        /// currRow keeps the record as it was shown and bindRow is the copy the form edits.
        /// SaveClick passes both to GetUpdateSql, and CancelClick on an edit restores bindRow from
        /// currRow.
        /// </summary>
        private M_ACCOUNT currRow = new M_ACCOUNT();
        private M_ACCOUNT bindRow = new M_ACCOUNT();
        private List<M_ACC_PROC> procDet = new();
        private List<M_ACC_ADDR> addrDet = new();
        /// <summary>
        /// EditClick fills these snapshots of the detail rows, and AddClick empties them. SaveClick
        /// passes them beside procDet and addrDet, and CancelClick on an edit puts them back.
        /// </summary>
        private List<M_ACC_PROC> last_procDet = new();
        private List<M_ACC_ADDR> last_addrDet = new();


        private List<DGColumn> processColumns = new List<DGColumn>();
        private List<DGColumn> addrColumns = new List<DGColumn>();
        private List<DGColumn> familyColumns = new List<DGColumn>();

        /// <summary>
        /// Pager position n, counted from 1, maps to dataItems[n - 1] in PageChange. After a
        /// successful save, SaveClick appends added IDs here and removes deleted ones so later
        /// positions still match.
        /// </summary>
        private List<int> dataItems = new List<int>();

        private List<string> nameChars = new List<string>();
        /// <summary>
        /// After SearchClick both fields point to one list, and srchBtnClick replaces accViewRows
        /// with a filtered copy. The delete in SaveClick removes the ID from both, which does no
        /// harm when they are the same list.
        /// </summary>
        private List<AccList> accViewRows = new List<AccList>();
        private List<AccList> allAccViewRows = new List<AccList>();


        private List<DGColumn> columns = new List<DGColumn>();

        private List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
        private List<M_PROCESS> procList = new List<M_PROCESS>();

        private List<M_STD_LIST> addrTypeList = new List<M_STD_LIST>();
        private List<M_STD_LIST> relTypeList = new List<M_STD_LIST>();
        private List<M_STD_LIST> occupList = new List<M_STD_LIST>();

        /// <summary>
        /// The status starts at View, so the area, city and state handlers change nothing until an
        /// add, edit or delete begins.
        /// </summary>
        private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };

        protected override void OnInitialized()
        {
            paging.PageName = "partymst";
            base.OnInitialized();
        }
        /// <summary>
        /// Fills the lookup lists, then takes the STD_ID of each party account type and keeps the
        /// IDs of accounts whose ACC_TYPE_IDs, split by StrSplit, share a value with those IDs.
        /// accTypes has to be loaded before aTypes is built from it.
        /// </summary>
        private async Task LoadData()
        {
            areas = await _dbCom.GetAreaList();
            cities = await _dbCom.GetCityList();
            states = await _dbCom.GetStateList();
            countries = await _dbCom.GetCountryList();
            accTypes = await _dbCom.GetStdList("ACC_AS", "", " AND GROUP_OF = 'PARTY'");
            accAmtTypes = await _dbCom.GetStdList("AMT_TYPE", "", "");
            accHeads = await _dbAcc.GetAccHeadList();

            byte[] aTypes = accTypes.Select(x => x.STD_ID).ToArray();

            dataItems = await _db.GetDataAsync<int>(@"SELECT M.ID FROM @YEAR.M_ACCOUNT M JOIN 
                @YEAR.M_ACC_TYPE AT ON M.ID = AT.ID WHERE EXISTS(SELECT 1 FROM @YEAR.StrSplit(AT.ACC_TYPE_IDs, ',') xA JOIN
                @YEAR.StrSplit('" + string.Join(',', aTypes) + "', ', ') xB ON xA.VALUE = xB.VALUE);");
        }
        /// <summary>
        /// Everything runs only on the first render. Each service gets the JS runtime before
        /// LoadData, so every query after it runs with the runtime already set.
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
                // Columns for the account list grid. Names sort ascending by default, and
                // OPEN_TYPE has no caption beyond a dot.
                columns.AddRange(new DGColumn[] {
                    new DGColumn(){Name="ACC_CODE", Width="80px", Caption=localizer["Code"],InputType=inputType.amount },
                    new DGColumn(){Name="ACC_NAME", Width="300px", Caption=localizer["Name"],SortDirection=SortDirection.Asending },
                    new DGColumn(){Name="MOBILE", Width="120px", CellAlignment = CellAlignment.Center, Caption=localizer["Mobile"] },
                    new DGColumn(){Name="USE_AS", Width="200px", Caption=localizer["Use As"]},
                    new DGColumn(){Name="ACC_HEAD", Width="200px", Caption=localizer["Type"]},
                    new DGColumn(){Name="CITY_NAME", Width="120px", CellAlignment = CellAlignment.Center, Caption=localizer["City"]},
                    new DGColumn(){Name="OPEN_AMT", Width="130px", InputType=inputType.amount, Format="N2", Caption=localizer["Opening"]},
                    new DGColumn(){Name="OPEN_TYPE", Width="30px", CellAlignment = CellAlignment.Center, Caption="." },
                });

                deptList = await _dbAcc.GetDepartmentList(0, "");
                // In SQL Server OBJECT_ID returns NULL when M_PROCESS is missing from the year
                // schema, and ISNULL turns that into 0. The Process column and its list are
                // therefore added only when the table exists.
                int nProcObjId = await _db.ExecScalerAsync<int>("SELECT ISNULL(OBJECT_ID('@YEAR.M_PROCESS'),0) as ID");
                processColumns.Add(new DGColumn
                {
                    Name = "DEPT_ID",
                    Width = "200px",
                    Caption = localizer["Department"],
                    InputType = inputType.Select,
                    RowValueField = "DEPT_ID",
                    DataSource = deptList,
                    ValueMember = "ID",
                    DisplayMember = "DEPARTMENT",
                });
                if (nProcObjId > 0)
                {
                    procList = await _dbAcc.GetProcesseList();
                    processColumns.Add(new DGColumn
                    {
                        Name = "PROC_ID",
                        Width = "200px",
                        Caption = localizer["Process"],
                        InputType = inputType.Select,
                        RowValueField = "PROC_ID",
                        DataSource = procList,
                        ValueMember = "ID",
                        DisplayMember = "PROCESS",
                    });
                }
                processColumns.Add(new DGColumn
                {
                    Name = "FROM_DATE",
                    Width = "150px",
                    Caption = localizer["From Date"],
                    InputType = inputType.Date,
                    Format = "dd-MMM-yyyy",
                    CellAlignment = CellAlignment.Center,
                });

                // These lists feed the address grid's Select column, as do the cities and states
                // read in LoadData, so LoadData has to run first.
                addrTypeList = await _dbCom.GetStdList("ADDR_TYPE", "", "");
                relTypeList = await _dbCom.GetStdList("RELATION_TYPE", "", "");
                occupList = await _dbCom.GetStdList("OCCUPATION", "", "");

                addrColumns.AddRange(new DGColumn[] {
                    new DGColumn { Name = "ADDR_TYPE_ID", Width = "120px", Caption = localizer["Type"], InputType = inputType.Select, Required = true, RowValueField = "ADDR_TYPE_ID", DataSource = addrTypeList, ValueMember = "STD_ID", DisplayMember = "STD_VALUE" },
                    new DGColumn { Name = "ADDR_1", Width = "200px", Caption = localizer["Address"] + " 1", Required = true },
                    new DGColumn { Name = "ADDR_2", Width = "200px", Caption = localizer["Address"] + " 2", Required = true },
                    new DGColumn { Name = "CITY_ID", Width = "120px", Caption = localizer["City"], Required = true, InputType = inputType.Select, RowValueField = "CITY_ID", DataSource = cities, ValueMember = "ID", DisplayMember = "CITY_NAME" },
                    new DGColumn { Name = "STATE_ID", Width = "120px", Caption = localizer["State"], InputType = inputType.Select, RowValueField = "STATE_ID", DataSource = states, ValueMember = "ID", DisplayMember = "STATE_NAME" },
                    new DGColumn { Name = "PINCODE", Width = "90px", CellAlignment = CellAlignment.Center, Caption = localizer["PinCode"] },
                });
                // With no party accounts nothing is read and the form keeps its empty M_ACCOUNT.
                // Otherwise the position is the count: 4 IDs give position 4, which PageChange
                // turns into dataItems[3].
                if (dataItems.Count > 0)
                {
                    await PageChange(new int[] { dataItems.Count, dataItems[dataItems.Count - 1] });
                }
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Starts an add. currRow keeps the record shown, because CancelClick reloads it by its ID,
        /// and then bindRow is reset. The new code is one above the highest ACC_CODE among party
        /// accounts, using the same type filter as LoadData. A highest code of 41 gives 42, and
        /// with no party accounts MAX returns NULL and the code is 1.
        /// </summary>
        private async void AddClick()
        {
            _db.CopyClassValue(currRow, bindRow);
            _db.CopyClassValue(bindRow, new M_ACCOUNT());
            // A new party starts with no Use As, empty detail grids and empty snapshots, so the
            // save inserts every row entered.
            aAccType = new(); procDet = new(); addrDet = new(); last_procDet = new(); last_addrDet = new();

            byte[] aTypes = accTypes.Select(x => x.STD_ID).ToArray();
            int? code = await _db.ExecScalerAsync<int?>(@"SELECT MAX(A.ACC_CODE) FROM @YEAR.[M_ACCOUNT] A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE EXISTS
                (SELECT 1 FROM @YEAR.StrSplit(AT.ACC_TYPE_IDs, ',') xA JOIN
                @YEAR.StrSplit('" + string.Join(',', aTypes) + "', ', ') xB ON xA.VALUE = xB.VALUE)");
            bindRow.ACC_CODE = (code ?? 0) + 1;
            StateHasChanged();
        }
        /// <summary>
        /// Takes currRow and the detail snapshots before any change, so SaveClick receives the
        /// values as read beside the edited ones and CancelClick can put them back.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue(currRow, bindRow);
            last_procDet = _db.CopyClass(procDet);
            last_addrDet = _db.CopyClass(addrDet);
        }
        /// <summary>
        /// Acts only while adding, editing or deleting, and only for an AREA_ID above 0. An area
        /// not in the list leaves CITY_ID as it is. Setting CITY_ID here does not call
        /// onCityChanged, so STATE_ID keeps its value until the city is changed.
        /// </summary>
        private void onAreaChanged() 
        {
            if (paging.PageStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Edit || paging.PageStatus == AEDVStatus.Delete)
            {
                if (bindRow.AREA_ID > 0)
                {
                    M_AREA? area = areas.Find(x => x.ID == bindRow.AREA_ID);
                    if(area != null) bindRow.CITY_ID = area.CITY_ID;
                    // The pincode is taken from an existing account in the same area. When none
                    // has one, the pincode typed stays.
                    bindRow.PINCODE = _db.ExecScaler<string?>($"SELECT TOP 1 PINCODE FROM @YEAR.M_ACCOUNT WHERE AREA_ID = {bindRow.AREA_ID} AND PINCODE IS NOT NULL ORDER BY 1 DESC") ?? bindRow.PINCODE;
                    StateHasChanged(); 
                }
            }
        }
        /// <summary>
        /// The next step of the same chain: the chosen city fills STATE_ID, under the same status
        /// and above-zero checks.
        /// </summary>
        private void onCityChanged()
        {
            if (paging.PageStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Edit || paging.PageStatus == AEDVStatus.Delete)
            {
                if (bindRow.CITY_ID > 0)
                {
                    M_CITY? city = cities.Find(x => x.ID == bindRow.CITY_ID);
                    if (city != null) bindRow.STATE_ID = city.STATE_ID;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// The last step of the chain: the chosen state fills COUNTRY_ID, and an unknown state
        /// leaves it as it is.
        /// </summary>
        private void onStateChanged()
        {
            if (paging.PageStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Edit || paging.PageStatus == AEDVStatus.Delete)
            {
                if (bindRow.STATE_ID > 0)
                {
                    M_STATE? state = states.Find(x => x.ID == bindRow.STATE_ID);
                    if (state != null) bindRow.COUNTRY_ID= state.COUNTRY_ID;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Checks the input, then writes the account, its type row, its addresses and its processes
        /// in one batch. The duplicate-name check leaves out deletes and the record itself (ID !=
        /// bindRow.ID), so an edit that keeps its name passes. On an add the ID is below 1 at this
        /// point, so every existing account is compared.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                loading = true;

                Dictionary<string, string> error = new Dictionary<string, string>();
                if (!bindRow.ACC_NAME.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
                {
                    int nFind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ACCOUNT WHERE ID != {bindRow.ID} AND ACC_NAME = {bindRow.ACC_NAME.toSql("C", true)}");
                    if (nFind > 0) error.Add("txtACC_NAME", localizer["{0} {1} already exist!", localizer["Name"], "'" + bindRow.ACC_NAME + "'"]);
                }

                // At least one Use As value is required for every status, including a delete.
                if (aAccType.Count < 1) error.Add("cmbACC_TYPE_ID", localizer["Use As"] + " is compulsory!");

                // paging.IsValid receives the custom errors, and the save goes ahead only when the
                // dictionary it returns is empty. The message list further down is built from
                // error, the dictionary passed in.
                Dictionary<string, string> err = paging.IsValid(error);
                if (err.Count == 0)
                {
                    bindRow.ACC_TYPE_IDs = string.Join(',', aAccType);
                    // Only a row without an ID gets a new one here. The ID is fetched just before
                    // writing and cast to short.
                    if (bindRow.ID < 1) bindRow.ID = (short)await _db.GetNewIDAsync("@YEAR.M_ACCOUNT", "ID", 1); //For Insert New Row;

                    if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                        // Detail rows entered during this add or edit have ACC_ID below 1 and take
                        // the account ID, so they link to a newly created account as well.
                        foreach (var row in addrDet) if (row.ACC_ID < 1) row.ACC_ID = bindRow.ID;
                        foreach (var row in procDet) if (row.ACC_ID < 1) row.ACC_ID = bindRow.ID;
                    }
                    // Beging opens the batch, AddSql queues the four statements and End runs them.
                    // End returns an error text, and an empty text means success. The same bindRow
                    // feeds both M_ACCOUNT and M_ACC_TYPE, since fields such as OPEN_AMT and
                    // ACC_TYPE_IDs are read from M_ACC_TYPE.
                    _db.Beging();
                    _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACCOUNT]", paging.PageLastStatus, bindRow, currRow));

                    _db.AddSql(_db.GetUpdateSql<M_ACCOUNT>("@YEAR.[M_ACC_TYPE]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql<M_ACC_ADDR>("@YEAR.[M_ACC_ADDR]", paging.PageLastStatus, addrDet, last_addrDet));
                    _db.AddSql(_db.GetUpdateSql<M_ACC_PROC>("@YEAR.[M_ACC_PROC]", paging.PageLastStatus, procDet, last_procDet));

                    var cErr = await _db.End();
                    if (cErr.isEmpty())
                    {
                        tSrv?.ShowSuccess(localizer["Party Entry"] + " " + localizer[paging.PageLastStatus + ""] + " " + localizer["Successfully..."]);
                        paging.PageStatus = AEDVStatus.View;
                        // dataItems changes only after a successful write: it grows on an add and
                        // shrinks on a delete, while an edit leaves it as it is.
                        if (paging.PageLastStatus == AEDVStatus.Add) dataItems.Add(bindRow.ID);
                        else if (paging.PageLastStatus == AEDVStatus.Delete)
                        {
                            dataItems.Remove(bindRow.ID);
                            // The deleted party leaves the search list too.
                            allAccViewRows.RemoveAll(x => x.ID == bindRow.ID);
                            accViewRows.RemoveAll(x => x.ID == bindRow.ID);
                        }
                    }
                    else
                    {
                        tSrv?.ShowError("Party: " + cErr);
                    }
                }
                else
                {
                    // Numbers each message on its own line, so two errors show as "1. ..." and "2.
                    // ...".
                    int nSr = 1;
                    string errMsgs = "";
                    foreach (var item in error)
                    {
                        errMsgs += (nSr++) + ". " + item.Value + Environment.NewLine;
                    }
                    tSrv?.ShowError(errMsgs);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                tSrv?.ShowError("Party: " + ex.Message);
                // The failure is logged with user 0. loading is reset and the form drawn again so
                // it does not stay busy.
                await _db.UpdateSqlAsync("INSERT INTO @YEAR.Z_ERROR_INFO (PAGE_INFO, ERR_INFO, USER_ID) VALUES('PartyMst', " + ex.Message.toSql("C", true) + ", 0);");
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// On an edit the detail lists are set back to the snapshot lists themselves rather than to
        /// new copies. On a delete nothing is restored and only the status goes back to View.
        /// </summary>
        private async Task CancelClick()
        {
            // An add reads the record shown before it (kept in currRow) again, with its details.
            if (paging.PageStatus == AEDVStatus.Add)
            {
                await PageChange([0, 0, currRow.ID]);
            }
            else if (paging.PageStatus == AEDVStatus.Edit)
            {
                _db.CopyClassValue(bindRow, currRow);
                procDet = last_procDet; addrDet = last_addrDet;
            }
            paging.PageStatus = AEDVStatus.View;
            StateHasChanged();
        }
        /// <summary>
        /// The name characters are read only while nameChars is empty, and the rows only while
        /// accViewRows is empty. A filter that matches nothing leaves accViewRows empty, so the
        /// next SearchClick reads the list again.
        /// </summary>
        private async void SearchClick()
        {
            AccTypes[] partyTypes = { AccTypes.CreditorDebtor };
            if (nameChars.Count < 1) nameChars = await _dbAcc.GetNameChars(partyTypes, "");
            if (accViewRows.Count < 1)
            {
                accViewRows = allAccViewRows = await _dbAcc.GetAccList(partyTypes, "", false);
                StateHasChanged();
            }
        }
        /// <summary>
        /// Only the first word counts, trimmed of spaces and non-breaking spaces. An empty value or
        /// "*" shows every row, and anything else keeps names starting with it under the default
        /// culture-sensitive, case-sensitive StartsWith. For example, "Ram Traders" keeps names
        /// that start with "Ram".
        /// </summary>
        private void srchBtnClick(string? cFltrVal)
        {
            if (allAccViewRows.Count > 0)
            {
                cFltrVal = cFltrVal?.Split(' ')[0].Trim(new char[] {' ', '\u00A0'});
                if (cFltrVal.isEmpty() || cFltrVal.Equals("*")) accViewRows = allAccViewRows;
                else accViewRows = allAccViewRows.FindAll(x => x.ACC_NAME.StartsWith(cFltrVal));
            }
        }
        /// <summary>
        /// A click without a row is ignored. Otherwise the account is read through PageChange's
        /// direct-ID form.
        /// </summary>
        private async Task onSearchRowClick(sRowEventArg e)
        {
            if (e.Row == null) return;
            await PageChange(new int[] { 0, 0, (e.Row as AccList).ID });
        }
        /// <summary>
        /// aPage comes in two forms. [position, ...] reads dataItems[position - 1], and [0, 0, id]
        /// reads that ID directly. So [3, x] reads dataItems[2] and [0, 0, 17] reads account 17.
        /// The LEFT JOIN keeps an account that has no M_ACC_TYPE row, and when no row is found
        /// bindRow gets an empty M_ACCOUNT.
        /// </summary>
        private async Task PageChange(int[] aPage)
        {
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2) nId = aPage[2]; 
            else { nId = dataItems[aPage[0] - 1]; }

            string sql = @"SELECT A.ID, A.ACC_CODE, A.PREFIX, A.ACC_NAME, A.ENG_NAME, A.ADDR_1, A.ADDR_2, A.AREA_ID, A.CITY_ID, A.STATE_ID, A.COUNTRY_ID, A.PINCODE, 
                A.PHONE_1, A.PHONE_2, A.FAX, A.EMAIL_ADDR, A.MOBILE_1, A.MOBILE_2, A.ACC_HEAD_ID, A.P_ACC_ID, A.REF_NAME, A.REF_MOBILE_1, 
                AT.OPEN_AMT, AT.OPEN_TYPE_ID, A.PAN_NO, A.TAN_NO, A.GST_NO, A.CST_NO, A.ADHAR_CARD, AT.ACC_TYPE_IDs, AT.DESIGNATION_ID, A.IS_BLACKLIST, A.IS_ACTIVE 
                FROM @YEAR.M_ACCOUNT A 
                LEFT JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID 
                " + $" WHERE A.ID = {nId}";
            var aRows = await _db.GetDataAsync<M_ACCOUNT>(sql);
            _db.CopyClassValue(bindRow, aRows != null && aRows.Count > 0 ? aRows[0] : new M_ACCOUNT());
            // The stored side (OPEN_TYPE_ID) stays; the amount is shown without its sign.
            bindRow.OPEN_AMT = Math.Abs(bindRow.OPEN_AMT);

            // A null or empty ACC_TYPE_IDs gives an empty list, and "2,4" gives [2, 4]. byte.Parse
            // throws on any part that is not a number from 0 to 255.
            string[] aType = (bindRow.ACC_TYPE_IDs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            aAccType = Array.ConvertAll(aType, s => byte.Parse(s)).ToList();
            // The detail rows are read by the same nId, so they always belong to the account just
            // loaded.
            procDet = await _db.GetDataAsync<M_ACC_PROC>($"SELECT AP.* FROM @YEAR.M_ACC_PROC AP WHERE AP.ACC_ID = {nId}");
            addrDet = await _db.GetDataAsync<M_ACC_ADDR>($"SELECT AA.* FROM @YEAR.M_ACC_ADDR AA WHERE AA.ACC_ID = {nId}");
            StateHasChanged();
        }
        /// <summary>
        /// Empties the lists the component holds when the page is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            dataItems.Clear();
            procDet.Clear();
            addrDet.Clear();
            last_procDet.Clear();
            last_addrDet.Clear();
            addrColumns.Clear();
            familyColumns.Clear();
            accViewRows.Clear();
            columns.Clear();
            deptList.Clear();
            procList.Clear();
            addrTypeList.Clear();
            relTypeList.Clear();
            occupList.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
