// The heads, department and process masters as a user works them. Rows made here are named or coded 'Zdp'/'Zhd'
// (fixtures and the manager account have IDs -8501 .. -8525) and are removed after each test.
using AngleSharp.Dom;
using belreTec.Pages.Masters;
using belreTec.Shared;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using valbemexBlazor;
using Xunit;

namespace belreTec.Tests;

public class MasterHeadTests : IAsyncLifetime
{
    /// <summary>
    /// Each test gets a new instance of this class, so the context and its services are fresh for
    /// every test and torn down in DisposeAsync.
    /// </summary>
    private readonly BunitContext ctx = TestDb.NewContext();
    private ISqlDB db;

    public async Task InitializeAsync()
    {
        // SetJS is awaited here, before any test body or cleanup runs queries through db.
        db = ctx.Services.GetRequiredService<ISqlDB>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
    }

    public async Task DisposeAsync()
    {
        // Cleanup goes by name, code and ID patterns rather than by what a test managed to create,
        // so rows left by a test that failed partway are removed too. 'Zdp%' covers the
        // ZdpF1..ZdpF15 fixtures as well as ZdpP and ZdpD. 'Zhd %' covers every head named in the
        // head tests, and STD_CODE 'Zhd' covers the extra tree group. The statements run one at a
        // time, in the order listed.
        foreach (string cSql in new[] {
                     "DELETE FROM @YEAR.M_ACC_HEAD WHERE HEAD_NAME LIKE 'Zhd %'",
                     "DELETE FROM @YEAR.M_STD_LIST WHERE LIST_NAME = 'AC_HEAD_OF' AND STD_CODE = 'Zhd'",
                     "DELETE FROM @YEAR.M_PROCESS WHERE CODE LIKE 'Zdp%'",
                     "DELETE FROM @YEAR.M_DEPARTMENT WHERE CODE LIKE 'Zdp%'",
                     "DELETE FROM @YEAR.M_ACC_TYPE WHERE ID = -8501",
                     "DELETE FROM @YEAR.M_ACCOUNT WHERE ID = -8501" })
            await db.UpdateSqlAsync(cSql);
        // Disposed last, after the deletes that still use the db resolved from it.
        ctx.Dispose();
    }

    /// <summary>
    /// Retries check until it passes; after 10 seconds the last failure is thrown.
    /// </summary>
    private static void Wait(IRenderedComponent<MainLayout> cut, Action check) => cut.WaitForAssertion(check, TimeSpan.FromSeconds(10));

    /// <summary>Opens the page and waits for its grid rows.</summary>
    private IRenderedComponent<MainLayout> Open<TPage>() where TPage : IComponent
    {
        // Open needs at least one grid row. On a page whose grid stays empty, it fails after 10
        // seconds.
        var cut = ctx.RenderPage<TPage>();
        Wait(cut, () => Assert.NotEmpty(cut.FindAll("tr.dg-row")));
        return cut;
    }

    // Clicks and typing wait for the page's handler to finish.
    private static Task Click(IRenderedComponent<MainLayout> cut, string selector) => cut.Find(selector).ClickAsync(new MouseEventArgs());

    /// <summary>
    /// Selects get their value through this same change event, so Pick uses Type rather than a
    /// separate helper.
    /// </summary>
    private static Task Type(IRenderedComponent<MainLayout> cut, string selector, string text) => cut.Find(selector).ChangeAsync(new ChangeEventArgs { Value = text });

    /// <summary>Walks the pager from page 1 to the grid row whose cell col holds text; null when none.</summary>
    private static async Task<IElement> Row(IRenderedComponent<MainLayout> cut, string text, int col = 1)
    {
        // When .pg-first is disabled, the grid is already on page 1 and no click is needed.
        if (!cut.Find(".pg-first").HasAttribute("disabled")) await Click(cut, ".pg-first");
        while (true)
        {
            // Matches the trimmed cell text exactly and takes only the first match on the page.
            // Col is zero-based, so the default 1 is the second cell.
            IElement row = cut.FindAll("tr.dg-row").FirstOrDefault(r => Cell(r, col) == text);
            // A disabled .pg-next marks the last page. When no row matched by then, the result is
            // null.
            if (row != null || cut.Find(".pg-next").HasAttribute("disabled")) return row;
            await Click(cut, ".pg-next");
        }
    }

