// The stub data layer (Sql_DB, SqlRewrite, Common_Service) through the program's services, against the test database.
// Rows made here have IDs -9001 to -9099 (accounts, bills), VOU_CHR 'ZDL' (vouchers) or CODE 'ZDL' and are removed after each test.
using System.Data;
using belreTec.Model;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using Xunit;

namespace belreTec.Tests;

public class DataLayerTests : IAsyncLifetime
{
    /// <summary>
    /// Each test gets its own instance of this class under xUnit, and so its own bUnit context; the
    /// three services below come from this context's provider, and InitializeAsync fills them
    /// before any test body runs.
    /// </summary>
    private readonly BunitContext ctx = TestDb.NewContext();
    private ISqlDB db;
    private IAccount_Services acc;
    private ICommon_Service cmn;

    /// <summary>
    /// All three services get the context's JS runtime through SetJS before use, as the program's
    /// pages do before their first query.
    /// </summary>
    public async Task InitializeAsync()
    {
        db = ctx.Services.GetRequiredService<ISqlDB>();
        acc = ctx.Services.GetRequiredService<IAccount_Services>();
        cmn = ctx.Services.GetRequiredService<ICommon_Service>();
        await db.SetJS(ctx.JSInterop.JSRuntime);
        await acc.SetJS(ctx.JSInterop.JSRuntime);
        await cmn.SetJS(ctx.JSInterop.JSRuntime);
    }

    /// <summary>
    /// The deletes run child rows before parent rows. Journal rows and voucher lines go before
    /// vouchers, and bills, members and account types go before accounts. A row that points at a
    /// ZDL voucher or at an account from -9001 to -9099 is thus gone before its parent is.
    /// </summary>
    public async Task DisposeAsync()
    {
        // DELETE without FROM, as the given SQL writes it.
        foreach (string cSql in new[] {
                     "DELETE @YEAR.[T_JOURNAL] WHERE VOU_CHR = 'ZDL'",
                     "DELETE @YEAR.[T_VOUCHER_DET] WHERE VOUCHER_ID IN (SELECT ID FROM @YEAR.T_VOUCHER WHERE VOU_CHR = 'ZDL')",
                     "DELETE @YEAR.[T_VOUCHER] WHERE VOU_CHR = 'ZDL'",
                     "DELETE @YEAR.[M_DEPARTMENT] WHERE CODE = 'ZDL'",
                     "DELETE @YEAR.[T_SAL_BILL] WHERE ID BETWEEN -9099 AND -9001",
                     "DELETE @YEAR.[M_MEMBER] WHERE ID BETWEEN -9099 AND -9001",
                     "DELETE @YEAR.[M_ACC_TYPE] WHERE ID BETWEEN -9099 AND -9001",
                     "DELETE @YEAR.[M_ACCOUNT] WHERE ID BETWEEN -9099 AND -9001" })
            await db.UpdateSqlAsync(cSql);
        // Disposed only after the cleanup, since db was taken from this context's services.
        ctx.Dispose();
    }

    /// <summary>
    /// ACC_CODE is the negated ID, so Acc(-9002, ...) gets code 9002, which the bank list shows as
    /// its code and name prefix. The area is 1 unless a test changes it afterwards, as
    /// OtherTSqlFormsOfThePagesRun does.
    /// </summary>
    private static M_ACCOUNT Acc(short id, string name, string types) =>
        new() { ID = id, ACC_CODE = -id, ACC_NAME = name, AREA_ID = 1, ACC_TYPE_IDs = types };

    /// <summary>Saves an account as the master pages do: its M_ACCOUNT and M_ACC_TYPE rows in one batch.</summary>
    private async Task AddAccount(M_ACCOUNT row)
    {
        // Batch rule: Beging starts the batch, AddSql queues statements and End runs them,
        // returning "" on success or the error text otherwise (see
        // FailedBatchLeavesNothingBehind). Both inserts take the same row and null as the old row,
        // since an insert has nothing to compare.
        db.Beging();
        db.AddSql(db.GetUpdateSql("@YEAR.[M_ACCOUNT]", AEDVStatus.Insert, row, null));
        db.AddSql(db.GetUpdateSql("@YEAR.[M_ACC_TYPE]", AEDVStatus.Insert, row, null));
        Assert.Equal("", await db.End());
    }

