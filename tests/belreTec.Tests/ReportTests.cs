// The report pages on accounts and vouchers saved through the program (accounts 'Zrp ...', VOU_CHR 'ZRP').
using AngleSharp.Dom;
using belreTec.Model;
using belreTec.Pages.Reports;
using belreTec.Pages.Transaction;
using belreTec.Shared;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using valbemexBlazor;
using valbemexBlazor.Controls;
using Xunit;

namespace belreTec.Tests;

/// <summary>Runs alone, after the other classes, so their rows don't change the shared totals meanwhile.</summary>
[CollectionDefinition("Reports", DisableParallelization = true)]
public class ReportCollection : ICollectionFixture<ReportData> { }

/// <summary>Openings Cash 1000 Dr, Party 500 Dr, Debtor 300 Dr (no head, as /partymst saves it), Capital 1800 Cr;
/// on 10-05 a receipt ZRP/1 (Party 700, Sales 900) and a payment ZRP/1 (Purchase 600, Rent 200), on 11-05 a receipt
/// ZRP/2 (Interest 50), all in Zrp Cash.</summary>
public class ReportData : IAsyncLifetime
{
    public readonly Dictionary<string, short> Acc = new();
    public int RecId;
    /// <summary>The results (profit +) of GET_BS, GET_PNL and GET_TRADING before these rows, from other classes' rows.</summary>
    public readonly decimal[] Base = new decimal[3];

    public async Task InitializeAsync()
    {
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        using var ctx = TestDb.NewContext();
        ISqlDB db = ctx.Services.GetRequiredService<ISqlDB>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
        await DisposeAsync();
        string[] aFn = ["GET_BS", "GET_PNL", "GET_TRADING"];
        for (int i = 0; i < 3; i++)
            Base[i] = await db.ExecScalerAsync<decimal>("SELECT COALESCE(SUM(CASE WHEN HEAD_TYPE IN ('BL','PE','TP') THEN AMOUNT ELSE -AMOUNT END), 0) " +
                                                        $"FROM @YEAR.{aFn[i]}('2026-04-01', '2027-03-31') WHERE SR = 999");
        // Accounts as AccMst saves them: a new ID, then the M_ACCOUNT and M_ACC_TYPE rows in one batch.
        foreach ((string cName, short nHead, string cTypes, decimal nOpen, byte nSide) in new (string, short, string, decimal, byte)[] {
                     ("Cash", 9, "3", 1000, 2), ("Party", 8, "1", 500, 2), ("Debtor", 0, "1", 300, 2), ("Capital", 7, "0", 1800, 1),
                     ("Sales", 5, "7", 0, 1), ("Purchase", 6, "8", 0, 2), ("Rent", 4, "0", 0, 2), ("Interest", 3, "0", 0, 1) })
        {
            var row = new M_ACCOUNT { ID = (short)await db.GetNewIDAsync("@YEAR.M_ACCOUNT", "ID", 1), ACC_NAME = "Zrp " + cName, ACC_HEAD_ID = nHead,
                                      ACC_TYPE_IDs = cTypes, OPEN_AMT = nOpen, OPEN_TYPE_ID = nSide };
            db.Beging();
            db.AddSql(db.GetUpdateSql("@YEAR.[M_ACCOUNT]", AEDVStatus.Insert, row, null));
            db.AddSql(db.GetUpdateSql("@YEAR.[M_ACC_TYPE]", AEDVStatus.Insert, row, null));
            Assert.Equal("", await db.End());
            Acc[cName] = row.ID;
        }
        Voucher<RecCashEntry>("2026-05-10", ("Party", 700), ("Sales", 900));
        Voucher<PayCashEntry>("2026-05-10", ("Purchase", 600), ("Rent", 200));
        Voucher<RecCashEntry>("2026-05-11", ("Interest", 50));
        RecId = await db.ExecScalerAsync<int>("SELECT ID FROM @YEAR.T_VOUCHER WHERE VOU_CHR = 'ZRP' AND TRANS_TYPE = 'RECC' AND VOU_NO = 1");
    }

    private readonly Dictionary<Type, int> count = new();