    /// <summary>
    /// When Row finds nothing, the awaited null has no QuerySelector, and the call fails with a
    /// NullReferenceException.
    /// </summary>
    private static async Task RowClick(IRenderedComponent<MainLayout> cut, string text, string button, int col = 1) =>
        await (await Row(cut, text, col)).QuerySelector(button).ClickAsync(new MouseEventArgs());

    private static string Cell(IElement row, int n) => row.QuerySelectorAll("td")[n].TextContent.Trim();

    /// <summary>
    /// Finds the option by its exact text and sends that option's value attribute. First throws
    /// when no option text matches.
    /// </summary>
    private static Task Pick(IRenderedComponent<MainLayout> cut, string select, string text) =>
        Type(cut, select, cut.FindAll(select + " option").First(o => o.TextContent == text).GetAttribute("value"));

    /// <summary>Deletes the row through its dialog; it is gone from the grid then.</summary>
    private static async Task Delete(IRenderedComponent<MainLayout> cut, string text, int col = 1)
    {
        // #btnSave confirms the delete dialog. The closing Row walks every page again from page 1
        // to prove the row is gone.
        await RowClick(cut, text, ".dg-delete", col);
        await Click(cut, "#btnSave");
        Assert.Null(await Row(cut, text, col));
    }

    [Fact]
    public async Task ProcessAddsEditsDeletesAndPages()
    {
        // generate_series gives G = 1..15, so the IDs run from -8511 down to -8525, with codes
        // ZdpF1..ZdpF15 and names 'Zdp Fixture 1'..'Zdp Fixture 15'. The pager checks below rely
        // on these rows filling more than one page.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_PROCESS (ID, CODE, PROCESS) SELECT -8510 - G, 'ZdpF' || G, 'Zdp Fixture ' || G FROM generate_series(1, 15) G");
        // The new process takes an ID above 255.
        await db.UpdateSqlAsync("ALTER TABLE @YEAR.M_PROCESS ALTER COLUMN ID RESTART WITH 300");
        var cut = Open<ProcessMst>();
        // The first row's whole text is kept, so a different first row after .pg-next shows that
        // the page really changed.
        string first = cut.Find("tr.dg-row").TextContent;
        await Click(cut, ".pg-next");
        Assert.Equal("2", cut.Find("input.pg-no").GetAttribute("value"));
        Assert.NotEqual(first, cut.Find("tr.dg-row").TextContent);

        await Click(cut, ".dg-add");
        await Type(cut, "#txtCode", "ZdpP");
        await Type(cut, "#txtName", "Zdp Polishing");
        await Pick(cut, "#cmbParent", "Zdp Fixture 1");
        // The charge fields are found by their name attribute rather than by an id.
        await cut.Find("input[name=numChargeIn]").ChangeAsync(new ChangeEventArgs { Value = "2.50" });
        await cut.Find("input[name=numChargeOut]").ChangeAsync(new ChangeEventArgs { Value = "3" });
        await Click(cut, "#btnSave");
        // After the save, the row shows 3 at cell index 3 and the parent's name, not its ID, at
        // index 4. Each Row call walks the pager from page 1 again.
        Assert.Equal(("3", "Zdp Fixture 1"), (Cell(await Row(cut, "Zdp Polishing"), 3), Cell(await Row(cut, "Zdp Polishing"), 4)));
        // The new row carries its own ID, so an edit in the same session reaches it; the Parent list offers it.
        await RowClick(cut, "Zdp Polishing", ".dg-edit");
        Assert.Contains(cut.FindAll("#cmbParent option"), o => o.TextContent == "Zdp Polishing");
        await Type(cut, "#txtName", "Zdp Buffing");
        await Click(cut, "#btnSave");

        // A fresh render reads the rows again, so the rename and the unchanged code ZdpP are
        // checked as stored values rather than as the form's own copy.
        cut = Open<ProcessMst>();
        Assert.Equal("ZdpP", Cell(await Row(cut, "Zdp Buffing"), 0));
        await Delete(cut, "Zdp Buffing");
        // Open still needs some row in the grid, which the other process rows supply once ZdpP is
        // gone.
        Assert.Null(await Row(Open<ProcessMst>(), "Zdp Buffing"));
    }

