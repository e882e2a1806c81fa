// /partymst and /employeemst through bunit as a user would. Accounts made here are named 'Zpe-...' (department CODE 'Zpe')
// and are removed after each test.
using AngleSharp.Dom;
using belreTec.Model;
using belreTec.Pages.Masters;
using belreTec.Shared;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using valbemexBlazor;
using Xunit;

namespace belreTec.Tests;

public class PartyEmployeeTests : IAsyncLifetime
{
    private readonly BunitContext ctx = TestDb.NewContext();
    /// <summary>
    /// The first six hex digits of a Guid, for example 'Zpe-3f9a1c'. Every account name starts with
    /// it, so Mine can keep this run's rows apart. The cleanup pattern 'Zpe-%' still removes them
    /// all.
    /// </summary>
    private readonly string cRun = "Zpe-" + Guid.NewGuid().ToString("N")[..6];
    private static readonly TimeSpan wait = TimeSpan.FromSeconds(10);
    private ISqlDB db;

    public async Task InitializeAsync()
    {
        db = ctx.Services.GetRequiredService<ISqlDB>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
    }

    public async Task DisposeAsync()
    {
        // The detail tables and M_ACC_TYPE are cleared through this subquery on M_ACCOUNT, so they
        // must go before the M_ACCOUNT rows. Deleting the accounts first would leave the subquery
        // empty and the detail rows behind.
        const string cIds = "(SELECT ID FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zpe-%')";
        foreach (string cTbl in new[] { "M_ACC_ADDR", "M_ACC_PROC", "M_ACC_RELATIVE" })
            await db.UpdateSqlAsync($"DELETE FROM @YEAR.{cTbl} WHERE ACC_ID IN {cIds}");
        await db.UpdateSqlAsync($"DELETE FROM @YEAR.M_ACC_TYPE WHERE ID IN {cIds}");
        await db.UpdateSqlAsync("DELETE FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zpe-%'");
        await db.UpdateSqlAsync("DELETE FROM @YEAR.M_DEPARTMENT WHERE CODE = 'Zpe'");
        ctx.Dispose();
    }

    /// <summary>Opens the page and waits until it is done loading (its first record included).</summary>
    private IRenderedComponent<MainLayout> Open<TPage>() where TPage : Microsoft.AspNetCore.Components.IComponent
    {
        var cut = ctx.RenderPage<TPage>();
        // Open waits only for .pg-search to be enabled, not for any grid row.
        cut.WaitForAssertion(() => Assert.False(cut.Find(".pg-search").HasAttribute("disabled")), wait);
        return cut;
    }

    /// <summary>Saves and waits until the page is back in view mode, done loading, with the toast shown.</summary>
    private static void Save(IRenderedComponent<MainLayout> cut, string cToast)
    {
        TestDb.Fire(() => cut.Find(".pg-save").Click());
        // Both conditions sit in one assertion, so it passes only when the page is enabled and the
        // toast shows at the same time.
        cut.WaitForAssertion(() => { Assert.False(cut.Find(".pg-search").HasAttribute("disabled")); Assert.Contains(cToast, cut.Markup); }, wait);
    }

    /// <summary>Picks the named account from the pager's search list (unless the page opened on it) and waits until it shows.</summary>
    private static void Load(IRenderedComponent<MainLayout> cut, string cName, Action shown)
    {
        // Skips the search when the form already shows this name.
        if (cut.Find("#txtACC_NAME").GetAttribute("value") != cName)
        {
            TestDb.Fire(() => cut.Find(".pg-search").Click());
            // The click is inside the retried assertion. Until a search row containing cName
            // appears, First throws and the wait retries.
            cut.WaitForAssertion(() => cut.FindAll(".vb-form-search tr.dg-row").First(r => r.TextContent.Contains(cName)).Click(), wait);
        }
        // shown runs inside the same retry, so the caller's checks wait for the loaded record
        // rather than failing on the first render.
        cut.WaitForAssertion(() => { Assert.Equal(cName, cut.Find("#txtACC_NAME").GetAttribute("value")); shown(); }, wait);
    }

    private static void AddGridRow(IRenderedComponent<MainLayout> cut, string cGrid, params (string, string)[] aCells)
    {
        TestDb.Fire(() => cut.Find($"#{cGrid} .dg-add").Click());
        // Each field of the row in edit mode is found by its name attribute and filled in the
        // order given, before .dg-ok commits the row.
        foreach (var (cName, cValue) in aCells) cut.WaitForElement($"#{cGrid} tr.dg-editing [name={cName}]", wait).Change(cValue);
        TestDb.Fire(() => cut.Find($"#{cGrid} .dg-ok").Click());
    }