    [Fact]
    public async Task AccountListsFollowTheTypeFilters()
    {
        // The types 1, 4 and 6 are what the Debtor, CashBank and Members filters below find. The
        // member also needs the M_MEMBER row with CODE_NO 77, whose number the member list shows.
        await AddAccount(Acc(-9001, "Zdl Debtor", "1"));
        await AddAccount(Acc(-9002, "Zdl Bank", "4"));
        await AddAccount(Acc(-9003, "Zdl Member", "6"));
        await db.UpdateSqlAsync("INSERT INTO @YEAR.M_MEMBER (ID, CODE_NO) VALUES (-9003, 77)");
        // Only rows made here have IDs below -9000, so rows already in the shared database stay
        // out and the single-row asserts hold.
        const string cMine = "A.ID < -9000";

        Assert.Equal(["Zdl Debtor"], (await acc.GetAccList(AccTypes.Debtor, cMine)).Select(x => x.ACC_NAME));
        // With the third argument true, the list also fills USE_AS and OPEN_TYPE, and it prefixes
        // the name with the code and appends the area name.
        AccList bank = Assert.Single(await acc.GetAccList(AccTypes.CashBank, cMine, true));
        Assert.Equal(("9002", "9002-Zdl Bank - Navrangpura", "Bank", "Cr."), (bank.ACC_CODE, bank.ACC_NAME, bank.USE_AS, bank.OPEN_TYPE));
        // M_MEMBER is found through IF EXISTS .. sys.tables, so the member's code comes from it.
        AccList member = Assert.Single(await acc.GetAccList(AccTypes.Members, cMine, true));
        Assert.Equal(("77", "77-Zdl Member - Navrangpura"), (member.ACC_CODE, member.ACC_NAME));
        Assert.Equal(["\u00A0Z\u00A0 2"], await acc.GetNameChars(AccTypes.All, cMine));
        Assert.Equal(["\u00A0Z\u00A0 1"], await acc.GetNameChars([AccTypes.Bank, AccTypes.Loans], cMine));
    }

    [Fact]
    public async Task VoucherListAndPendingBillsShowTheirRows()
    {
        await AddAccount(Acc(-9001, "Zdl Party", "1"));
        // Bill -9001 is ten days old with 500 net and 200 received. Bill -9002 is fully paid (100
        // of 100) and has no TRANS_CHR.
        await db.UpdateSqlAsync("INSERT INTO @YEAR.T_SAL_BILL (ID, TRANS_CHR, TRANS_NO, TRANS_DATE, CUSTOMER_ID, PAY_TYPE, TOT_NET_AMT, RCVD_AMOUNT) VALUES " +
            "(-9001, 'A', 12, CURRENT_DATE - 10, -9001, 3, 500, 200), (-9002, NULL, 13, CURRENT_DATE, -9001, 3, 100, 100)");
        // Only the bill with something left is listed. It has OS_AMT 500 - 200 = 300, BILL_NO
        // "A/12" from TRANS_CHR and TRANS_NO, and TOT_DAYS 10 from CURRENT_DATE - 10.
        V_BILL_VIEW bill = Assert.Single(await acc.GetPendingBill(-9001, "RECC"));
        Assert.Equal(("A/12", (short)10, 300m, "Zdl Party"), (bill.BILL_NO, bill.TOT_DAYS, bill.OS_AMT, bill.PARTY));

        // PAY_TYPE true comes back as "Cash" and TRANS_TYPE RECC as "Cash Receipt", both read by
        // the list in the assert below.
        var vou = new T_VOUCHER { ID = await db.GetNewIDAsync("", "TRANS_ID"), TRANS_TYPE = "RECC", PAY_TYPE = true, VOU_CHR = "ZDL", VOU_NO = 1, VOU_DATE = new(2026, 4, 2), ACC_ID = -9001 };
        await db.UpdateAutoAsync("@YEAR.[T_VOUCHER]", AEDVStatus.Add, vou, null);
        VoucherList row = Assert.Single(await acc.GetVoucherList("TRANS_TYPE = 'RECC' AND VOU_CHR = 'ZDL'"));
        Assert.Equal((vou.ID, "Cash Receipt", "Cash", "Zdl Party"), (row.ID, row.STD_VALUE, row.PAY_TYPE, row.ACC_NAME));
    }

