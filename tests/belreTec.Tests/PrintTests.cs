// Voucher print (ACCPrints) against the test database; the file is read back from the saveFile call.
// Rows made here have IDs below -9100 (account, vouchers, lines) and are removed after the test.
using System.Data;
using Bunit;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using belreTec.Prints;
using valbemexBlazor;
using Xunit;

namespace belreTec.Tests;

public class PrintTests : IAsyncLifetime
{
    private readonly BunitContext ctx = TestDb.NewContext();
    private ISqlDB db;

    public async Task InitializeAsync()
    {
        db = ctx.Services.GetRequiredService<ISqlDB>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
        // The template ships in src/wwwroot/prints; the program looks for it in wwwroot/prints beside itself.
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "src", "wwwroot", "prints"))) root = root.Parent;
        string cDir = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "wwwroot", "prints")).FullName;
        File.Copy(Path.Combine(root.FullName, "src", "wwwroot", "prints", "VouPrint.xlsx"), Path.Combine(cDir, "VouPrint.xlsx"), true);
    }

    public async Task DisposeAsync()
    {
        await db.UpdateSqlAsync("DELETE FROM @YEAR.T_VOUCHER_DET WHERE ID < -9100; DELETE FROM @YEAR.T_VOUCHER WHERE ID < -9100; " +
                                "DELETE FROM @YEAR.M_ACCOUNT WHERE ID < -9100");
        ctx.Dispose();
    }

    [Fact]
    public async Task TwoReceiptsPrintInOneFileWithTheirAmountsInWords()
    {
        // Two saved cash receipts from one party: 300 in two lines and 50.50 in one.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_ACCOUNT (ID, ACC_NAME) VALUES (-9101, @party); " +
            "INSERT INTO @YEAR.T_VOUCHER (ID, TRANS_TYPE, PAY_TYPE, VOU_CHR, VOU_NO, VOU_DATE, ACC_ID, NET_AMOUNT) VALUES " +
            "(-9101, 'RECC', true, 'ZPR', 1, '2026-05-01', 1, 300), (-9102, 'RECC', true, 'ZPR', 2, '2026-05-02', 1, 50.50); " +
            "INSERT INTO @YEAR.T_VOUCHER_DET (ID, VOUCHER_ID, SR_NO, DR_ID, CR_ID, AMOUNT, NARRATION) VALUES " +
            "(-9103, -9101, 1, -9101, 1, 100, 'line one'), (-9104, -9101, 2, -9101, 1, 200, 'line two'), " +
            "(-9105, -9102, 1, -9101, 1, 50.50, 'line three')",
            new { party = "Print Test Party" }, CommandType.Text);

        ctx.JSInterop.SetupVoid("saveFile", _ => true);
        using var print = new ACCPrints(db, ctx.JSInterop.JSRuntime);
        Assert.True(await print.RecVouPrint("-9101,-9102", "receiptcash", 0, 0, 2, 1));

        var call = ctx.JSInterop.Invocations["saveFile"].Single();
        using var wb = new XLWorkbook(new MemoryStream(Convert.FromBase64String((string)call.Arguments[1])));
        string Text(string sheet) => string.Join("|", wb.Worksheet(sheet).CellsUsed().Select(c => c.GetFormattedString()));
        Assert.Equal(2, wb.Worksheets.Count);
        Assert.Contains("line one", Text("-9101"));
        Assert.Contains("line two", Text("-9101"));
        Assert.Contains("Print Test Party", Text("-9101"));
        Assert.Contains("રૂપિયા ત્રણ સો.", Text("-9101"));
        Assert.Contains("line three", Text("-9102"));
        Assert.Contains("રૂપિયા પચાસ અને પચાસ પૈસા.", Text("-9102"));

        // The journal has no print setup.
        Assert.False(await print.RecVouPrint("-9101", "journal"));
    }
}