    [Fact]
    public void PartySavedWithCrOpeningBlackListAndAddressReadsBackAsSaved()
    {
        string cName = cRun + " Shah Traders";
        var cut = Open<PartyMst>();
        // The count reads like '/ 12'. cCount[2..] drops '/ ' so the number can be parsed and
        // later checked against the count plus one, for example '/ 13'.
        string cCount = cut.Find(".pg-count").TextContent.Trim();
        TestDb.Fire(() => cut.Find(".pg-add").Click());
        // A code other than "0" shows that Add has proposed the new account's code.
        cut.WaitForAssertion(() => Assert.NotEqual("0", cut.Find("#numACC_CODE").GetAttribute("value")), wait);
        TestDb.Fire(() => cut.Find("#txtACC_NAME").Change(cName));
        // No Use As ticked yet.
        TestDb.Fire(() => cut.Find(".pg-save").Click());
        cut.WaitForAssertion(() => Assert.Contains("Use As is compulsory!", cut.Markup), wait);
        // Ticking a Use As box clears the compulsory-Use-As message that the first save drew.
        TestDb.Fire(() => cut.Find("#cmbACC_TYPE_ID_1").Change(true));
        TestDb.Fire(() => cut.Find("#numOPEN_AMT").Change("5000"));
        TestDb.Fire(() => cut.Find("#cmbOPEN_TYPE_ID").Change("1"));
        TestDb.Fire(() => cut.Find("#chkIS_BLACKLIST").Change(true));
        TestDb.Fire(() => cut.Find("#cmbSTATE_ID").Change("1"));
        // Picking the state fills in the country by itself; no country is chosen directly.
        cut.WaitForAssertion(() => Assert.Equal("1", cut.Find("#cmbCOUNTRY_ID").GetAttribute("value")), wait);
        Assert.Contains("India", cut.Find("#cmbCOUNTRY_ID").TextContent);
        AddGridRow(cut, "detGridAddr", ("ADDR_TYPE_ID", "2"), ("ADDR_1", "12, Ring Road"), ("ADDR_2", "Near Bridge"), ("CITY_ID", "1"));
        Save(cut, "Party Entry Add Successfully...");
        // The new party joins the pager.
        Assert.Equal("/ " + (int.Parse(cCount[2..]) + 1), cut.Find(".pg-count").TextContent.Trim());

        // Edited at once: the address row just added moves to Surat.
        TestDb.Fire(() => cut.Find(".pg-edit").Click());
        TestDb.Fire(() => cut.WaitForElement("#detGridAddr .dg-edit", wait).Click());
        // Only CITY_ID changes. The reload below still expects the first address line on a single
        // row.
        TestDb.Fire(() => cut.WaitForElement("#detGridAddr tr.dg-editing [name=CITY_ID]", wait).Change("2"));
        TestDb.Fire(() => cut.Find("#detGridAddr .dg-ok").Click());
        Save(cut, "Party Entry Edit Successfully...");

        // Reloaded: the page opens afresh and the party is picked from the search list (unless it opens on it).
        cut = Open<PartyMst>();
        Load(cut, cName, () =>
        {
            // The saved amount 5000 reads back with two decimals.
            Assert.Equal("5000.00", cut.Find("#numOPEN_AMT").GetAttribute("value"));
            Assert.Equal("1", cut.Find("#cmbOPEN_TYPE_ID").GetAttribute("value"));
            Assert.True(cut.Find("#chkIS_BLACKLIST").HasAttribute("checked"));
            Assert.Equal("1", cut.Find("#cmbCOUNTRY_ID").GetAttribute("value"));
            IElement addr = Assert.Single(cut.FindAll("#detGridAddr tr.dg-row"));
            Assert.Contains("12, Ring Road", addr.TextContent);
            Assert.Contains("Surat", addr.TextContent);
        });

        // Cancel of an edit puts back the detail rows.
        TestDb.Fire(() => cut.Find(".pg-edit").Click());
        TestDb.Fire(() => cut.WaitForElement("#detGridAddr .dg-delete", wait).Click());
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#detGridAddr tr.dg-row")), wait);
        // Cancel after a detail delete brings the one saved address row back.
        TestDb.Fire(() => cut.Find(".pg-cancel").Click());
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("#detGridAddr tr.dg-row")), wait);

        // Add starts with no Use As and empty detail grids.
        TestDb.Fire(() => cut.Find(".pg-add").Click());
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#detGridAddr tr.dg-row")), wait);
        // The Use As checkbox ticked for the previous party is not carried into the new one.
        Assert.False(cut.Find("#cmbACC_TYPE_ID_1").HasAttribute("checked"));
    }

    [Fact]
    public async Task PartySearchListIsInNameOrderAndLosesADeletedParty()
    {
        // Beta comes first by ID and by mobile; the page saves only parties with an ID above 0.
        foreach ((string cName, string cMobile) in new[] { (" Beta", "1"), (" Alpha", "9") })
            await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACCOUNT (ID, ACC_CODE, ACC_NAME, ACC_HEAD_ID, MOBILE_1) SELECT MAX(ID) + 1, MAX(ID) + 1, @cName, 0, @cMobile FROM @YEAR.M_ACCOUNT",
                new { cName = cRun + cName, cMobile }, System.Data.CommandType.Text);
        // Gives each 'Zpe-%' account a type row with '1', which this test needs so both parties
        // show in the party search list.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACC_TYPE (ID, ACC_TYPE_IDs) SELECT ID, '1' FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zpe-%'");
        var cut = Open<PartyMst>();
        TestDb.Fire(() => cut.Find(".pg-search").Click());
        // Keeps the second-column names that start with cRun and cuts the prefix off, so rows from
        // other tests or runs are ignored.
        IEnumerable<string> Mine() => cut.FindAll(".vb-form-search tr.dg-row td:nth-child(2)").Select(x => x.TextContent.Trim()).Where(x => x.StartsWith(cRun)).Select(x => x[cRun.Length..]);
        // Alpha is listed before Beta even though Beta has the lower ID, which shows the list is
        // ordered by name.
        cut.WaitForAssertion(() => Assert.Equal(new[] { " Alpha", " Beta" }, Mine()), wait);
        // A deleted party leaves the search list.
        Load(cut, cRun + " Alpha", () => { });
        TestDb.Fire(() => cut.Find(".pg-delete").Click());
        Save(cut, "Party Entry Delete Successfully...");
        // The list is read again without reopening the page.
        cut.WaitForAssertion(() => Assert.Equal(new[] { " Beta" }, Mine()), wait);
    }

    [Fact]
    public async Task EmployeeWithFamilySavedThenNewOneStartsWithEmptyGrids()
    {
        string cName = cRun + " Ramesh Patel";
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_DEPARTMENT (CODE, DEPARTMENT) VALUES ('Zpe', @cDept)", new { cDept = cRun + " Cutting" }, System.Data.CommandType.Text);
        // The department is inserted without an ID, so its ID is read back by its code 'Zpe'.
        short nDept = await db.ExecScalerAsync<short>("SELECT ID FROM @YEAR.M_DEPARTMENT WHERE CODE = 'Zpe'");

        var cut = Open<EmployeeMst>();
        Assert.Contains("India", cut.Find("#cmbCOUNTRY_ID").TextContent);
        TestDb.Fire(() => cut.Find(".pg-add").Click());
        // Waits for the proposed code, as in the party test, before any field is filled.
        cut.WaitForAssertion(() => Assert.NotEqual("0", cut.Find("#numACC_CODE").GetAttribute("value")), wait);
        TestDb.Fire(() => cut.Find("#txtACC_NAME").Change(cName));
        TestDb.Fire(() => cut.Find("#cmbDEPT_ID").Change(nDept.ToString()));
        TestDb.Fire(() => cut.Find("#cmbDESIGNATION_ID").Change("5"));
        TestDb.Fire(() => cut.Find("#numSALARY").Change("15000"));
        AddGridRow(cut, "detGridFamily", ("REL_TYPE_ID", "3"), ("REL_NAME", "Sita"));
        Save(cut, "Employee Entry Add Successfully...");

        cut = Open<EmployeeMst>();
        Load(cut, cName, () =>
        {
            Assert.Contains("Sita", Assert.Single(cut.FindAll("#detGridFamily tr.dg-row")).TextContent);
            Assert.Equal("5", cut.Find("#cmbDESIGNATION_ID").GetAttribute("value"));
        });
        // Cancel of an edit puts back the family rows.
        TestDb.Fire(() => cut.Find(".pg-edit").Click());
        TestDb.Fire(() => cut.WaitForElement("#detGridFamily .dg-delete", wait).Click());
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#detGridFamily tr.dg-row")), wait);
        TestDb.Fire(() => cut.Find(".pg-cancel").Click());
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("#detGridFamily tr.dg-row")), wait);
        // /departmentmst offers him as an operator.
        var acc = ctx.Services.GetRequiredService<IAccount_Services>();
        Assert.Contains(await acc.GetAccList(AccTypes.Operator, ""), x => x.ACC_NAME == cName);

        TestDb.Fire(() => cut.Find(".pg-add").Click());
        // Add after a loaded employee must clear his family row; the code wait follows, as with
        // the first Add.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#detGridFamily tr.dg-row")), wait);
        cut.WaitForAssertion(() => Assert.NotEqual("0", cut.Find("#numACC_CODE").GetAttribute("value")), wait);
        Assert.Empty(cut.FindAll("#detGridProc tr.dg-row"));
        Assert.Empty(cut.FindAll("#detGridAddr tr.dg-row"));
        // Saving the next one leaves the first one's family row alone.
        TestDb.Fire(() => cut.Find("#txtACC_NAME").Change(cRun + " Suresh Shah"));
        TestDb.Fire(() => cut.Find("#cmbDEPT_ID").Change(nDept.ToString()));
        TestDb.Fire(() => cut.Find("#cmbDESIGNATION_ID").Change("4"));
        Save(cut, "Employee Entry Add Successfully...");
        // Counts relatives over every 'Zpe-%' account. Only Sita is expected, since the second
        // employee was saved with no family rows.
        Assert.Equal(1, await db.ExecScalerAsync<int>("SELECT COUNT(1) FROM @YEAR.M_ACC_RELATIVE R JOIN @YEAR.M_ACCOUNT A ON R.ACC_ID = A.ID WHERE A.ACC_NAME LIKE 'Zpe-%'"));
    }
}
