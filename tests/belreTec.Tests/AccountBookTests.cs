// /accmst and /bookmst through their markup, as a user would. Names start with "Zab" and a run stamp.
using belreTec.Pages.Masters;
using belreTec.Shared;
using Bunit;
using Xunit;

namespace belreTec.Tests;

public class AccountBookTests : IAsyncLifetime
{
    private readonly List<BunitContext> ctxs = new();
    private readonly string cStamp = DateTime.Now.ToString("HHmmssfff");

    public Task InitializeAsync() => Task.CompletedTask;

    // The accounts made here go again, so the openings of the shared database stay balanced.
    public async Task DisposeAsync()
    {
        ctxs.ForEach(c => c.Dispose());
        await TestDb.RunSql("DELETE FROM @YEAR.M_ACC_TYPE WHERE ID IN (SELECT ID FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zab %')",
                            "DELETE FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zab %'");
    }

    /// <summary>A fresh browser session on the page, once its first record is shown.</summary>
    private IRenderedComponent<MainLayout> Open<TPage>() where TPage : Microsoft.AspNetCore.Components.IComponent
    {
        var ctx = TestDb.NewContext();
        ctxs.Add(ctx);
        var cut = ctx.RenderPage<TPage>();
        cut.WaitForAssertion(() => Assert.NotEqual("", cut.Find("#txtACC_NAME").GetAttribute("value") ?? ""), TimeSpan.FromSeconds(10));
        return cut;
    }

    private static void Click(IRenderedComponent<MainLayout> cut, string css) => TestDb.Fire(() => cut.Find(css).Click());

    /// <summary>Add, once the proposed code (above every code of the page's kind) is shown; returns it.</summary>
    private static string Add(IRenderedComponent<MainLayout> cut)
    {
        string cShown = Val(cut, "numACC_CODE");
        Click(cut, ".pg-add");
        cut.WaitForAssertion(() => Assert.True(int.Parse(Val(cut, "numACC_CODE")) > int.Parse(cShown)));
        return Val(cut, "numACC_CODE");
    }

    private static void Set(IRenderedComponent<MainLayout> cut, string id, object value) => TestDb.Fire(() => cut.Find("#" + id).Change(value));

    private static string Val(IRenderedComponent<MainLayout> cut, string id) => cut.Find("#" + id).GetAttribute("value");

