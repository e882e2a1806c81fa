// The voucher pages (AccTranEntry) as a user works them: save, find, duplicate number, journal side, bill adjustment.
// Rows made here have IDs -8101..-8109 (accounts, bills) or VOU_CHR 'ZVT' and are removed after each test.
using System.Data;
using belreTec.Model;
using belreTec.Pages.Transaction;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using valbemexBlazor;
using Xunit;

namespace belreTec.Tests;

/// <summary>
/// Every test gets a new instance, with its own context and page. InitializeAsync seeds the rows
/// before the test, and DisposeAsync removes them afterwards, even when the test has failed.
/// </summary>
public class VoucherTests : IAsyncLifetime
{
    /// <summary>
    /// This is the time limit for each retried check below. The pages load and save against the
    /// real database, so a check passes only after some later render.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly BunitContext ctx = TestDb.NewContext();
    /// <summary>
    /// This is set in InitializeAsync. It is the same ISqlDB the pages use, so the tests read and
    /// write what the pages see.
    /// </summary>
    private ISqlDB db;

    public async Task InitializeAsync()
    {
        db = ctx.Services.GetRequiredService<ISqlDB>();
        // As in TestDb.RunSql, SetJS runs before any SQL, because Clean on the next line already
        // uses db.
        await db.SetJS(ctx.JSInterop.JSRuntime);
        // Cleaning first as well removes rows left by an aborted run, which would otherwise clash
        // with the inserts below on their fixed negative IDs.
        await Clean();
        // Account -8101 is the party that each voucher line uses, and -8102 is the header account
        // that the journal test picks; their M_ACC_TYPE rows use the same IDs.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACCOUNT (ID, ACC_CODE, ACC_NAME) VALUES (-8101, 8101, 'Zvt Party'), (-8102, 8102, 'Zvt Bank')");
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACC_TYPE (ID, ACC_TYPE_IDs) VALUES (-8101, '1,2'), (-8102, '4')");
        // A ZVT voucher of each type, so the number proposed for the prefix (501) differs from the one without it.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.T_VOUCHER (ID, TRANS_TYPE, VOU_CHR, VOU_NO, VOU_DATE) VALUES " +
            "(-8101, 'RECC', 'ZVT', 500, '2026-04-01'), (-8102, 'JRN', 'ZVT', 500, '2026-04-01'), (-8103, 'PAYB', 'ZVT', 500, '2026-04-01')");
    }

    public async Task DisposeAsync()
    {
        await Clean();
        ctx.Dispose();
    }

    private async Task Clean()
    {
        // The order matters: the T_VOUCHER_DET delete finds its rows through a subquery on the ZVT
        // vouchers, so it must run before those vouchers are deleted.
        foreach (string cSql in new[] {
                     "DELETE FROM @YEAR.T_JOURNAL WHERE VOU_CHR = 'ZVT'",
                     "DELETE FROM @YEAR.T_VOUCHER_BILL_ADJ WHERE BILL_ID BETWEEN -8109 AND -8101",
                     "DELETE FROM @YEAR.T_VOUCHER_DET WHERE VOUCHER_ID IN (SELECT ID FROM @YEAR.T_VOUCHER WHERE VOU_CHR = 'ZVT')",
                     "DELETE FROM @YEAR.T_VOUCHER WHERE VOU_CHR = 'ZVT'",
                     "DELETE FROM @YEAR.T_SAL_BILL WHERE ID BETWEEN -8109 AND -8101",
                     "DELETE FROM @YEAR.T_PUR_BILL WHERE ID BETWEEN -8109 AND -8101",
                     "DELETE FROM @YEAR.M_ACC_TYPE WHERE ID BETWEEN -8109 AND -8101",
                     "DELETE FROM @YEAR.M_ACCOUNT WHERE ID BETWEEN -8109 AND -8101" })
            await db.UpdateSqlAsync(cSql);
    }

    /// <summary>
    /// An enabled Add button is taken as the sign that the page has finished loading.
    /// </summary>
    private IRenderedComponent<Shared.MainLayout> Open<TPage>() where TPage : IComponent
    {
        var cut = ctx.RenderPage<TPage>();
        cut.WaitForAssertion(() => Assert.False(cut.Find(".pg-add").HasAttribute("disabled")), Wait);
        return cut;
    }

    /// <summary>Finds and works an element on the renderer's thread, so no render (the toasts' timers) comes in between.</summary>
    private static void Do(IRenderedComponent<Shared.MainLayout> cut, string cSel, Action<AngleSharp.Dom.IElement> act, string cText = null) =>
        cut.InvokeAsync(() => act(cut.FindAll(cSel).First(e => cText == null || e.TextContent.Contains(cText)))).GetAwaiter().GetResult();

    /// <summary>
    /// This predicts the number the page will propose: the highest VOU_NO for the type and prefix,
    /// plus one, or 1 when there is none. With COALESCE, "no prefix" matches a null VOU_CHR. With
    /// the seeded 500 rows, ZVT starts at 501 for RECC, JRN and PAYB.
    /// </summary>
    private async Task<string> NextNo(string cType, string cChr) => (await db.ExecScalerAsync<int>("SELECT COALESCE(MAX(VOU_NO), 0) + 1 " +
        "FROM @YEAR.T_VOUCHER WHERE TRANS_TYPE = @cType AND COALESCE(VOU_CHR, '') = @cChr", new { cType, cChr }, CommandType.Text)).ToString();

    /// <summary>Add; the next number for the type comes up, then the one for prefix ZVT; dated in the year; a line for the party.</summary>
    private async Task AddVoucher(IRenderedComponent<Shared.MainLayout> cut, string cType, string cAmount)
    {
        // Both numbers are read before Add, so they see every voucher saved so far; a second
        // voucher in the same test gets 502.
        string cNo = await NextNo(cType, ""), cZvtNo = await NextNo(cType, "ZVT");
        Do(cut, ".pg-add", e => e.Click());
        // The number appears only after Add has finished, so the check waits for it.
        cut.WaitForAssertion(() => Assert.Equal(cNo, cut.Find("#txt_VOU_CHR_no").GetAttribute("value")), Wait);
        // Changing the prefix must make the page propose the ZVT number in place of the unprefixed
        // one.
        Do(cut, "#txt_VOU_CHR", e => e.Change("ZVT"));
        cut.WaitForAssertion(() => Assert.Equal(cZvtNo, cut.Find("#txt_VOU_CHR_no").GetAttribute("value")), Wait);
        // This date lies inside the year, and 73 days after the bills dated 2026-04-03 that the
        // adjustment tests insert.
        Do(cut, "#txtVOU_DATE", e => e.Change("2026-06-15"));
        Do(cut, "#detGrid .dg-add", e => e.Click());
        Do(cut, "input[name=DET_ACC_ID]", e => e.Change("Zvt Party"));
        Do(cut, "input[name=NARRATION]", e => e.Change("Advance"));
        // With a null amount, the line is left open. Callers then either fill it through a bill
        // adjustment or save it empty to get "Amount is required!".
        if (cAmount == null) return;
        Do(cut, "input[name=AMOUNT]", e => e.Change(cAmount));
        Do(cut, "#detGrid .dg-ok", e => e.Click());
    }

    private static void Save(IRenderedComponent<Shared.MainLayout> cut, string cToast)
    {
        // Save is followed by three waits: for the toast text, then for Save to disappear (the
        // page has left edit mode), then for a detail row.
        Do(cut, ".pg-save", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains(cToast, cut.Markup), Wait);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".pg-save")), Wait);
        // Add and Edit reload the voucher as saved.
        cut.WaitForElement("#detGrid tr.dg-row", Wait);
    }

    /// <summary>
    /// The rows are ordered by VOU_NO, so the amounts in the assertions come in save order.
    /// </summary>
    private Task<List<T_JOURNAL>> Journal() =>
        db.GetDataAsync<T_JOURNAL>("SELECT * FROM @YEAR.T_JOURNAL WHERE VOU_CHR = 'ZVT' ORDER BY VOU_NO");

    [Fact]
    public async Task CashReceiptIsSavedFoundEditedAndDeletedWithItsJournal()
    {
        var cut = Open<RecCashEntry>();
        await AddVoucher(cut, "RECC", "1000");
        // The cash receipt page preselects the Cash account as the header.
        Assert.Equal("Cash", cut.Find("#cmbMAIN_ACC_ID option:checked").TextContent);
        Save(cut, "Entry Add Successfully.");
        await AddVoucher(cut, "RECC", "250");
        Save(cut, "Entry Add Successfully.");
        // Both receipts are posted: cash in CR_ID, the party in DR_ID (the posting convention of db/schema.sql).
        Assert.Equal([(1000m, 1, -8101), (250m, 1, -8101)], (await Journal()).Select(j => (j.AMOUNT, (int)j.CR_ID, (int)j.DR_ID)));

        Do(cut, ".pg-search", e => e.Click());
        Do(cut, "#txtsearchNo", e => e.Change("ZVT"));
        // The range 501 to 599 leaves out the seeded voucher 500.
        Do(cut, "#txtsearchNo_from", e => e.Change("501"));
        Do(cut, "#txtsearchNo_to", e => e.Change("599"));
        // This clicks the search-form button whose text contains "Jun"; both saved receipts are
        // dated in June.
        Do(cut, ".vb-form-search button", e => e.Click(), "Jun");
        // Exactly the two receipts saved above should be found.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".vb-form-search tr.dg-row").Count), Wait);
        // This opens the 1,000.00 receipt from the results.
        Do(cut, ".vb-form-search tr.dg-row", e => e.Click(), "1,000.00");
        cut.WaitForAssertion(() => Assert.Contains("1,000.00", cut.Find("#detGrid tr.dg-row").TextContent), Wait);

        Do(cut, ".pg-edit", e => e.Click());
        Do(cut, "#detGrid .dg-edit", e => e.Click());
        Do(cut, "input[name=AMOUNT]", e => e.Change("900"));
        Do(cut, "#detGrid .dg-ok", e => e.Click());
        Save(cut, "Entry Edit Successfully.");
        // Editing replaces the receipt's journal row instead of adding one, so 900 and 250 remain.
        Assert.Equal([900m, 250m], (await Journal()).Select(j => j.AMOUNT));
        Do(cut, ".pg-edit", e => e.Click());
        Do(cut, "#detGrid .dg-edit", e => e.Click());
        Do(cut, "input[name=AMOUNT]", e => e.Change("5"));
        // Cancel throws away the unsaved 5, so the row still shows the saved 900.
        Do(cut, ".pg-cancel", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("900.00", cut.Find("#detGrid tr.dg-row").TextContent), Wait);
        Do(cut, ".pg-delete", e => e.Click());
        Save(cut, "Entry Delete Successfully.");
        // Deleting the voucher also removes its journal row.
        Assert.Equal([250m], (await Journal()).Select(j => j.AMOUNT));
        cut.WaitForAssertion(() => Assert.Equal("/ 1", cut.Find(".pg-count").TextContent), Wait);
    }

    [Fact]
    public async Task SaveRefusesAUsedNumberADateOutsideTheYearAndNoAmount()
    {
        var cut = Open<RecCashEntry>();
        await AddVoucher(cut, "RECC", "100");
        Save(cut, "Entry Add Successfully.");
        // This is the number the first voucher was saved under, probably 501, which the second
        // voucher reuses.
        string cNo = cut.Find("#txt_VOU_CHR_no").GetAttribute("value");
        await AddVoucher(cut, "RECC", null);
        Do(cut, "#txt_VOU_CHR_no", e => e.Change(cNo));
        // This date falls after the year that ends 31-03-27.
        Do(cut, "#txtVOU_DATE", e => e.Change("2027-04-01"));
        // Save is clicked directly, not through Save, because this save must fail and the page
        // stays in edit mode.
        Do(cut, ".pg-save", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains($"Voucher No. ZVT {cNo} already exist!", cut.Markup), Wait);
        // All three errors are reported from the same Save click.
        Assert.Contains("Date 01-04-27, should be between 01-04-26 and 31-03-27!", cut.Markup);
        Assert.Contains("Amount is required!", cut.Markup);
        // Only the first voucher was posted.
        Assert.Single(await Journal());
    }

    [Fact]
    public async Task JournalSavedWithCreditPostsTheHeaderAsTheCreditSide()
    {
        var cut = Open<JournalEntry>();
        await AddVoucher(cut, "JRN", "500");
        // Credit is the default side on a new journal.
        Assert.True(cut.Find("#radPAY_TYPE_1").HasAttribute("checked"));
        Assert.Equal(("Credit A/c.", "Debit A/c."), (cut.Find("label[for=cmbMAIN_ACC_ID]").TextContent, cut.Find("#detGrid th").NextElementSibling.TextContent.Trim()));
        // The Zvt Bank account becomes the header, and the line keeps the Zvt Party account.
        Do(cut, "#cmbMAIN_ACC_ID", e => e.Change("-8102"));
        Save(cut, "Entry Add Successfully.");
        // The screen's credit side is kept in DR_ID.
        var jrn = Assert.Single(await Journal());
        Assert.Equal((-8102, -8101), (jrn.DR_ID, jrn.CR_ID));

        // ?EntryID= opens it alone (no Add), with its side.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/journal?EntryID={jrn.LINK_ID}");
        // The page is rendered again after navigating, so it reads EntryID from the URL.
        cut = ctx.RenderPage<JournalEntry>();
        cut.WaitForAssertion(() => Assert.Equal("-8102", cut.Find("#cmbMAIN_ACC_ID").GetAttribute("value")), Wait);
        Assert.True(cut.Find("#radPAY_TYPE_1").HasAttribute("checked"));
        // A voucher opened by EntryID has no Add button.
        Assert.Empty(cut.FindAll(".pg-add"));
    }

    [Theory]
    [InlineData("RECC", "T_SAL_BILL")]
    [InlineData("PAYB", "T_PUR_BILL")]
    public async Task AdjustingAPendingBillReducesItsOutstanding(string cType, string cBillTable)
    {
        // Dated 73 days before the voucher: receipts add the page's REC_LATE_1 interest (12 % for 31 to 90 days).
        await db.UpdateSqlAsync($"INSERT INTO @YEAR.{cBillTable} VALUES (-8101, 'Z', 7, '2026-04-03', -8101, 0, {(cType == "RECC" ? 3 : 1)}, 10000, 0)");
        // The payment page here is the bank one, so its header is labelled Bank A/c.
        var cut = cType == "RECC" ? Open<RecCashEntry>() : Open<PayBankEntry>();
        if (cType == "PAYB") Assert.Equal(("Bank A/c.", "Debit A/c."), (cut.Find("label[for=cmbMAIN_ACC_ID]").TextContent, cut.Find("#detGrid th").NextElementSibling.TextContent.Trim()));
        await AddVoucher(cut, cType, null);
        // This click opens the modal that lists the party's pending bills.
        Do(cut, "buttom", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Z/7", cut.Find(".vb-modal").TextContent), Wait);
        // This ticks the only bill listed, Z/7.
        Do(cut, ".vb-modal .dg-check", e => e.Change(true));
        Do(cut, ".dlg-ok", e => e.Click());
        // Worked example: 10000 plus 12 % for 73 of 365 days is 10000 + 240 = 10240 for the
        // receipt. The payment gets no interest, so it stays at 10000.
        decimal nAmt = cType == "RECC" ? 10240m : 10000m;
        Assert.Equal(nAmt, decimal.Parse(cut.Find("input[name=AMOUNT]").GetAttribute("value")));
        Do(cut, "#detGrid .dg-ok", e => e.Click());
        Save(cut, "Entry Add Successfully.");
        // RCVD_AMOUNT grows by the bill's 10000 only; the interest is not counted as received.
        Assert.Equal(10000m, await db.ExecScalerAsync<decimal>($"SELECT RCVD_AMOUNT FROM @YEAR.{cBillTable} WHERE ID = -8101"));
        Assert.Equal([nAmt], (await Journal()).Select(j => j.AMOUNT));
        Do(cut, ".pg-delete", e => e.Click());
        Save(cut, "Entry Delete Successfully.");
        // Deleting the voucher restores the bill to unpaid and removes its adjustment row.
        Assert.Equal(0m, await db.ExecScalerAsync<decimal>($"SELECT RCVD_AMOUNT FROM @YEAR.{cBillTable} WHERE ID = -8101"));
        Assert.Equal(0, await db.ExecScalerAsync<int>("SELECT COUNT(*) FROM @YEAR.T_VOUCHER_BILL_ADJ WHERE BILL_ID = -8101"));
    }

    [Fact]
    public async Task EachLineKeepsItsOwnAdjustments()
    {
        await db.UpdateSqlAsync("INSERT INTO @YEAR.T_SAL_BILL VALUES (-8101, 'Z', 7, '2026-04-03', -8101, 0, 3, 10000, 0), (-8102, 'Z', 8, '2026-04-03', -8101, 0, 3, 5000, 0)");
        var cut = Open<RecCashEntry>();
        await AddVoucher(cut, "RECC", null);
        Do(cut, "buttom", e => e.Click());
        // Both inserted bills are listed in the modal.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".vb-modal .dg-check").Count), Wait);
        // Only the Z/7 row is ticked, so the first line adjusts just that bill.
        Do(cut, ".vb-modal tr.dg-row", e => e.QuerySelector(".dg-check").Change(true), "Z/7");
        Do(cut, ".dlg-ok", e => e.Click());
        Do(cut, "#detGrid .dg-ok", e => e.Click());
        // The second line picks its bill through the adjustment grid's own Add and the Bill No. button, then adjusts less.
        Do(cut, "#detGrid .dg-add", e => e.Click());
        Do(cut, "input[name=DET_ACC_ID]", e => e.Change("Zvt Party"));
        Do(cut, "#adjBillDet .dg-add", e => e.Click());
        // The Bill No. button in the new adjustment row opens the modal for this line.
        Do(cut, "#adjBillDet .dg-cellbtn", e => e.Click());
        // Z/7 was already taken by the first line, and the wait is on Z/8 being listed.
        cut.WaitForAssertion(() => Assert.Contains("Z/8", cut.Find(".vb-modal").TextContent), Wait);
        Do(cut, ".vb-modal .dg-check", e => e.Change(true));
        Do(cut, ".dlg-ok", e => e.Click());
        Do(cut, "#adjBillDet .dg-edit", e => e.Click());
        Do(cut, "input[name=ADJ_AMT]", e => e.Change("3000"));
        // The line's AMOUNT follows its adjusted amount.
        Assert.Equal("3000", cut.Find("#detGrid input[name=AMOUNT]").GetAttribute("value"));
        Do(cut, "#detGrid .dg-ok", e => e.Click());
        Save(cut, "Entry Add Successfully.");
        // The expected values are 3000 less 120, which is 12 % for 73 days on the whole 5000,
        // giving 2880. The first line is 10240 with 10000 received. The rows come in BILL_ID
        // order, -8102 first.
        Assert.Equal([(3000m, 2880m), (10240m, 10000m)], await db.GetDataAsync<(decimal, decimal)>("SELECT VD.AMOUNT, B.RCVD_AMOUNT FROM @YEAR.T_VOUCHER_BILL_ADJ BA " +
            "JOIN @YEAR.T_VOUCHER_DET VD ON VD.ID = BA.VOU_DET_ID JOIN @YEAR.T_SAL_BILL B ON B.ID = BA.BILL_ID WHERE BA.BILL_ID < -8100 ORDER BY BA.BILL_ID"));
        // Saved again after Edit: both lines' adjustments are already there.
        Do(cut, ".pg-edit", e => e.Click());
        // The save after Edit, with no changes, must succeed even though both lines' adjustments
        // are already stored.
        Save(cut, "Entry Edit Successfully.");
    }
}
