/*
 * Runs a Blazor page for adding, editing and deleting book accounts, which are account records
 * whose comma-separated type IDs share at least one ID with the standard "ACC_AS" entries of group
 * BOOK. After the first render, the page gives the JS runtime to its data services, loads the
 * lookup lists and the ordered book IDs, then shows the last of those IDs through PageChange.
 * PageChange reads one record into bindRow and splits its type IDs into aAccType for the Use As
 * combo. Add and Edit copy the shown record into currRow first; SaveClick writes both tables in
 * one batch, and CancelClick restores the shown record from currRow.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using System.Data;
using static valbemexBlazor.Controls.AllExtension;

namespace belreTec.Pages.Masters;
[Route("/bookmst")]
public partial class BookMst : ComponentBase, IDisposable
{
  #region : Custom Codes - Related with Initialization, Event, Authorized etc..          :
  [Inject]
  private IToastService tSrv { get; set; } = null!;

  [Inject]
  private IJSRuntime _js { get; set; } = null!;

  [Inject]
  private IStringLocalizer<Resource> localizer { get; set; } = null!;

  [Inject]
  private ICommon_Service _dbCom { get; set; } = null!;

  [Inject]
  private IAccount_Services _dbAcc { get; set; } = null!;

  [Inject]
  private ISqlDB _db { get; set; } = null!;

  #endregion Custom Codes - Related with Initialization, Event, Authorized etc..       :
  #region : Local Variables                                                             :
  private bool loading = true;
  private List<byte> aAccType = new();
  private List<AccHeadList> accHeads = new();
  private List<M_STD_LIST> accTypes = new();
  private List<M_STD_LIST> accAmtTypes = new();
  private M_ACCOUNT currRow = new();
  /// <summary>
  /// bindRow is the record bound to the form, and currRow is its copy taken at Add or Edit; the
  /// copy is passed to GetUpdateSql and used by CancelClick.
  /// </summary>
  private M_ACCOUNT bindRow = new();
  /// <summary>
  /// Holds the book account IDs in pager order; pager position n, counted from 1, reads dataItems[n
  /// - 1].
  /// </summary>
  private List<int> dataItems = new();
  private List<string> nameChars = new();
  private List<AccList> accViewRows= new();
  private List<AccList> allAccViewRows = new();
  private List<DGColumn> columns = new();
  /// <summary>
  /// PageSize is 1, so each pager page is a single account.
  /// </summary>
  private DGPaging paging = new DGPaging { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
  #endregion
  #region : Init,AfterRender & Local                                                    :

  protected override void OnInitialized()
  {
    paging.PageName = "bookmst";
    base.OnInitialized();
  }
  private async Task LoadData()
  {
    accTypes = await _dbCom.GetStdList("ACC_AS", "", " AND GROUP_OF = 'BOOK'");
    accHeads = await _dbAcc.GetAccHeadList();
    accAmtTypes = await _dbCom.GetStdList("AMT_TYPE");
    var aTypes = accTypes.Select(x => x.STD_ID).ToArray();
    // Builds the book ID list by joining the BOOK type IDs into the SQL text and keeping each
    // account whose ACC_TYPE_IDs contains any of them.
    dataItems = await _db.GetDataAsync<int>($"SELECT M.ID FROM @YEAR.M_ACCOUNT M JOIN @YEAR.M_ACC_TYPE AT ON M.ID = AT.ID WHERE EXISTS(SELECT 1 FROM @YEAR.StrSplit(AT.ACC_TYPE_IDs, ',') xA JOIN @YEAR.StrSplit('{string.Join(',', aTypes)}', ', ') xB ON xA.VALUE = xB.VALUE);");
  }

  protected async override Task OnAfterRenderAsync(bool firstRender)
  {
    // Runs the loading once, after the first render, because JS interop is only available once the
    // component has rendered.
    if (firstRender)
    {
      loading = true;
      await _db.SetJS(_js);
      await _dbCom.SetJS(_js);
      await _dbAcc.SetJS(_js);

      await LoadData();
      columns.AddRange(new DGColumn[]{
        new() { Name = "ACC_CODE", Width = "80px", Caption = localizer["Code"], InputType = inputType.Integer },
        new() { Name = "ACC_NAME", Width = "300px", Caption = localizer["Name"], SortDirection = SortDirection.Ascending },
        new() { Name = "USE_AS", Width = "200px", Caption = localizer["Use As"] },
        new() { Name = "ACC_HEAD", Width = "200px", Caption = localizer["Type"]},
      });

      // Opens the last book by passing its 1-based position; with three IDs, position 3 reads
      // dataItems[2].
      if (dataItems.Count > 0)
      {
        PageChange(new int[] { dataItems.Count, dataItems[dataItems.Count-1] });
      }

      loading = false;
      // The UI does not re-render on its own after OnAfterRenderAsync, so this call shows the
      // loaded columns and record.
      StateHasChanged();
    }
  }



  private async void AddClick()
  {
    // Copies the record on view into currRow so that CancelClick can reload it, then clears the
    // form.
    _db.CopyClassValue(currRow, bindRow);
    _db.CopyClassValue(bindRow, new M_ACCOUNT());
    aAccType = new();
    var aTypes = accTypes.Select(x => x.STD_ID).ToArray();
    var code = await _db.ExecScalerAsync<int?>($"SELECT MAX(A.ACC_CODE) FROM @YEAR.[M_ACCOUNT] A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID WHERE EXISTS(SELECT 1 FROM @YEAR.StrSplit(AT.ACC_TYPE_IDs, ',') xA JOIN @YEAR.StrSplit('{string.Join(',', aTypes)}', ', ') xB ON xA.VALUE = xB.VALUE)");
    // The new code is one above the highest ACC_CODE among accounts that carry a book type.
    bindRow.ACC_CODE = code.toInteger() + 1;
    StateHasChanged();
  }
  private void EditClick()
  {
    _db.CopyClassValue(currRow, bindRow);
  }
  private void accHeadChanged(object row)
  {
    if (row == null) return;
    StateHasChanged();
  }
  private async void SaveClick()
  {
    try
    {
      loading = true;
      Dictionary<string, string> error = new();
      // The duplicate-name check is skipped for a delete and for an empty name; a match on another
      // ID with the same name adds an error under the control key txtACC_NAME.
      if (!bindRow.ACC_NAME.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
      {
        var nFind = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ACCOUNT WHERE ID != {bindRow.ID} AND ACC_NAME = {bindRow.ACC_NAME.toSql("C",true)}");
        if (nFind > 0) error.Add("txtACC_NAME", localizer["{0} {1} already exist!", localizer["Name"], $"'{bindRow.ACC_NAME}'"]);
      }
      if (aAccType.Count<1) error.Add("cmbACC_TYPE_ID", localizer["Use As"] + " is compulsory!");
      var err = paging.IsValid(error);
      if (err.Count == 0)
      {
        bindRow.ACC_TYPE_IDs = string.Join(',', aAccType);
        // Only a new record, whose ID is below 1, gets a fresh ID, cast to short.
        if (bindRow.ID < 1) bindRow.ID = (short)await _db.GetNewIDAsync("@YEAR.M_ACCOUNT");
        // Both table statements go into one batch; End returns an empty string on success and an
        // error text otherwise.
        _db.Beging();
        _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ACCOUNT]", paging.PageLastStatus, bindRow, currRow));
        _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ACC_TYPE]", paging.PageLastStatus, bindRow, currRow));
        var cErr = await _db.End();
        if (cErr.isEmpty())
        {
          // Keeps the pager's ID list in step with the table, as AccMst does.
          if (paging.PageLastStatus == AEDVStatus.Add) dataItems.Add(bindRow.ID);
          else if (paging.PageLastStatus == AEDVStatus.Delete) dataItems.Remove(bindRow.ID);
          tSrv.ShowSuccess(localizer["Book Entry"] + " " + localizer[$"{paging.PageLastStatus}"] + " " + localizer["Successfully..."]); paging.PageStatus = AEDVStatus.View;
        }
        else { tSrv.ShowError("Book: "+ cErr); }
      }
      else
      {
        var nSr = 1;
        var errMsgs = "";
        // Numbers the messages on separate lines, e.g. "1. Name 'Cash' already exist!" then "2.
        // Use As is compulsory!".
        foreach (var item in error) { errMsgs += nSr++ + ". " + item.Value + Environment.NewLine; }
        tSrv.ShowError(errMsgs);
      }
      loading = false;
      StateHasChanged();
    }
    catch (Exception ex)
    {
      tSrv.ShowError("Book: " + ex.Message);
      // Logs the exception text into Z_ERROR_INFO with page BookMst and user ID 0.
      await _db.UpdateSqlAsync($"INSERT INTO @YEAR.Z_ERROR_INFO (PAGE_INFO, ERR_INFO, USER_ID) VALUES('BookMst', {ex.Message.toSql("C", true)}, 0);");
      loading = false;
      StateHasChanged();
    }
  }
  private void CancelClick()
  {
    // An add reads the record shown before it (kept in currRow) again, with its Use As, while an
    // edit copies currRow back into bindRow.
    if (paging.PageStatus == AEDVStatus.Add) { PageChange(new int[] { 0, 0, currRow.ID }); }
    else if (paging.PageStatus == AEDVStatus.Edit) { _db.CopyClassValue(bindRow, currRow); }
    paging.PageStatus = AEDVStatus.View;
    StateHasChanged();
  }
  private async void SearchClick()
  {
    // Casts each BOOK standard ID to the AccTypes enum for the search service calls.
    AccTypes[] bookTypes = accTypes.Select(x => (AccTypes)x.STD_ID).ToArray();

    if (nameChars.Count < 1) nameChars = await _dbAcc.GetNameChars(bookTypes);
    if (accViewRows.Count < 1)
    {
      // Both lists start as the same instance; srchBtnClick later points accViewRows at filtered
      // copies while allAccViewRows keeps the full list.
      accViewRows = allAccViewRows = await _dbAcc.GetAccList(bookTypes);
      StateHasChanged();
    }
  }
  private void srchBtnClick(string cFltrVal)
  {
    if (allAccViewRows.Count > 0)
    {
      // Keeps only the first word and trims spaces and non-breaking spaces, so "Cash book" filters
      // on names that start with "Cash", case-sensitively.
      cFltrVal = cFltrVal.Split(' ')[0].Trim([' ', '\u00A0']);
      if (cFltrVal.isEmpty() || cFltrVal.Equals("*")) accViewRows = allAccViewRows;
      else accViewRows = allAccViewRows.FindAll(x => x.ACC_NAME.StartsWith(cFltrVal));
    }
  }
  private void onSearchRowClick(sRowEventArg e)
  {
    if (e.Row == null) return;
    // Position 0 with a third element tells PageChange to load that ID directly.
    PageChange(new int[] { 0, 0, ((AccList)e.Row).ID});
  }

  private async void PageChange(int[] aPage)
  {
    int nId = 0;
    // aPage is either a 1-based pager position in aPage[0], or 0 followed by an ID at index 2.
    if (aPage[0] == 0 && aPage.Length>2) nId = aPage[2];
    else nId= dataItems[aPage[0] - 1];

    // The LEFT JOIN still returns an account that has no M_ACC_TYPE row, with its type columns
    // empty.
    var sql = "SELECT A.ID, A.ACC_CODE, A.PREFIX, A.ACC_NAME, A.ENG_NAME, A.ACC_HEAD_ID, A.P_ACC_ID, "
            + " AT.OPEN_AMT, AT.OPEN_TYPE_ID, AT.ACC_TYPE_IDs, A.IS_ACTIVE "
            + " FROM @YEAR.M_ACCOUNT A "
            + " LEFT JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID "
            + $" WHERE A.ID = {nId}";
    var aRows = await _db.GetDataAsync<M_ACCOUNT>(sql);
    // A missing row leaves bindRow holding the values of a new, empty M_ACCOUNT.
    _db.CopyClassValue(bindRow,(aRows != null && aRows.Count > 0) ? aRows[0] : new M_ACCOUNT());
    // ACC_TYPE_IDs is stored as comma-separated byte IDs, e.g. "1,3" becomes [1, 3] for the
    // multiselect combo; byte.Parse throws on any part that is not a number from 0 to 255. A
    // record with no type row, or none found, has an empty list.
    var aType = (bindRow.ACC_TYPE_IDs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    aAccType = Array.ConvertAll(aType, s => byte.Parse(s)).ToList();

    StateHasChanged();
  }
  #endregion
  #region : Overrides Methods                                                            :
  /// <summary>
  /// Clears the lists held by the page when the component is disposed.
  /// </summary>
  void IDisposable.Dispose()
  {
    dataItems.Clear();
    accViewRows.Clear();
    columns.Clear();

    GC.SuppressFinalize(this);
  }
  #endregion
}