    /// <summary>Adds a voucher on its entry page as a user does: cash account, prefix, date, then each line.</summary>
    private void Voucher<TPage>(string cDate, params (string cAcc, decimal nAmt)[] lines) where TPage : IComponent
    {
        using var ctx = TestDb.NewContext();
        var cut = ctx.RenderPage<TPage>();
        TestDb.Fire(() => cut.WaitForElement(".pg-add:not([disabled])").Click());
        // The number proposed on Add comes first; then the one of the prefix, the next of its type.
        cut.WaitForAssertion(() => Assert.NotEqual("0", cut.Find("#txt_VOU_CHR_no").GetAttribute("value")));
        TestDb.Fire(() => cut.Find("#cmbMAIN_ACC_ID").Change(Acc["Cash"].ToString()));
        TestDb.Fire(() => cut.Find("#txt_VOU_CHR").Change("ZRP"));
        string cNo = (count[typeof(TPage)] = count.GetValueOrDefault(typeof(TPage)) + 1).ToString();
        cut.WaitForAssertion(() => Assert.Equal(cNo, cut.Find("#txt_VOU_CHR_no").GetAttribute("value")));
        TestDb.Fire(() => cut.Find("#txtVOU_DATE").Change(cDate));
        foreach ((string cAcc, decimal nAmt) in lines)
        {
            TestDb.Fire(() => cut.WaitForElement("#detGrid .dg-add").Click());
            TestDb.Fire(() => cut.WaitForElement("input[name=DET_ACC_ID]").Change("Zrp " + cAcc));
            TestDb.Fire(() => cut.Find("input[name=AMOUNT]").Change(nAmt.ToString()));
            TestDb.Fire(() => cut.Find("#detGrid .dg-ok").Click());
        }
        TestDb.Fire(() => cut.Find(".pg-save").Click());
        cut.WaitForAssertion(() => Assert.Contains("Entry Add Successfully.", cut.Markup));
    }

    public Task DisposeAsync() => TestDb.RunSql(
        "DELETE @YEAR.[T_JOURNAL] WHERE VOU_CHR = 'ZRP'",
        "DELETE @YEAR.[T_VOUCHER_DET] WHERE VOUCHER_ID IN (SELECT ID FROM @YEAR.T_VOUCHER WHERE VOU_CHR = 'ZRP')",
        "DELETE @YEAR.[T_VOUCHER] WHERE VOU_CHR = 'ZRP'",
        "DELETE @YEAR.[M_ACC_TYPE] WHERE ID IN (SELECT ID FROM @YEAR.M_ACCOUNT WHERE ACC_NAME LIKE 'Zrp %')",
        "DELETE @YEAR.[M_ACCOUNT] WHERE ACC_NAME LIKE 'Zrp %'");
}

[Collection("Reports")]
public class ReportTests(ReportData data) : IDisposable
{
    private readonly BunitContext ctx = TestDb.NewContext();
    public void Dispose() => ctx.Dispose();

    /// <summary>The report grid's rows (or footer) as their cells' texts joined by "|".</summary>
    private static List<string> Rows(IRenderedComponent<MainLayout> cut, string cRow = "tr.dg-row") =>
        cut.FindAll(".rpt-area " + cRow).Select(tr => string.Join("|", tr.Children.Select(td => td.TextContent.Trim()))).ToList();

    private static void Pick(IRenderedComponent<MainLayout> cut, string cList, string cName) =>
        cut.FindAll(cList + " label").First(l => l.TextContent.EndsWith(cName)).QuerySelector("input").Change(true);

    [Fact]
    public void TrialBalanceOpensLoadedWithBothSidesEqual()
    {
        var cut = ctx.RenderPage<RptTrialBalance>();
        // Closing view: credit balances beside debit balances, each under its head.
        cut.WaitForAssertion(() => Assert.Contains(Rows(cut), x => x.EndsWith("|Zrp Cash|1,850.00")));
        Assert.Contains(Rows(cut), x => x.StartsWith("Zrp Party|200.00|"));
        string[] foot = Rows(cut, "tr.dg-foot")[0].Split('|');
        Assert.Equal(foot[1], foot[3]);

        TestDb.Fire(() => cut.Find("#cmbFORMAT_TYPE").Change("1"));
        cut.WaitForAssertion(() => Assert.Contains("|Zrp Party|0.00|500.00|700.00|0.00|200.00|0.00", Rows(cut)));
        foot = Rows(cut, "tr.dg-foot")[0].Split('|');
        Assert.Equal((foot[2], foot[4], foot[6]), (foot[3], foot[5], foot[7]));
        TestDb.Fire(() => cut.Find("#radVIEW_2").Change(true));
        cut.WaitForAssertion(() => Assert.Contains("Current Assets", cut.FindAll(".rpt-area tr.dg-group").Select(x => x.TextContent)));
        // A new view starts ungrouped, as its radio shows.
        TestDb.Fire(() => cut.Find("#cmbFORMAT_TYPE").Change("2"));
        cut.WaitForAssertion(() => Assert.Contains(Rows(cut), x => x.StartsWith("Zrp Party|200.00|")));
        TestDb.Fire(() => cut.Find("#cmbFORMAT_TYPE").Change("1"));
        cut.WaitForAssertion(() => Assert.Contains("|Zrp Party|0.00|500.00|700.00|0.00|200.00|0.00", Rows(cut)));
        Assert.Empty(cut.FindAll(".rpt-area tr.dg-group"));
    }