    [Fact]
    public async Task DepartmentRefusesEmptyNameAndDuplicateCodeAndKeepsItsRows()
    {
        // Same ID scheme as the process fixtures: -8511..-8525, codes ZdpF1..ZdpF15.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_DEPARTMENT (ID, CODE, DEPARTMENT) SELECT -8510 - G, 'ZdpF' || G, 'Zdp Fixture ' || G FROM generate_series(1, 15) G");
        // The account and its M_ACC_TYPE row below, both with ID -8501, give the 'Zdp Manager'
        // that is later picked by name from #cmbMANAGER_ID.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACCOUNT (ID, ACC_CODE, ACC_NAME, ACC_HEAD_ID) VALUES (-8501, -8501, 'Zdp Manager', 9)");
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACC_TYPE (ID, ACC_TYPE_IDs, DESIGNATION_ID) VALUES (-8501, '6', 1)");
        var cut = Open<DepartmentMst>();
        await Click(cut, ".pg-last");
        // Reaching a page other than 1 via .pg-last shows that the fixtures spread the grid over
        // several pages.
        Assert.NotEqual("1", cut.Find("input.pg-no").GetAttribute("value"));

        await Click(cut, ".dg-add");
        await Type(cut, "#txtCode", "ZdpD");
        // A save with a code but no name brings the numbered message, and the form stays open for
        // the typing that follows.
        await Click(cut, "#btnSave");
        Wait(cut, () => Assert.Contains("1. Department is required!!", cut.Markup));
        await Type(cut, "#txtName", "Zdp Cutting");
        await Pick(cut, "#cmbDEPT_TYPE_ID", "Production");
        await Pick(cut, "#cmbMANAGER_ID", "Zdp Manager");
        await Click(cut, "#btnSave");
        Wait(cut, () => Assert.Contains("Department Add Successfully...", cut.Markup));
        // Cells 2 and 3 show the department type and the manager by name, not by ID.
        Assert.Equal(("Production", "Zdp Manager"), (Cell(await Row(cut, "Zdp Cutting"), 2), Cell(await Row(cut, "Zdp Cutting"), 3)));

        await Click(cut, ".dg-add");
        // The code ZdpD, already saved above, is reused to draw the duplicate message. #btnCancel
        // then closes the form without a second row.
        await Type(cut, "#txtCode", "ZdpD");
        await Type(cut, "#txtName", "Zdp Other");
        await Click(cut, "#btnSave");
        Wait(cut, () => Assert.Contains("1. Code 'ZdpD' already exists!", cut.Markup));
        await Click(cut, "#btnCancel");

        await RowClick(cut, "Zdp Cutting", ".dg-edit");
        await Type(cut, "#txtName", "Zdp Sewing");
        await Click(cut, "#btnSave");

        cut = Open<DepartmentMst>();
        IElement row = await Row(cut, "Zdp Sewing");
        // The Manager column shows the manager's name after a reload too.
        Assert.Equal(("ZdpD", "Production", "Zdp Manager"), (Cell(row, 0), Cell(row, 2), Cell(row, 3)));
        await Delete(cut, "Zdp Sewing");
        Assert.Null(await Row(Open<DepartmentMst>(), "Zdp Sewing"));
    }

    [Fact]
    public async Task HeadAddedUnderAParentShowsInTheGridAndUnderItInTheTree()
    {
        var cut = Open<AccHeadMst>();
        // Head names sit in cell 0 here, so every Row and Delete call on this grid passes col 0,
        // and the parent's name is in cell 1.
        await Click(cut, ".dg-add");
        await Type(cut, "#txtAccHeadName", "Zhd Petty Cash");
        await Pick(cut, "#cmbPHeadID", "Current Assets");
        await Type(cut, "#ChkAccHeaSortNo", "5");
        await Click(cut, "#btnSave");
        Wait(cut, () => Assert.Contains("Account Head Add Successfully...", cut.Markup));
        Assert.Equal("Current Assets", Cell(await Row(cut, "Zhd Petty Cash", 0), 1));
        await RowClick(cut, "Zhd Petty Cash", ".dg-edit", 0);
        // The edit form's Parent list already holds the head just added, which is the one being
        // edited.
        Assert.Contains(cut.FindAll("#cmbPHeadID option"), o => o.TextContent == "Zhd Petty Cash");
        await Type(cut, "#txtAccHeadName", "Zhd Cash Box");
        await Click(cut, "#btnSave");

        cut = Open<AccHeadMst>();
        Assert.Equal("Current Assets", Cell(await Row(cut, "Zhd Cash Box", 0), 1));

        // The tree renders in the same context while cut stays rendered; the Delete at the end
        // still goes through cut.
        var tree = ctx.RenderPage<AccHeadTree>();
        // Waits for the group list to be filled before picking from it.
        Wait(tree, () => Assert.NotEmpty(tree.FindAll("#cmbAC_HEAD_OF option[value='1']")));
        await Pick(tree, "#cmbAC_HEAD_OF", "Balance Sheet");
        // The first root is shown selected.
        Wait(tree, () => Assert.Equal("Liabilities", tree.Find(".tree-sel").TextContent));
        // Nested nodes are li.tree-node too, so First matches on each node's own .tree-text. In
        // document order, a parent comes before its children.
        IElement Node(string text) => tree.FindAll("li.tree-node").First(li => li.QuerySelector(".tree-text").TextContent == text);
        // Assets is expanded first, since Current Assets sits inside it.
        await Node("Assets").QuerySelector(".tree-toggle").ClickAsync(new MouseEventArgs());
        await Node("Current Assets").QuerySelector(".tree-toggle").ClickAsync(new MouseEventArgs());
        Assert.Contains("Zhd Cash Box", Node("Current Assets").QuerySelectorAll("li .tree-text").Select(x => x.TextContent));

        // Goes back to the grid page opened before the tree.
        await Delete(cut, "Zhd Cash Box", 0);
        Assert.Null(await Row(Open<AccHeadMst>(), "Zhd Cash Box", 0));
    }