    [Fact]
    public async Task UpdateAutoAsyncAddsChangesAndRemovesARow()
    {
        var dept = new M_DEPARTMENT { CODE = "ZDL", DEPARTMENT = "Zdl Dept", DEPT_TYPE_ID = 1 };
        const string cSql = "SELECT * FROM @YEAR.M_DEPARTMENT WHERE CODE = 'ZDL'";
        await db.UpdateAutoAsync("@YEAR.[M_DEPARTMENT]", AEDVStatus.Add, dept, null);
        // The insert's identity key is handed back to the row, as DepartmentMst and ProcessMst use it.
        Assert.Equal(dept.ID, Assert.Single(await db.GetDataAsync<M_DEPARTMENT>(cSql)).ID);

        // The copy keeps the values from before the change, so Edit can compare the old row with
        // the new one. The Delete below also passes this old row.
        M_DEPARTMENT old = db.CopyClass(dept);
        dept.DEPARTMENT = "Zdl Dept 2";
        dept.IS_ACTIVE = false;
        await db.UpdateAutoAsync("@YEAR.[M_DEPARTMENT]", AEDVStatus.Edit, dept, old);
        M_DEPARTMENT saved = Assert.Single(await db.GetDataAsync<M_DEPARTMENT>(cSql));
        Assert.Equal(("Zdl Dept 2", false), (saved.DEPARTMENT, saved.IS_ACTIVE));

        await db.UpdateAutoAsync("@YEAR.[M_DEPARTMENT]", AEDVStatus.Delete, dept, old);
        // The explicit null parameters and CommandType.Text are the same query as the two-argument
        // calls above, in their long form.
        Assert.Empty(await db.GetDataAsync<M_DEPARTMENT>(cSql, null, CommandType.Text));
    }

    /// <summary>Saves a voucher as AccTranEntry does: header, line differences and the journal posting in one batch.</summary>
    private async Task<string> SaveVoucher(AEDVStatus status, T_VOUCHER vou, T_VOUCHER old, List<T_VOUCHER_DET> dets, List<T_VOUCHER_DET> oldDets)
    {
        // Only lines with an ID below 1 get a new TRANS_ID, one call per line. Lines kept from an
        // earlier save keep their ID, so Edit can match them against oldDets. A new Line has ID 0
        // and always gets one.
        foreach (T_VOUCHER_DET row in dets) if (row.ID < 1) row.ID = await db.GetNewIDAsync("", "TRANS_ID", 1);
        db.Beging();
        db.AddSql(db.GetUpdateSql("@YEAR.[T_VOUCHER]", status, vou, old));
        // Given lists, GetUpdateSql writes the differences between dets and oldDets. The journal
        // call follows the header and the lines in the same batch, with the type quoted by toSql.
        db.AddSql(db.GetUpdateSql("@YEAR.[T_VOUCHER_DET]", status, dets, oldDets));
        db.AddSql($"EXEC @YEAR.[UPDATE_JOURNAL] {vou.TRANS_TYPE.toSql("S", true)}, {vou.ID}");
        return await db.End();
    }

    /// <summary>
    /// Debit and credit account 1 with currency 'R'. The edit test reads 'R' back for both lines it
    /// keeps.
    /// </summary>
    private static T_VOUCHER_DET Line(T_VOUCHER vou, short nSr, decimal nAmount) =>
        new() { VOUCHER_ID = vou.ID, SR_NO = nSr, DR_ID = 1, CR_ID = 1, AMOUNT = nAmount, CURRENCY = 'R' };