    [Fact]
    public void TarijShowsTheHeadsAccountsOnLoad()
    {
        var cut = ctx.RenderPage<RptTarij>();
        cut.WaitForElement("#cmbACC_HEAD_ID option[value='8']");
        Assert.Empty(Rows(cut));
        TestDb.Fire(() => cut.Find("#cmbACC_HEAD_ID").Change("8"));
        TestDb.Fire(() => cut.Find(".rpt-load").Click());
        cut.WaitForAssertion(() => Assert.Contains("0|Zrp Party|0.00|500.00|700.00|0.00|200.00|0.00", Rows(cut)));
        Assert.DoesNotContain(Rows(cut), x => x.Contains("Zrp Capital"));
        TestDb.Fire(() => cut.Find("#radVIEW_2").Change(true));
        cut.WaitForAssertion(() => Assert.Contains("Cash-in-Hand", cut.FindAll(".rpt-area tr.dg-group").Select(x => x.TextContent)));
        // A load that fails says so and ends.
        ctx.JSInterop.Setup<string>("getSessionValue", "CMP_NAME").SetException(new JSException("No session"));
        TestDb.Fire(() => cut.Find(".rpt-load").Click());
        cut.WaitForAssertion(() => Assert.Contains("No session", cut.Markup));
        Assert.Empty(cut.FindAll(".rpt-loading"));
    }

