/*
 * A Blazor page at /tarij shows a grid of per-account credit and debit amounts in three pairs:
 * opening, during the period, and closing. On first render it does four things: it reads the date
 * range through Common.GetValue with the S_DATE and E_DATE keys, sizes the grid from the browser
 * dimensions, loads the account heads for the filter combo, and defines the grid columns. LoadData
 * passes the chosen dates and head ID to a stored procedure, then fills in the closing pair on
 * each returned row. The load button and the view radio both call LoadData. The render tree reads
 * the fields directly, so every change must be followed by StateHasChanged to appear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using belreTec.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;

namespace belreTec.Pages.Reports;

[Route("/tarij")]
public class RptTarij : ComponentBase, IDisposable
{
    #region -------- Variables -----------
    List<DGColumn> detColumns = new ();
    List<M_TARIJ> detailRows = new();
    /// <summary>
    /// Labels for the view radio. viewValueChanged treats viewType 2 as grouped and any other value
    /// as ungrouped.
    /// </summary>
    List<string> viewTypes = new() { "X", "Group" };
    List<AccHeadList> accHeads = new ();
    /// <summary>
    /// The grid receives this same dictionary instance as GroupColumns. It holds one HEAD_NAME
    /// entry when grouped and none otherwise.
    /// </summary>
    Dictionary<string, string> aGroup = new Dictionary<string, string>();
    [Inject]
    IJSRuntime js { get; set; } = null!;
    [Inject]
    IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; } = null!;
    [Inject]
    IAccount_Services _dbAccLst { get; set; } = null!;
    [Inject]
    ICommon_Service _dbCmn { get; set; } = null!;
    [Inject]
    ISqlDB _db { get; set; } = null!;
    [Inject]
    IToastService tSrv { get; set; } = null!;

    string reportTitle { get; set; } = "";
    bool loading = false;   
    byte viewType = 1;
    /// <summary>
    /// Placeholder sizes, used until OnAfterRenderAsync replaces them with values from the browser.
    /// </summary>
    int screenHeight = 450, screenWidth = 250;
    /// <summary>
    /// Starts at 0 and is sent as ACC_HEAD_ID whenever no head has been picked yet.
    /// </summary>
    short nAccHeadId {get;set;}
    DateTime fromDate, toDate;
    string pageTitle { get; set; }
    #endregion

    #region --------- Layout ------------
    /// <summary>
    /// The markup is built in code. The sequence numbers are fixed literals so the renderer can
    /// match frames across renders, which means they must not be computed or reused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        // The report's load button runs the same LoadData that the view radio triggers.
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddAttribute(5, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(6, "table");
            filter.OpenElement(7, "tr");

            filter.OpenElement(8, "td");
            filter.OpenComponent<ValbemexCombo<short, AccHeadList>>(9);
            filter.AddComponentParameter(10, "Name", "cmbACC_HEAD_ID");
            filter.AddComponentParameter(11, "DataSource", accHeads);
            filter.AddComponentParameter(12, "FieldValue", "ID");
            filter.AddComponentParameter(13, "FieldText", "HEAD_NAME");
            filter.AddComponentParameter(14, "Caption", localizer["A/c Head"].Value);
            filter.AddComponentParameter(15, "Style", "width:90px|width:310px");
            filter.AddComponentParameter(16, "ItemChanged", EventCallback.Factory.Create<object>(this, accHeadChanged));
            filter.AddComponentParameter(17, "Value", nAccHeadId);
            // Two-way binding: the combo's ValueChanged callback only stores the selection, and
            // the stored value is read on the next LoadData.
            filter.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<short>(this, value => nAccHeadId = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(20, "td");
            filter.OpenComponent<ValbemexDate_From_To>(21);
            filter.AddComponentParameter(22, "Type", inputType.Date);
            filter.AddComponentParameter(23, "Name", "txtInftDate");
            filter.AddComponentParameter(24, "Caption", localizer["Date"].Value);
            filter.AddComponentParameter(25, "ToCaption", localizer["To"].Value);
            filter.AddComponentParameter(26, "Style", "width:90px|width:120px|width:40px|width:120px");
            filter.AddComponentParameter(27, "Value", fromDate);
            filter.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            filter.AddComponentParameter(29, "ToValue", toDate);
            filter.AddComponentParameter(30, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(32, "td");
            filter.OpenComponent<ValbemexRadioB>(33);
            filter.AddComponentParameter(34, "Name", "radVIEW");
            filter.AddComponentParameter(35, "Caption", localizer["View"].Value);
            filter.AddComponentParameter(36, "Values", viewTypes);
            // viewValueChanged ignores its selectedIndex argument and decides from the viewType
            // field, which the ValueChanged callback below sets.
            filter.AddComponentParameter(37, "ItemChanged", EventCallback.Factory.Create<byte>(this, viewValueChanged));
            filter.AddComponentParameter(38, "Style", "width:90px|width:250px");
            filter.AddComponentParameter(39, "Value", viewType);
            filter.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => viewType = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));
        builder.AddAttribute(41, "ReportArea", (RenderFragment)(report =>
        {
            report.OpenComponent<DataGridComponent<M_TARIJ>>(42);
            report.AddComponentParameter(43, "Name", "rptGrid");
            report.AddComponentParameter(44, "DataItems", detailRows);
            report.AddComponentParameter(45, "Columns", detColumns);
            // screenHeight is already reduced by the page chrome in OnAfterRenderAsync. For
            // example, a browser height of 900 gives a grid height of 630px.
            report.AddComponentParameter(46, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(47, "Width", "100%");
            report.AddComponentParameter(48, "Searching", false);
            report.AddComponentParameter(49, "FooterVisible", true);
            report.AddComponentParameter(50, "GroupColumns", aGroup);
            report.AddComponentParameter(51, "GVStatus", GridViewStatus.View);
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    #region --------- Events ------------
    /// <summary>
    /// JS interop is only usable after the first render, so all setup runs here rather than in
    /// OnInitialized.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Tarij"];
            fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
            toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime(); 
            // Caps the end date at today. For example, if E_DATE is later than today, the report
            // ends today.
            if(toDate > DateTime.Now.Date)
                toDate = DateTime.Now.Date;
            loading = true;
            // getBrowserDimension returns height first and width second. The offsets leave room
            // for the surrounding layout.
            int[] aHW = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = aHW[0]-270;
            screenWidth = aHW[1]-20;

            accHeads = await _dbAccLst.GetAccHeadList();

           
            // Each amount caption joins two localized words with "|", for example Credit and
            // Opening.
            detColumns.AddRange([
                new DGColumn { Name = "ACC_CODE" ,Width = "70px", Caption =localizer["Code"], CellAlignment = CellAlignment.MiddleRight },
                new DGColumn { Name = "ACC_NAME" ,Width = "300px", Caption =localizer["Particulars"], CellAlignment = CellAlignment.MiddleLeft  },
                new DGColumn { Name = "OP_CR_AMT", Width = "140px", Caption = localizer["Credit"] + "|" + localizer["Opening"] , CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="Sum" },
                new DGColumn { Name = "OP_DR_AMT", Width = "140px", Caption = localizer["Debit"] + "|" + localizer["Opening"] , CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="Sum" },
                new DGColumn { Name = "CR_AMT", Width = "140px", Caption = localizer["Credit"] + "|" + localizer["During Year"] , CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="SUM" },
                new DGColumn { Name = "DR_AMT", Width = "140px", Caption = localizer["Debit"] + "|" + localizer["During Year"] , CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="SUM" },
                new DGColumn { Name = "CUR_CR_AMT", Width = "140px", Caption = localizer["Credit"] + "|" + localizer["Closing"], CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="Sum" },
                new DGColumn { Name = "CUR_DR_AMT", Width = "140px", Caption = localizer["Debit"] + "|" + localizer["Closing"], CellAlignment = CellAlignment.MiddleCenter, InputType = inputType.NumDec2, Format = "N2" ,FooterText="Sum" }
                            ]);

            loading = false;
            // OnAfterRenderAsync does not trigger a re-render by itself. Without this call the
            // title, combo list and columns would stay empty.
            StateHasChanged();
        }
    }
    /// <summary>
    /// Clears any previous grouping before applying the new one, so switching back to view 1
    /// removes the HEAD_NAME group. It then reloads the rows.
    /// </summary>
    async Task viewValueChanged(byte selectedIndex)
    {            
        aGroup.Clear();
        if (viewType == 2)
        {
            aGroup.Add("HEAD_NAME", "HEAD_NAME");
        }
        await LoadData();
    }
    /// <summary>
    /// Does nothing. The chosen head reaches LoadData only through nAccHeadId.
    /// </summary>
    void accHeadChanged(object row) { }
    /// <summary>
    /// The callers await the load. A failed query or session lookup is shown as an error and ends
    /// the loading state.
    /// </summary>
    private async Task LoadData()
    {
        try
        {
            loading = true;
            detailRows.Clear();
            // Builds the title as the CMP_NAME value and "|", followed by the report title and the
            // date range.
            pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
            pageTitle += $"{reportTitle} - ( {fromDate.toStrDate()}  {localizer["To"]}  {toDate.toStrDate()} )";
            // Renders once before the query so the loading state and the emptied grid show while
            // the stored procedure runs.
            StateHasChanged();
            // Dates are sent as yyyy-MM-dd strings. The result replaces the detailRows list
            // reference, and the grid picks up the new list on the next render.
            detailRows = await _db.GetDataAsync<M_TARIJ>("@YEAR.GET_TARIJ",new{ FROM_DATE = fromDate.ToString("yyyy-MM-dd"),TO_DATE=toDate.ToString("yyyy-MM-dd"),ACC_HEAD_ID=nAccHeadId } , CommandType.StoredProcedure);
            for(int i = 0; i<detailRows.Count; i++)
            {
                // The net balance is total debits minus total credits. For example, OP_DR 100 plus
                // DR 50, minus OP_CR 30 plus CR 200, gives -80. That yields CUR_CR 80 and CUR_DR
                // 0.
                decimal nAmt = detailRows[i].OP_DR_AMT + detailRows[i].DR_AMT - (detailRows[i].OP_CR_AMT + detailRows[i].CR_AMT);  
                // A zero balance takes this branch and leaves both closing amounts at 0.
                if(nAmt<=0)    
                {
                    detailRows[i].CUR_CR_AMT = Math.Abs(nAmt);
                    detailRows[i].CUR_DR_AMT = 0;
                }else{
                    detailRows[i].CUR_CR_AMT = 0;
                    detailRows[i].CUR_DR_AMT = nAmt;
                }
            }
            loading = false;
        }
        catch (Exception ex)
        {
            // On failure the grid stays empty, because the rows were already cleared before the
            // query.
            loading = false;
            tSrv.ShowError(ex.Message);
        }
        // Runs on both success and failure, so the final rows or the cleared loading state are
        // rendered.
        StateHasChanged();
    }
    #endregion

    /// <summary>
    /// Empties the lists and the grouping dictionary that the page owns when the component is
    /// removed.
    /// </summary>
    void IDisposable.Dispose()
    {
        detColumns.Clear();
        detailRows.Clear();
        accHeads.Clear();
        aGroup.Clear();
        GC.SuppressFinalize(this);
    }

}
