using System.Data;
using Bunit;
using ClosedXML.Excel;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using belreTec.Prints;
using valbemexBlazor;
using Xunit;

namespace belreTec.Tests;

public class PrintTests : BunitContext
{
    [Fact]
    public async Task RecVouPrint_puts_both_receipts_and_their_amounts_in_words_in_one_file()
    {
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build());
        Program.AddServices(Services);
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<string>("getSessionValue", "YEAR_DB").SetResult("acc2026");
        JSInterop.Setup<string>("getSessionValue", "COMPANY_DB").SetResult("belre");
        var db = Services.GetRequiredService<ISqlDB>();
        await db.SetJS(JSInterop.JSRuntime);

        // The template ships in src/wwwroot/prints; the program looks for it beside itself.
        var src = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(src.FullName, "src", "wwwroot", "prints", "VouPrint.xlsx"))) src = src.Parent;
        Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "wwwroot", "prints"));
        File.Copy(Path.Combine(src.FullName, "src", "wwwroot", "prints", "VouPrint.xlsx"), Path.Combine(AppContext.BaseDirectory, "wwwroot", "prints", "VouPrint.xlsx"), true);

        // Two saved cash receipts from one party: 300 in two lines and 50.50 in one.
        await db.UpdateSqlAsync("DELETE FROM @YEAR.T_VOUCHER_DET WHERE VOUCHER_ID IN (30901, 30902); DELETE FROM @YEAR.T_VOUCHER WHERE ID IN (30901, 30902); " +
            "DELETE FROM @YEAR.M_ACCOUNT WHERE ID = 30901; " +
            "INSERT INTO @YEAR.M_ACCOUNT (ID, ACC_NAME) VALUES (30901, @party); " +
            "INSERT INTO @YEAR.T_VOUCHER (ID, TRANS_TYPE, PAY_TYPE, VOU_CHR, VOU_NO, VOU_DATE, ACC_ID, NET_AMOUNT) VALUES " +
            "(30901, 'RECC', true, 'PT', 1, '2026-05-01', 1, 300), (30902, 'RECC', true, 'PT', 2, '2026-05-02', 1, 50.50); " +
            "INSERT INTO @YEAR.T_VOUCHER_DET (ID, VOUCHER_ID, SR_NO, DR_ID, CR_ID, AMOUNT, NARRATION) VALUES " +
            "(30903, 30901, 1, 30901, 1, 100, 'line one'), (30904, 30901, 2, 30901, 1, 200, 'line two'), (30905, 30902, 1, 30901, 1, 50.50, 'line three');",
            new { party = "Print Test Party" }, CommandType.Text);

        using var print = new ACCPrints(db, JSInterop.JSRuntime);
        Assert.True(await print.RecVouPrint("30901,30902", "receiptcash", 0, 0, 2, 1));

        var call = JSInterop.Invocations["saveFile"].Single();
        using var wb = new XLWorkbook(new MemoryStream(Convert.FromBase64String((string)call.Arguments[1])));
        string Text(string sheet) => string.Join("|", wb.Worksheet(sheet).CellsUsed().Select(c => c.GetFormattedString()));
        Assert.Equal(2, wb.Worksheets.Count);
        Assert.Contains("line one", Text("30901"));
        Assert.Contains("line two", Text("30901"));
        Assert.Contains("રૂપિયા ત્રણ સો.", Text("30901"));
        Assert.Contains("line three", Text("30902"));
        Assert.Contains("રૂપિયા પચાસ અને પચાસ પૈસા.", Text("30902"));

        // The journal has no print setup.
        Assert.False(await print.RecVouPrint("30901", "journal"));
    }
}