    private static void Toast(IRenderedComponent<MainLayout> cut, string text) =>
        cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup));

    /// <summary>Opens the search, the letter button of the name, then the name's row.</summary>
    private static void Search(IRenderedComponent<MainLayout> cut, string name)
    {
        Click(cut, ".pg-search");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".vb-form-search button[id^='\u00A0Z']")));
        Click(cut, ".vb-form-search button[id^='\u00A0Z']");
        cut.WaitForAssertion(() => cut.FindAll("tr.dg-row").First(r => r.TextContent.Contains(name)).Click());
        cut.WaitForAssertion(() => Assert.Equal(name, Val(cut, "txtACC_NAME")));
    }

    [Fact]
    public void AccountIsAddedFoundAgainAndKeptByBookEdit()
    {
        string cName = "Zab Bank " + cStamp;
        var cut = Open<AccMst>();
        int nCount = int.Parse(cut.Find(".pg-count").TextContent.Trim('/', ' '));
        Add(cut);
        Set(cut, "txtACC_NAME", cName);
        TestDb.Fire(() => cut.Find("#cmbACC_TYPE_ID_4").Change(true));
        Set(cut, "cmbACC_HEAD_ID", "8");
        Set(cut, "cmbAREA_ID", "4");
        Set(cut, "txtPINCODE", "999999");
        Set(cut, "txtMOBILE_1", "9825000000");
        Set(cut, "numOPEN_AMT", "1500.50");
        Set(cut, "cmbOPEN_TYPE_ID", "2");
        Click(cut, ".pg-save");
        Toast(cut, "Account Entry Add Successfully...");
        cut.WaitForAssertion(() => Assert.Equal("/ " + (nCount + 1), cut.Find(".pg-count").TextContent));
        Assert.Equal((nCount + 1).ToString(), cut.Find(".pg-no").GetAttribute("value"));

        Click(cut, ".pg-first");
        cut.WaitForAssertion(() => Assert.NotEqual(cName, Val(cut, "txtACC_NAME")));
        Click(cut, ".pg-last");
        cut.WaitForAssertion(() => Assert.Equal(cName, Val(cut, "txtACC_NAME")));
        Assert.Equal(("1500.50", "2", "8", "3"), (Val(cut, "numOPEN_AMT"), Val(cut, "cmbOPEN_TYPE_ID"), Val(cut, "cmbACC_HEAD_ID"), Val(cut, "cmbCITY_ID")));
        Assert.Equal(["cmbACC_TYPE_ID_4"], cut.FindAll("#cmbACC_TYPE_ID input[checked]").Select(x => x.Id));

        // Another account under the same name: the area fills the city and the PIN, the name is refused.
        Add(cut);
        Set(cut, "txtACC_NAME", cName);
        Set(cut, "cmbAREA_ID", "4");
        Assert.Equal(("3", "999999"), (Val(cut, "cmbCITY_ID"), Val(cut, "txtPINCODE")));
        Assert.Contains(cut.FindAll("#cmbP_ACC_ID option"), o => o.TextContent.Contains(cName));
        Click(cut, ".pg-save");
        Toast(cut, $"1. Name '{cName}' already exist!");

        // A bank is a book: after a reload /bookmst edits its opening, and what only /accmst shows stays.
        cut = Open<BookMst>();
        Search(cut, cName);
        Click(cut, ".pg-edit");
        cut.WaitForElement(".pg-save");
        Set(cut, "numOPEN_AMT", "1600");
        Set(cut, "cmbOPEN_TYPE_ID", "1");
        Click(cut, ".pg-save");
        Toast(cut, "Book Entry Edit Successfully...");

        cut = Open<AccMst>();
        Search(cut, cName);
        Assert.Equal(("1600.00", "1", "9825000000", "999999"), (Val(cut, "numOPEN_AMT"), Val(cut, "cmbOPEN_TYPE_ID"), Val(cut, "txtMOBILE_1"), Val(cut, "txtPINCODE")));
    }

    [Fact]
    public void BookNeedsUseAsAndIsFoundAfterReload()
    {
        string cName = "Zab Sales " + cStamp;
        var cut = Open<BookMst>();
        int nCount = int.Parse(cut.Find(".pg-count").TextContent.Trim('/', ' '));
        string cCode = Add(cut);
        // The Use As of the book shown before Add is not carried into the new one.
        Assert.Empty(cut.FindAll("#cmbACC_TYPE_ID input[checked]"));
        Set(cut, "txtACC_NAME", cName);
        Set(cut, "numOPEN_AMT", "700");
        Set(cut, "cmbOPEN_TYPE_ID", "2");
        Click(cut, ".pg-save");
        Toast(cut, "1. Use As is compulsory!");
        TestDb.Fire(() => cut.Find("#cmbACC_TYPE_ID_3").Change(true));
        Click(cut, ".pg-save");
        Toast(cut, "Book Entry Add Successfully...");
        // A second new book joins the pager too, and Previous from it reaches the first.
        Add(cut);
        Set(cut, "txtACC_NAME", cName + " 2");
        TestDb.Fire(() => cut.Find("#cmbACC_TYPE_ID_3").Change(true));
        Click(cut, ".pg-save");
        cut.WaitForAssertion(() => Assert.Equal("/ " + (nCount + 2), cut.Find(".pg-count").TextContent));
        Click(cut, ".pg-prev");
        cut.WaitForAssertion(() => Assert.Equal(cName, Val(cut, "txtACC_NAME")));

        cut = Open<BookMst>();
        Search(cut, cName);
        Assert.Equal((cCode, "700.00", "2"), (Val(cut, "numACC_CODE"), Val(cut, "numOPEN_AMT"), Val(cut, "cmbOPEN_TYPE_ID")));
        Assert.Equal(["cmbACC_TYPE_ID_3"], cut.FindAll("#cmbACC_TYPE_ID input[checked]").Select(x => x.Id));
    }
}