    [Fact]
    public async Task VoucherBatchSavesLineDifferencesAndPostsTheJournal()
    {
        // ISNULL lets a NULL VOU_CHR compare as empty. GetMaxNoAsync gives the next number: 1
        // while no ZDL journal voucher exists, and 2 once voucher 1 is saved, as checked after the
        // edit.
        const string cNoWhr = "TRANS_TYPE = 'JRN' AND ISNULL(VOU_CHR,'') = 'ZDL'";
        // The print-id list of AccTranEntry (DECLARE @X / SELECT @X +=).
        const string cIds = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(V.ID) + ',' FROM @YEAR.T_VOUCHER V " +
                            " WHERE ISNULL(V.VOU_CHR,'') = 'ZDL'  AND V.TRANS_TYPE = 'JRN'  AND V.VOU_NO BETWEEN 1 AND 5; SELECT @X;";
        var vou = new T_VOUCHER { ID = await db.GetNewIDAsync("", "TRANS_ID"), TRANS_TYPE = "JRN", VOU_CHR = "ZDL", VOU_DATE = new(2026, 4, 2), ACC_ID = 1 };
        vou.VOU_NO = await db.GetMaxNoAsync("@YEAR.T_VOUCHER", "VOU_NO", cNoWhr);
        Assert.Equal(1, vou.VOU_NO);
        List<T_VOUCHER_DET> dets = [Line(vou, 1, 100), Line(vou, 2, 50)];
        Assert.Equal("", await SaveVoucher(AEDVStatus.Add, vou, null, dets, []));
        // IDs taken after the voucher's come out larger, one per line in order.
        Assert.True(dets[0].ID > vou.ID && dets[1].ID > dets[0].ID);

        T_VOUCHER old = db.CopyClass(vou);
        List<T_VOUCHER_DET> oldDets = db.CopyClass(dets);
        vou.REMARKS = "changed";
        dets[0].AMOUNT = 120;
        dets.RemoveAt(1);
        dets.Add(Line(vou, 3, 30));
        Assert.Equal("", await SaveVoucher(AEDVStatus.Edit, vou, old, dets, oldDets));
        Assert.Equal([120m, 30m], await db.GetDataAsync<decimal>($"SELECT AMOUNT FROM @YEAR.T_JOURNAL WHERE LINK_ID = {vou.ID} ORDER BY SR_NO"));
        Assert.Equal(['R', 'R'], (await db.GetDataAsync<T_VOUCHER_DET>($"SELECT VD.* FROM @YEAR.T_VOUCHER_DET VD WHERE VD.VOUCHER_ID = {vou.ID}")).Select(x => x.CURRENCY));
        Assert.Equal("changed", (await db.GetDataAsync<T_VOUCHER>($"SELECT V.* FROM @YEAR.T_VOUCHER V WHERE V.ID = {vou.ID}"))[0].REMARKS);
        Assert.Equal(2, await db.GetMaxNoAsync("@YEAR.T_VOUCHER", "VOU_NO", cNoWhr));
        // @X starts as '' and each matching voucher numbered 1 to 5 adds "ID,". One voucher gives
        // "ID," with a trailing comma, and after the delete no row adds anything, so the result is
        // "".
        Assert.Equal($"{vou.ID},", db.ExecScaler<string>(cIds));

        Assert.Equal("", await SaveVoucher(AEDVStatus.Delete, vou, old, dets, oldDets));
        Assert.Equal(0, await db.ExecScalerAsync<int>($"SELECT COUNT(*) FROM @YEAR.T_VOUCHER_DET WHERE ID IN ({dets[0].ID}, {dets[1].ID}, {oldDets[1].ID})"));
        Assert.Equal(0, await db.ExecScalerAsync<int>($"SELECT COUNT(*) FROM @YEAR.T_JOURNAL WHERE LINK_ID = {vou.ID}"));
        Assert.Equal("", db.ExecScaler<string>(cIds));
    }

    [Fact]
    public async Task FailedBatchLeavesNothingBehind()
    {
        var vou = new T_VOUCHER { ID = await db.GetNewIDAsync("", "TRANS_ID"), TRANS_TYPE = "JRN", VOU_CHR = "ZDL", VOU_NO = 1, VOU_DATE = new(2026, 4, 3) };
        List<T_VOUCHER_DET> dets = [Line(vou, 1, 10)];
        db.Beging();
        db.AddSql(db.GetUpdateSql("@YEAR.[T_VOUCHER]", AEDVStatus.Add, vou, null));
        db.AddSql($"EXEC @YEAR.[UPDATE_JOURNAL] 'JRN', {vou.ID}");
        // The third statement names a table that does not exist, so End returns the error text,
        // which holds the table name in lower case.
        db.AddSql("INSERT INTO @YEAR.Z_NO_SUCH_TABLE (ID) VALUES (1)");
        Assert.Contains("z_no_such_table", await db.End());
        // The voucher insert queued before the failing statement must not be kept either.
        Assert.Equal(0, await db.ExecScalerAsync<int>($"SELECT COUNT(*) FROM @YEAR.T_VOUCHER WHERE ID = {vou.ID}"));
        // The failed batch is gone: the next one holds only its own statements.
        Assert.Equal("", await SaveVoucher(AEDVStatus.Add, vou, null, dets, []));
    }

