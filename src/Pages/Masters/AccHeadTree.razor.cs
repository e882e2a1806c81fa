/*
 * Shows active account heads as an expandable tree, filtered by the group picked in the "Head Of"
 * combo. After the first render the services get the JS runtime, the browser height sets the tree
 * height, and the combo list and the tree are loaded. Picking a group rebuilds the head-type
 * filter and rereads the hierarchy through a recursive query, and the tree is rebuilt from those
 * rows. The add, edit, delete and save handlers share EntryStatus, editRow and accHeadRow, so a
 * save acts on whichever handler ran last.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using valbemexBlazor;
using valbemexBlazor.Controls;
using Blazored.Toast.Services;
using Microsoft.Extensions.Localization;
using valbemexCommon.Resources;
using valbemexCommon.Model;
using belreTec.Model;

namespace belreTec.Pages.Masters
{
    [Route("/accheadtree")]
    public class AccHeadTree : ComponentBase
    {
        [Inject]
        private IJSRuntime _js { get; set; } = null;
        [Inject]
        private IToastService tSrv { get; set; } = null;
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; } = null;
        [Inject]
        private ICommon_Service _dbCom { get; set; } = null;
        [Inject]
        private IAccount_Services _dbAcc { get; set; } = null;
        [Inject]
        private ISqlDB _db { get; set; } = null;
        private List<string> formControls = new List<string>();
        private TreeNode Source { get; set; } = new TreeNode();
        /// <summary>
        /// Starts as one quoted empty literal, so the IN list in LoadData is well-formed before any
        /// group is chosen.
        /// </summary>
        private string hdType = "''";
        private byte acHeadOf = 0;
        private int CurrPage { get; set; }
        private M_ACC_HEAD accHeadRow = new M_ACC_HEAD();
        private M_ACC_HEAD editRow = new M_ACC_HEAD();
        private List<AccHeadList> accMainHeads = new List<AccHeadList>();
        private List<M_STD_LIST> aAcHeadOf = new List<M_STD_LIST>();
        private List<M_ACC_HEAD> dataItems = new List<M_ACC_HEAD>();
        private List<DGColumn> columns = new List<DGColumn>();
        private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 15 };
        private TreeNode SelectedNode { get; set; }
        private AEDVStatus EntryStatus = AEDVStatus.None;
        /// <summary>
        /// Defaults used until OnAfterRenderAsync reads the browser size.
        /// </summary>
        private int screenHeight = 450, screenWidth = 250;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // ফর্ম: হেড অফ কম্বো ও ট্রিভিউ
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", localizer["A/c. Head"].Value);
            builder.AddComponentParameter(2, "Width", "835px");
            builder.AddAttribute(3, "Pagination", (RenderFragment)(b => { }));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(5, "table");
                b.AddAttribute(6, "class", "p-1 m-2");
                b.OpenElement(7, "tr");
                b.OpenElement(8, "td");
                b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(9);
                b.AddComponentParameter(10, "Name", "cmbAC_HEAD_OF");
                b.AddComponentParameter(11, "DataSource", aAcHeadOf);
                b.AddComponentParameter(12, "FieldValue", "STD_ID");
                b.AddComponentParameter(13, "FieldText", localizer["STD_VALUE"].Value);
                b.AddComponentParameter(14, "Caption", localizer["Head Of"].Value);
                b.AddComponentParameter(15, "ItemChanged", EventCallback.Factory.Create<object>(this, new Func<object, Task>(HeadTypeChanged)));
                b.AddComponentParameter(16, "Style", "width:100px|width:280px");
                b.AddComponentParameter(17, "Value", acHeadOf);
                b.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<byte>(this, new Action<byte>(v => acHeadOf = v)));
                b.CloseComponent();
                b.CloseElement();
                b.CloseElement();
                b.OpenElement(20, "tr");
                b.OpenElement(21, "td");
                b.AddAttribute(22, "style", "vertical-align: top;align-items:start;");
                b.OpenComponent<ValbemexTreeView>(23);
                b.AddComponentParameter(24, "Source", Source);
                b.AddComponentParameter(25, "SelectedNode", SelectedNode);
                b.AddComponentParameter(26, "AfterNodeSelect", EventCallback.Factory.Create(this, new Action<object>(AfterNodeSelect)));
                // Read at render time, so the height measured after the first render takes effect
                // on the next render.
                b.AddComponentParameter(27, "Height", screenHeight.ToString() + "px");
                b.AddComponentParameter(28, "Width", "500px;");
                b.CloseComponent();
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            paging.PageName = "accheadmst";
            base.OnInitialized();
        }
        /// <summary>
        /// Roots are active heads with P_HEAD_ID 0 whose HEAD_TYPE is in hdType. Each child row
        /// copies its root's HEAD_TYPE and LINK_ID (the root ID), so ORDER BY LINK_ID, SORT_NO
        /// keeps each root's subtree together, ordered by SORT_NO. Only rows already in HD_TYPE can
        /// be joined as parents, so an inactive head drops its whole subtree.
        /// </summary>
        private async Task LoadData()
        {
            // HEAD_TYPE CTE ব্যবহার করে হায়ার্কি কোয়েরি
            string sql = @"WITH HD_TYPE (ID, HEAD_NAME, P_HEAD_ID, HEAD_TYPE, SORT_NO, LINK_ID) 
            AS 
            (
                SELECT H.ID, H.HEAD_NAME, H.P_HEAD_ID, H.HEAD_TYPE, H.SORT_NO, H.ID LINK_ID
                FROM @YEAR.M_ACC_HEAD H WHERE P_HEAD_ID = 0 AND IS_ACTIVE = 1
                AND H.HEAD_TYPE IN (" + hdType + @")
                UNION ALL
                SELECT H.ID, H.HEAD_NAME, H.P_HEAD_ID, PH.HEAD_TYPE, H.SORT_NO, PH.LINK_ID
                FROM @YEAR.M_ACC_HEAD H
                JOIN HD_TYPE PH ON H.P_HEAD_ID = PH.ID
                WHERE H.IS_ACTIVE = 1
            )
            SELECT * FROM HD_TYPE
            ORDER BY LINK_ID, SORT_NO";
            // On failure the method returns before clearing Source, so the old tree and dataItems
            // stay in place.
            try { dataItems = await _db.GetDataAsync<M_ACC_HEAD>(sql); }
            catch (Exception ex)
            {
                // A failed read keeps the tree as it stands and shows why.
                tSrv.ShowError("Acc.Head: " + ex.Message);
                return;
            }
            // Parent/Child information, TreeView control গঠন
            Source.Clear();
            Source.Expand = true;
            TreeNode? selectedNode = null;
            var aMain = dataItems.FindAll(x => x.P_HEAD_ID == 0);
            foreach (var item in aMain)
            {
                // Node values are the head IDs as text.
                TreeNode node = Source.Add(item.HEAD_NAME ?? "", item.ID.ToString());
                // The first root in query order becomes the selection.
                if (selectedNode == null) selectedNode = node;
                AddSubNode(node, item.ID);
            }
            SelectedNode = selectedNode;
            // Called directly because setting SelectedNode here does not raise the tree's own
            // select event.
            if (selectedNode != null)
                AfterNodeSelect(selectedNode);
            // A group with no active head shows an empty tree.
            StateHasChanged();
        }
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Each service gets the JS runtime before any of its calls below.
                await _db.SetJS(_js);
                await _dbCom.SetJS(_js);
                await _dbAcc.SetJS(_js);
                int[] aHW = await _js.InvokeAsync<int[]>("getBrowserDimension");
                // For example, a reported height of 900 gives a 700px tree.
                screenHeight = aHW[0] - 200;
                screenWidth = aHW[1] - 260;
                accMainHeads = await _dbAcc.GetAccHeadList();
                // Filled after the first render; the StateHasChanged at the end of LoadData
                // redraws the combo with this list.
                aAcHeadOf = await _dbCom.GetStdList("AC_HEAD_OF", "", ""); // Head Of
                // This first load uses the initial hdType, before any group has been picked.
                await LoadData();
            }

        }
        /// <summary>
        /// Depth-first recursion over the flat row list, with one scan of dataItems per node.
        /// Children keep their order in dataItems, which is SORT_NO order within a root.
        /// </summary>
        private void AddSubNode(TreeNode node, int ID)
        {
            // সাবনোড লোড
            var aSub = dataItems.Where(x => x.P_HEAD_ID == ID).ToList();
            foreach (var item in aSub)
            {
                TreeNode sNode = node.Add(item.HEAD_NAME ?? "", item.ID.ToString());
                AddSubNode(sNode, item.ID);
            }
        }
        /// <summary>
        /// The node argument is not read; any selection cancels a pending entry.
        /// </summary>
        private void AfterNodeSelect(object node)
        {
            EntryStatus = AEDVStatus.None;
            StateHasChanged();
        }
        private async Task HeadTypeChanged(object val)
        {
            // COMMON_USE holds comma-separated types. Quotes are doubled first, then each comma
            // closes and reopens a literal, so "A,B" becomes 'A','B'. Spaces stay inside the
            // literals, so "A, B" gives 'A',' B'. A value that is not an M_STD_LIST throws on the
            // cast.
            hdType = "'" + ((M_STD_LIST)val).COMMON_USE.Replace("'", "''").Replace(",", "','") + "'";
            await LoadData();
        }
        private void AddClick()
        {
            EntryStatus = AEDVStatus.Add;
            editRow= new M_ACC_HEAD();
        }
        private void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            accHeadRow = (M_ACC_HEAD)e.Row;
            if (accHeadRow != null)
                editRow = _db.CopyClass<M_ACC_HEAD>(accHeadRow);
        }
        private void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // Delete uses the row itself, and SaveData finds it again by ID.
            editRow = (M_ACC_HEAD)e.Row;
        }
        private void PageChange(int[] aPage)
        {
            CurrPage = aPage[0];
            StateHasChanged();
        }
        private async Task SaveData()
        {
            try
            {
                // Main head information MASTER ফাইল সংরক্ষণ
                if (EntryStatus == AEDVStatus.Add)
                    editRow.ID = (short)await _db.GetNewIDAsync("@YEAR.[M_ACC_HEAD]", "ID", 1);
                await _db.UpdateAutoAsync<M_ACC_HEAD>("@YEAR.[M_ACC_HEAD]", EntryStatus, editRow, accHeadRow);
                // ডাটা সোর্স তথ্য আপডেট
                if (EntryStatus == AEDVStatus.Add)
                    dataItems.Add(editRow);
                else if (EntryStatus == AEDVStatus.Edit)
                {
                    // The row is matched by ID rather than by reference, because editRow is a
                    // copy.
                    accHeadRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    if (accHeadRow != null)
                    {
                        int inx = dataItems.IndexOf(accHeadRow);
                        dataItems[inx] = editRow;
                    }
                }
                else if (EntryStatus == AEDVStatus.Delete)
                {
                    accHeadRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                    if (accHeadRow != null)
                        dataItems.Remove(accHeadRow);
                }
                // The status word comes from paging.PageLastStatus, not from EntryStatus.
                tSrv.ShowSuccess($"{localizer["Account Head"]} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                // Reached only when the save succeeds; on an error EntryStatus and editRow are
                // kept, so the same entry can be saved again.
                CloseModel();
            }
            catch (Exception ex)
            {
                tSrv.ShowError("Acc.Head: " + ex.Message);
            }
            // Runs on both success and failure, so the toast and the reset state are shown at
            // once.
            StateHasChanged();
        }
        private void CloseModel()
        {
            EntryStatus = AEDVStatus.None;
        }
    }
}
