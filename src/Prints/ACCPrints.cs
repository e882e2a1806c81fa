/*
 * Prints receipt vouchers through an Excel template. RecVouPrint reads one print-setup row
 * matching the menu, book and tax type, then runs that row's stored procedure with the voucher
 * ids. It writes the net amount in Gujarati words onto each returned row, builds a four-character
 * control string from the setup and the caller's options, and passes the rows, template name and
 * string to SwfExcelPrint.PrintExcel. It returns false when no usable setup row exists or the
 * procedure returns no rows.
 */
using Microsoft.JSInterop;
using swfBlazor;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using System.Data;

namespace belreTec.Prints;
internal class ACCPrints : IDisposable
{
    private readonly ISqlDB _db;
    private readonly IJSRuntime _js;

    public ACCPrints(ISqlDB db, IJSRuntime js)
    {
        _db = db;
        _js = js;
    }

    public async Task<bool> RecVouPrint(string vouIDs, string menu_name = "", Int16 bookID = 0, Int16 taxType = 1, byte printType = 1, byte noOfPrint = 1)
    {
        // ISNULL makes a setup row with a null BOOK_ID or TAX_TYPE match 0, so the default bookID
        // 0 selects setup rows that have no book.
        var ps = await _db.ExecScalerAsync<M_PRINT_SETUP>(
                "SELECT TOP 1 SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, DEFAULT_PRINTER, NO_OF_COPY FROM @YEAR.M_PRINT_SETUP " +
                $" WHERE MENU_NAME = {menu_name.toSql()} " +
                $" AND ISNULL(BOOK_ID,0) = {bookID} " +
                $" AND ISNULL(TAX_TYPE,0) = {taxType}");

        // Without a template file name and a procedure name nothing can be printed, so the method
        // reports false.
        if (ps is null || ps.XLS_FILE_NAME.isEmpty() || ps.SP_NAME.isEmpty()) return false;

        // The voucher ids go to the procedure unchanged as the single MULTI_IDs parameter.
        var dtList = await _db.GetDataAsync<M_VOU_PRINT>("@YEAR." + ps.SP_NAME, new { MULTI_IDs = vouIDs }, CommandType.StoredProcedure);

        if (dtList.Count > 0)
        {
            // The words are recomputed only when the ID changes from the previous row. For
            // example, rows with ID 5, 5, 7 get 5's words from the first row twice, then 7's
            // words. Each run of consecutive rows for one voucher therefore shares the text built
            // from its first row.
            int nID = dtList[0].ID;
            string amtInWord = dtList[0].NET_AMOUNT.InWords("gu-IN") + ".";

            foreach (M_VOU_PRINT? r in dtList)
            {
                if (nID != r.ID)
                {
                    nID = r.ID;
                    amtInWord = r.NET_AMOUNT.InWords("gu-IN") + ".";
                }
                r.TOT_AMT_IN_WORDS = amtInWord;
            }

            // Position 0 starts as '0' for direct print and '1' otherwise. Position 1 is the first
            // digit of NO_OF_COPY, so 12 copies gives '1'. Positions 2 and 3 start at '0'.
            char[] doWith = new[] { '0', '0', '0', '0' };
            doWith[0] = ps.DIRECT_PRINT ? '0' : '1';
            doWith[1] = ps.NO_OF_COPY.ToString().ToCharArray()[0];
            doWith[2] = '0';
            doWith[3] = '0';

            // printType 1, the default, forces position 0 to '1' whatever DIRECT_PRINT says;
            // printType 2 sets position 3 instead. With NO_OF_COPY 2 and the defaults, the string
            // is "1200".
            if (printType == 1) doWith[0] = '1';
            else if (printType == 2) doWith[3] = '1';

            // A caller count above 1 replaces the setup's copy digit with its own first digit, so
            // noOfPrint 3 makes "1300" from "1200".
            if (noOfPrint > 1) doWith[1] = noOfPrint.toString().ToCharArray()[0];

            SwfExcelPrint.PrintExcel(_js, ps.XLS_FILE_NAME, dtList, "ID", new string(doWith), 1);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Owns nothing to release, since the database and JS runtime are passed in.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Row shape filled from the print procedure. Dates and voucher numbers arrive as strings, and
    /// TOT_AMT_IN_WORDS is the only field RecVouPrint sets itself.
    /// </summary>
    private class M_VOU_PRINT
    {
        public Int32 ID { get; set; }
        public Int32 SR_NO { get; set; }
        public string VOU_DATE { get; set; }
        public string VOU_CHR { get; set; }
        public string VOU_NO { get; set; }
        public string TRANS_TYPE { get; set; }
        public string PAY_TYPE { get; set; }
        public string ACC_NAME { get; set; }
        public string AREA_NAME { get; set; }
        public string CITY_NAME { get; set; }
        public string NARRATION { get; set; }
        public string REMARKS { get; set; }
        public decimal AMOUNT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        public bool IS_BILL_ADJ { get; set; }
        public decimal TOT_ADD { get; set; }
        public decimal TOT_LESS { get; set; }

        public string BILL_DATE { get; set; }
        public string BILL_NO { get; set; }
        public decimal BILL_AMT { get; set; }
        public Int16 TOT_DAYS { get; set; }
        public decimal ADD_PER { get; set; }
        public decimal ADD_AMT { get; set; }
        public decimal TOT_AMT { get; set; }
        public decimal BILL_ADJ_AMT { get; set; }
        public decimal TOT_BILL_ADJ_AMT { get; set; }
        public decimal ADJ_AMT { get; set; }

        public string TOT_AMT_IN_WORDS { get; set; }
        public string COMPANY_FYEAR { get; set; }
        public string COMPANY_NAME { get; set; }
        public string COMPANY_ADDR { get; set; }
        public string COMPANY_GST_NO { get; set; }
        public string COMPANY_GST_CODE { get; set; }
        public string COMPANY_PAN_NO { get; set; }
        public string COMPANY_PHONE_NO { get; set; }
        public string COMPANY_EMAIL_ADDR { get; set; }
        public string COMPANY_LOGO { get; set; }
    }
}