    [Fact]
    public async Task OtherTSqlFormsOfThePagesRun()
    {
        M_ACCOUNT row = Acc(-9001, "Zdl Pin", "1");
        row.AREA_ID = -9001;
        row.PINCODE = "380001";
        await AddAccount(row);
        // TOP 1 with ORDER BY 1 DESC gives the highest PIN of the area. An area with no row gives
        // null for a string.
        Assert.Equal("380001", db.ExecScaler<string>("SELECT TOP 1 PINCODE FROM @YEAR.M_ACCOUNT WHERE AREA_ID = -9001 AND PINCODE IS NOT NULL ORDER BY 1 DESC"));
        Assert.Null(db.ExecScaler<string>("SELECT TOP 1 PINCODE FROM @YEAR.M_ACCOUNT WHERE AREA_ID = -9002 AND PINCODE IS NOT NULL ORDER BY 1 DESC"));
        // For a class type, a query with no row also gives null.
        Assert.Null(await db.ExecScalerAsync<M_PRINT_SETUP>("SELECT TOP 1 SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, DEFAULT_PRINTER, NO_OF_COPY FROM @YEAR.M_PRINT_SETUP " +
            " WHERE MENU_NAME = 'zdl'  AND ISNULL(BOOK_ID,0) = 0  AND ISNULL(TAX_TYPE,0) = 1"));

        // OBJECT_ID is read as int? and is above 0 for an existing table. The next query turns the
        // null of a missing table into 0 with ISNULL.
        Assert.True(await db.ExecScalerAsync<int?>("SELECT OBJECT_ID('@YEAR.T_VOUCHER_BILL_ADJ')") > 0);
        Assert.Equal(0, await db.ExecScalerAsync<int>("SELECT ISNULL(OBJECT_ID('@YEAR.M_NO_SUCH_TABLE'),0) as ID"));

        // AccHeadTree's recursive CTE (WITH without RECURSIVE): sub-heads take their root's type.
        var heads = await db.GetDataAsync<M_ACC_HEAD>(@"WITH HD_TYPE (ID, HEAD_NAME, P_HEAD_ID, HEAD_TYPE, SORT_NO, LINK_ID) AS (
                SELECT H.ID, H.HEAD_NAME, H.P_HEAD_ID, H.HEAD_TYPE, H.SORT_NO, H.ID LINK_ID FROM @YEAR.M_ACC_HEAD H WHERE P_HEAD_ID = 0 AND IS_ACTIVE = 1
                AND H.HEAD_TYPE IN ('BL','BA')
                UNION ALL
                SELECT H.ID, H.HEAD_NAME, H.P_HEAD_ID, PH.HEAD_TYPE, H.SORT_NO, PH.LINK_ID FROM @YEAR.M_ACC_HEAD H JOIN HD_TYPE PH ON H.P_HEAD_ID = PH.ID WHERE H.IS_ACTIVE = 1)
            SELECT * FROM HD_TYPE ORDER BY LINK_ID, SORT_NO");
        // A root has P_HEAD_ID 0, so a row with P_HEAD_ID above 0 and LINK_ID 2 can only come from
        // the UNION ALL part, under root head 2.
        Assert.Contains(heads, x => x.P_HEAD_ID > 0 && x.LINK_ID == 2);

        // A stored procedure: a set-returning function called with the members as named arguments.
        Assert.Equal([3, 1], await db.GetDataAsync<int>("@YEAR.[StrSplit]", new { p_list = "3, 1", p_delim = ", " }, CommandType.StoredProcedure));
        // Only checks that the call returns a list, not its rows. The members of the object are
        // the parameter names, with nCompanyID passed as a short.
        Assert.NotNull(await db.GetDataAsync<M_TRL_BAL>("@YEAR.GET_TRIAL_BAL", new { fromDate = "2026-04-01", toDate = "2027-03-31", nCompanyID = (short)1 }, CommandType.StoredProcedure));
    }

    [Fact]
    public async Task CommonServiceReadsListsYearsAndSettings()
    {
        // The where text starts with " AND", so it joins a condition after the list-name filter.
        // The four values must come in this order.
        Assert.Equal(["Cash", "Bank", "Sales", "Purchase"], (await cmn.GetStdList("ACC_AS", "", " AND GROUP_OF = 'BOOK' AND STD_ID < 9")).Select(x => x.STD_VALUE));
        Assert.NotEmpty(await cmn.GetCompanyList(ctx.JSInterop.JSRuntime));
        Assert.Contains(await cmn.GetYearList(ctx.JSInterop.JSRuntime), x => x.YEAR_NAME == "2026-2027");
        Assert.Equal("1", (await cmn.GetDefValue("cashdaybook", "DEF_ACC_ID")).VALUE);
        // A setting name with no row gives null, not an empty setting.
        Assert.Null(await cmn.GetDefValue("cashdaybook", "ZDL_NONE"));
        Assert.Equal(["REC_LATE_1", "REC_LATE_2"], (await cmn.GetDefValues("receiptcash")).Select(x => x.NAME).Where(x => x.StartsWith("REC_LATE")));
        // The arguments are table, order and condition, and the result holds the IDs of the
        // matching rows.
        Assert.Contains(1, await cmn.GetIDList("@YEAR.M_ACCOUNT", "ID", "ACC_NAME = 'Cash'"));
    }
}