    [Fact]
    public async Task LedgerRunsTheBalanceAndOpensTheVoucher()
    {
        var cut = ctx.RenderPage<RptLedger>();
        cut.WaitForElement("#cmbACC input");
        Pick(cut, "#cmbACC", "Zrp Cash");
        // The load ends before the next pick, so no render of it replaces the pick's handler.
        await cut.Find(".rpt-load").ClickAsync(new());
        // Credits 800 less debits 2650 (the opening 1000 with them): 1850 Dr.
        cut.WaitForAssertion(() => Assert.Equal("||||||800.00|2,650.00|1,850.00|Dr.", Rows(cut, "tr.dg-foot")[0]));
        Assert.Equal("10-05-26|Zrp Party|Cash Receipt|ZRP|1||0.00|700.00|1,700.00|Dr.", Rows(cut)[1]);
        Assert.Equal($"/receiptcash?EntryID={data.RecId}", cut.FindAll("tr.dg-row")[1].QuerySelector("a.dg-link").GetAttribute("href"));
        // Only the lines against the chosen book.
        Pick(cut, "#cmbBOOK", "Zrp Sales");
        TestDb.Fire(() => cut.Find(".rpt-load").Click());
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Count));
        Assert.EndsWith("|900.00|1,900.00|Dr.", Rows(cut)[1]);
    }

    [Fact]
    public async Task CashDayBookClosesEachDayAndOpensTheNext()
    {
        var cut = ctx.RenderPage<RptCashDayBook>();
        // The first render loads today's book of the default cash account; ending after a Load, it would replace its rows.
        cut.WaitForAssertion(() => Assert.Contains(Rows(cut), x => x.StartsWith("||||Closing Amount|")));
        TestDb.Fire(() => cut.Find("#cmbCOMPANY").Change(data.Acc["Cash"].ToString()));
        TestDb.Fire(() => cut.Find("#txtInftDate").Change("2026-05-10"));
        TestDb.Fire(() => cut.Find("#txtInftDate_to").Change("2026-05-11"));
        // A second Load while the first one runs.
        Task tLoad = cut.Find(".rpt-load").ClickAsync(new());
        await cut.Find(".rpt-load").ClickAsync(new()); await tLoad;
        // Summary: receipts beside payments, the day's totals (with the opening), its closing and the next day's opening.
        cut.WaitForAssertion(() => Assert.Equal(["Opening Amount|1,000.00||1,000.00||||", "Zrp Party|700.00||700.00|Zrp Purchase|600.00||600.00",
            "Zrp Sales|900.00||900.00|Zrp Rent|200.00||200.00", "|2,600.00||2,600.00||800.00||800.00", "||||Closing Amount|1,800.00||",
            "Opening Amount|1,800.00||1,800.00||||", "Zrp Interest|50.00||50.00||||", "|1,850.00||1,850.00||||", "||||Closing Amount|1,850.00||"], Rows(cut)));

        TestDb.Fire(() => cut.Find("#radRptType_2").Change(true));
        cut.WaitForAssertion(() => Assert.Contains("ZRP/1|Zrp Party|700.00||700.00|ZRP/1|Zrp Purchase|600.00||600.00", Rows(cut)));
        Assert.Equal("||||||Closing Amount|1,850.00||", Rows(cut)[^1]);
    }

    [Fact]
    public void RegisterListsEachLineOfTheTypeOnce()
    {
        var cut = ctx.RenderPage<RptRegister>();
        cut.WaitForElement("#cmbEntryTypeList option[value='RECC']");
        TestDb.Fire(() => cut.Find("#cmbEntryTypeList").Change("RECC"));
        TestDb.Fire(() => cut.Find("#txtSrchFrom").Change("ZRP"));
        TestDb.Fire(() => cut.Find(".rpt-load").Click());
        // The first render's own load (of the first type) may end after this one: Load again once it has.
        cut.WaitForAssertion(() => Assert.Contains("Zrp Interest", cut.Find(".rpt-area").TextContent));
        TestDb.Fire(() => cut.Find(".rpt-load").Click());
        cut.WaitForAssertion(() => Assert.Equal(["10-05-2026|ZRP|1|Zrp Party|Zrp Cash|700.00", "|||Zrp Sales|Zrp Cash|900.00", "11-05-2026|ZRP|2|Zrp Interest|Zrp Cash|50.00"],
            cut.FindAll(".rpt-area tr.dg-row").Select(tr => string.Join("|", tr.Children.Where((_, i) => i is < 3 or 4 or 5 or 7).Select(td => td.TextContent.Trim())))));
        Assert.Equal("Cash Receipt Register", cut.Find(".rpt-title").TextContent);
        string cLink = cut.Find("a.dg-link").GetAttribute("href");
        Assert.Equal($"/receiptcash?EntryID={data.RecId}", cLink);

        // The link opens that voucher.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(cLink);
        var vou = ctx.RenderPage<RecCashEntry>();
        vou.WaitForAssertion(() => Assert.Equal(("1", "2026-05-10", 2), (vou.Find("#txt_VOU_CHR_no").GetAttribute("value"),
            vou.Find("#txtVOU_DATE").GetAttribute("value"), vou.FindAll("#detGrid tr.dg-row").Count)));
    }

    /// <summary>The statement's Amount footers agree (and its Total footers with lTotals), and its result row is bold.</summary>
    private void Statement<TPage>(int nBase, decimal nMine, string cGain, string cLoss, bool lTotals) where TPage : IComponent
    {
        var cut = ctx.RenderPage<TPage>();
        cut.WaitForAssertion(() => Assert.Contains("Zrp", cut.Find(".rpt-area").TextContent));
        decimal nNet = data.Base[nBase] + nMine;
        IElement result = cut.FindAll(".rpt-area td").Single(td => td.TextContent.Trim() == (nNet >= 0 ? cGain : cLoss));
        Assert.Contains("bold", result.GetAttribute("style"));
        Assert.Equal(Math.Abs(nNet).ToString("N2"), result.NextElementSibling.TextContent.Trim());
        string[] foot = Rows(cut, "tr.dg-foot")[0].Split('|');
        Assert.Equal(foot[1], foot[5]);
        if (lTotals) Assert.Equal(foot[2], foot[6]);
    }

    // Assets 1850 cash - 200 party + 300 debtor = capital 1800 + profit 150.
    [Fact]
    public void BalanceSheetBalancesWithTheNetProfit() => Statement<RptBalanceSheet>(0, 150, "Net Profit", "Net Loss", false);

    // Gross profit 300 + interest 50 - rent 200.
    [Fact]
    public void ProfitAndLossBalancesWithTheNetProfit() => Statement<RptProfitNLoss>(1, 150, "Net Profit", "Net Loss", true);

    // Sales 900 - purchase 600.
    [Fact]
    public void TradingBalancesWithTheGrossProfit() => Statement<RptTrading>(2, 300, "Gross Profit", "Gross Loss", true);
}