    [Fact]
    public async Task TreeSelectsTheClickedNodeAndShowsAGroupWithNoActiveHeadEmpty()
    {
        // A group with STD_ID 99 that no head belongs to. DisposeAsync removes it by STD_CODE
        // 'Zhd'.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_STD_LIST (LIST_NAME, STD_ID, STD_CODE, STD_VALUE, COMMON_USE) VALUES ('AC_HEAD_OF', 99, 'Zhd', 'Zhd Empty', 'Zhd')");
        var tree = ctx.RenderPage<AccHeadTree>();
        Wait(tree, () => Assert.NotEmpty(tree.FindAll("#cmbAC_HEAD_OF option[value='1']")));
        await Pick(tree, "#cmbAC_HEAD_OF", "Balance Sheet");
        Wait(tree, () => Assert.Equal("Liabilities", tree.Find(".tree-sel").TextContent));
        // Clicking a node's text, not its toggle, moves .tree-sel to it.
        await tree.FindAll(".tree-text").First(x => x.TextContent == "Assets").ClickAsync(new MouseEventArgs());
        Assert.Equal("Assets", tree.Find(".tree-sel").TextContent);
        await Pick(tree, "#cmbAC_HEAD_OF", "Zhd Empty");
        // Switching to the empty group leaves no node at all, not even the previous group's.
        Assert.Empty(tree.FindAll(".tree-text"));
    }

    [Fact]
    public async Task HeadTakingItsChildOrItselfAsParentIsSavedWithoutOne()
    {
        IRenderedComponent<MainLayout> cut;
        // The parent is added before the child so the child can pick it by name. Each pass reopens
        // the page so the Parent list holds the head saved in the previous pass.
        foreach ((string name, string parent) in new[] { ("Zhd Parent", "Assets"), ("Zhd Child", "Zhd Parent") })
        {
            cut = Open<AccHeadMst>();
            await Click(cut, ".dg-add");
            await Type(cut, "#txtAccHeadName", name);
            await Pick(cut, "#cmbPHeadID", parent);
            await Click(cut, "#btnSave");
        }

        cut = Open<AccHeadMst>();
        await RowClick(cut, "Zhd Parent", ".dg-edit", 0);
        // Making Zhd Parent's parent its own child would close a loop.
        await Pick(cut, "#cmbPHeadID", "Zhd Child");
        await Click(cut, "#btnSave");
        // The markup escapes '<' as &lt;. The warning comes before the edit success, because the
        // head is still saved, only without a parent.
        Wait(cut, () => Assert.Contains("Check : Zhd Child &lt;- Zhd Parent!", cut.Markup));
        Wait(cut, () => Assert.Contains("Account Head Edit Successfully...", cut.Markup));
        await RowClick(cut, "Zhd Child", ".dg-edit", 0);
        // A head picking itself as its parent.
        await Pick(cut, "#cmbPHeadID", "Zhd Child");
        await Click(cut, "#btnSave");

        cut = Open<AccHeadMst>();
        // Both cycles end with an empty Parent cell: Zhd Parent from the loop through its child,
        // and Zhd Child from naming itself.
        Assert.Equal(("", ""), (Cell(await Row(cut, "Zhd Parent", 0), 1), Cell(await Row(cut, "Zhd Child", 0), 1)));
    }
}
