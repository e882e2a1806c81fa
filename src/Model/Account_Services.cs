/*
 * Builds raw SQL text and runs it against the year and company databases to list accounts, account
 * heads, processes, departments, vouchers and outstanding bills, and builds the statement list
 * that reposts a voucher into the journal table. SetJS reads the database names and user values
 * through IJSRuntime into private fields. Every query method passes yearDB and companyDB from
 * those fields to ISqlDataAccess, so SetJS has to finish before any query runs. The account
 * queries share getAccFltr, which turns an AccTypes selection into extra WHERE conditions, and
 * then append any caller condition.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor;
using valbemexCommon.Resources;
using DataAccessLib;
using valbemexBlazor.Controls;
using System.Data;

namespace belreTec.Model
{
    /// <summary>
    /// Values from 1 to 19 go into the SQL as the same number. The values from 501 on are mostly
    /// groupings that getAccFltr expands: CreditorDebtor becomes 1,2, CashBank becomes 3,4, Kapat
    /// becomes 12, and Manager and Operator filter by designation instead of account type.
    /// </summary>
    public enum AccTypes
    {
        All = 0,
        Debtor = 1,
        Creditor = 2,
        Cash = 3,
        Bank = 4,
        Loans = 5,
        Members = 6,
        Sales = 7,
        Purchase = 8,
        Savings = 9,
        Agent = 10,
        Transporter = 11,
        Tax = 14,
        Driver = 15,
        PurchaseReturn = 16,
        SalesReturn = 17,
        DebitNote = 18,
        CreditNote = 19,
        Account = 501,
        Delivery = 502,
        Manager = 503,
        Operator = 504,
        Employee = 506,
        CreditorDebtor = 507,
        CashBank = 508,
        Kapat = 509
    }

    public class Account_Services : IAccount_Services
    {
        /// <summary>
        /// Null until SetJS fills them. Every LoadDataAsync call here passes them as the year and
        /// company database.
        /// </summary>
        private string yearDB;
        private string companyDB;
        private short nUserId;
        private short nRollId;
        private IJSRuntime _js;
        private readonly ISqlDataAccess _db;
        private readonly IStringLocalizer<Resource> localizer;

        public Account_Services(ISqlDataAccess db, IStringLocalizer<Resource> lclzr)
        {
            _db = db;
            localizer = lclzr;
        }

        /// <summary>
        /// Each value is awaited in turn from Common.GetValue with an empty default. USER_ID must
        /// fit a short. ROLL_ID goes through byte.Parse, so a role id outside 0 to 255 throws
        /// OverflowException before it is widened into the short field.
        /// </summary>
        public async Task SetJS(IJSRuntime js)
        {
            _js = js;
            yearDB = await Common.GetValue("YEAR_DB", js, "");
            companyDB = await Common.GetValue("COMPANY_DB", js, "");
            var id = await Common.GetValue("USER_ID", js, "");
            nUserId = short.Parse(id.toInteger().ToString());
            var roll = await Common.GetValue("ROLL_ID", js, "");
            nRollId = byte.Parse(roll.toInteger().ToString());
        }

        /// <summary>
        /// Returns a fragment that starts with " AND ", or an empty string, so callers can put it
        /// straight after WHERE 1=1. Account types build a comma list of type ids, Manager and
        /// Operator build a list of designation ids, and All or Account only add the rule that
        /// leaves out member-only accounts.
        /// </summary>
        private string getAccFltr(AccTypes[] accTypes)
        {
            var cAccTypeID = "";
            var cDesgID = "";
            bool lIsAcc = false;
            foreach (AccTypes pItm in accTypes)
            {
                // All and Account add no type id. They only set lIsAcc, which adds the NOT IN (6)
                // clause after the loop.
                if (lIsAcc == false && (pItm == AccTypes.Account || pItm == AccTypes.All)) lIsAcc = true;
                // The comma is added before the switch, even for cases that append nothing (All,
                // Account, Manager, Operator), so empty entries can appear. The Split and Join
                // after the loop take them out.
                if (cAccTypeID != "") cAccTypeID += ",";
                switch (pItm)
                {
                    case AccTypes.Debtor:
                        cAccTypeID += "1";
                        break;
                    case AccTypes.CreditorDebtor:
                        cAccTypeID += "1,2";
                        break;
                    case AccTypes.Creditor:
                        cAccTypeID += "2";
                        break;
                    case AccTypes.Cash:
                        cAccTypeID += "3";
                        break;
                    case AccTypes.CashBank:
                        cAccTypeID += "3,4";
                        break;
                    case AccTypes.Bank:
                        cAccTypeID += "4";
                        break;
                    case AccTypes.Loans:
                        cAccTypeID += "5";
                        break;
                    // Members and Employee both give type id 6.
                    case AccTypes.Members:
                    case AccTypes.Employee:
                        cAccTypeID += "6";
                        break;
                    case AccTypes.Sales:
                        cAccTypeID += "7";
                        break;
                    case AccTypes.Purchase:
                        cAccTypeID += "8";
                        break;
                    case AccTypes.Savings:
                        cAccTypeID += "9";
                        break;
                    case AccTypes.Agent:
                        cAccTypeID += "10";
                        break;
                    case AccTypes.Transporter:
                        cAccTypeID += "11";
                        break;
                    // Kapat is sent as 12, not as its enum value 509, while Delivery keeps 502 as
                    // it is.
                    case AccTypes.Kapat:
                        cAccTypeID += "12";
                        break;
                    case AccTypes.Tax:
                        cAccTypeID += "14";
                        break;
                    case AccTypes.Driver:
                        cAccTypeID += "15";
                        break;
                    case AccTypes.PurchaseReturn:
                        cAccTypeID += "16";
                        break;
                    case AccTypes.SalesReturn:
                        cAccTypeID += "17";
                        break;
                    case AccTypes.DebitNote:
                        cAccTypeID += "18";
                        break;
                    case AccTypes.CreditNote:
                        cAccTypeID += "19";
                        break;
                    case AccTypes.Delivery:
                        cAccTypeID += "502";
                        break;
                    // Designation ids are kept in their own list, which is checked against
                    // AT.DESIGNATION_ID rather than the type list.
                    case AccTypes.Manager:
                        cDesgID += (cDesgID == "" ? "" : ",") + "1";
                        break;
                    case AccTypes.Operator:
                        cDesgID += (cDesgID == "" ? "" : ",") + "5,6";
                        break;
                }
            }
            // Example with {Debtor, CashBank, Manager}: the loop builds "1,3,4," with a trailing
            // comma from Manager, and this step turns it into "1,3,4", so the IN list stays valid.
            cAccTypeID = string.Join(",", cAccTypeID.Split(',', StringSplitOptions.RemoveEmptyEntries));
            var cWhr = "";
            // StrSplit breaks the account's ACC_TYPE_IDs at commas, and a null list counts as '0'.
            // An account passes if any of its ids is listed. Duplicates, such as 1,1,2 from Debtor
            // plus CreditorDebtor, do no harm in IN.
            if (!cAccTypeID.isEmpty()) cWhr += " AND EXISTS(SELECT 1 FROM @YEAR.StrSplit(ISNULL(AT.ACC_TYPE_IDs,'0'), ',') WHERE VALUE IN(" + cAccTypeID + ")) ";
            // This passes an account only when its type list holds some id other than 6. An
            // account whose only type is 6 is left out, and an account with a null list passes as
            // '0'.
            if (lIsAcc) cWhr += " AND EXISTS(SELECT 1 FROM @YEAR.StrSplit(ISNULL(AT.ACC_TYPE_IDs,'0'), ',') WHERE VALUE NOT IN (6)) ";
            if (!cDesgID.isEmpty()) cWhr += " AND AT.DESIGNATION_ID IN (" + cDesgID + ")";
            return cWhr;
        }

        /// <summary>
        /// Wraps the single type in an array so both overloads share one code path.
        /// </summary>
        public async Task<List<string>> GetNameChars(AccTypes accType = AccTypes.All, string where = "")
        {
            AccTypes[] aAcc = { accType };
            return await GetNameChars(aAcc, where);
        }

        public async Task<List<string>> GetNameChars(AccTypes[] accType, string where = "")
        {
            var cWhr = getAccFltr(accType);
            if (!where.isEmpty()) cWhr += " AND " + where;
            string cSql;
            cSql = "SELECT '\u00A0'+LEFT(LTRIM(A.ACC_NAME),1)+'\u00A0 '+ (CASE WHEN COUNT(1) > 999 THEN '999+' ELSE RTRIM(COUNT(1)) END) xChar " +
                   "FROM @YEAR.M_ACCOUNT A JOIN @YEAR.M_ACC_TYPE AT ON A.ID = AT.ID " +
                   " WHERE 1=1 " + cWhr + " GROUP BY LEFT(LTRIM(A.ACC_NAME),1) " +
                   " ORDER BY 1";
            return await _db.LoadDataAsync<string>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }

        public async Task<List<AccList>> GetAccList(AccTypes accType = AccTypes.All, string where = "", bool WithCode = false)
        {
            AccTypes[] aAcc = { accType };
            return await GetAccList(aAcc, where, WithCode);
        }

        public async Task<List<AccList>> GetAccList(AccTypes[] accType, string where = "", bool WithCode = false)
        {
            var cWhr = getAccFltr(accType);
            // Checks the M_MEMBER table in _db.YearDB, a property of the data-access object, not
            // the yearDB field. The result decides whether member codes and the member join are
            // used.
            var lIsMemberTbl = await _db.ExecScalerAsync<bool>("IF EXISTS(SELECT * FROM " + _db.YearDB + ".sys.tables WHERE type = 'U' AND name = 'M_MEMBER') SELECT 1 ELSE SELECT 0;");
            if (!where.isEmpty()) cWhr += " AND " + where;
            string cCodeName = "A.[ACC_CODE] AS ACC_CODE, A.[ACC_NAME]";
            // With WithCode, ACC_NAME gets a code prefix and an area suffix. For example, code
            // A01, name Main and area East give "A01-Main - East". A null code drops the "A01-"
            // part through ISNULL, and a null area drops the suffix.
            if (WithCode)
            {
                if (lIsMemberTbl && Array.IndexOf(accType, AccTypes.Members) > -1) cCodeName = "ISNULL(MBR.[CODE_NO], A.[ACC_CODE]) AS ACC_CODE, " +
                                                                    "(ISNULL(RTRIM(ISNULL(MBR.[CODE_NO], A.[ACC_CODE])) + '-','') + A.[ACC_NAME] + ISNULL(' - ' + ARE.AREA_NAME,'')) AS ACC_NAME";
                else cCodeName = "A.[ACC_CODE] AS ACC_CODE, (ISNULL(RTRIM(A.[ACC_CODE]) + '-','') + A.[ACC_NAME] + ISNULL(' - ' + ARE.AREA_NAME,'')) AS ACC_NAME";
            }
            // This also covers the case without WithCode, so a member's CODE_NO replaces the
            // account code whenever members are requested. Only AccTypes.Members triggers this,
            // not Employee, even though both map to type 6.
            if (lIsMemberTbl && Array.IndexOf(accType, AccTypes.Members) > -1) cCodeName = cCodeName.Replace("A.[ACC_CODE]", "ISNULL(MBR.[CODE_NO], A.[ACC_CODE])");
            string cSql;
            cSql = "SELECT A.[ID], " + cCodeName + ", M.HEAD_NAME AS ACC_HEAD, ARE.AREA_NAME, C.CITY_NAME, " +
                   "A.MOBILE_1 AS MOBILE, SL.STD_VALUE USE_AS, " +
                   " A.DEPT_ID, AT.ACC_TYPE_IDs, AT.DESIGNATION_ID, A.ACC_HEAD_ID, A.P_ACC_ID, " +
                   " A.TAX_TYPE, A.STATE_ID, S.GST_CODE, A.IS_ACTIVE, " +
                   " AT.OPEN_AMT, (CASE WHEN AT.OPEN_TYPE_ID = 1 THEN 'Cr.' ELSE 'Dr.' END) OPEN_TYPE " +
                   " FROM @YEAR.[M_ACC_TYPE] AT " +
                   " JOIN @YEAR.[M_ACCOUNT] A ON A.ID = AT.ID " +
                   " LEFT JOIN @YEAR.[M_ACC_HEAD] M ON A.ACC_HEAD_ID = M.ID " +
                   " LEFT JOIN @YEAR.[M_STD_LIST] SL ON AT.ACC_TYPE_IDs = RTRIM(SL.STD_ID) AND SL.LIST_NAME = 'ACC_AS'" +
                   " LEFT JOIN @YEAR.[M_AREA] ARE ON A.AREA_ID = ARE.ID " +
                   " LEFT JOIN @YEAR.[M_CITY] C ON A.CITY_ID = C.ID " +
                   " LEFT JOIN @YEAR.[M_STATE] S ON A.STATE_ID = S.ID ";
                   // The join is added under the same test used for cCodeName, so MBR columns are
                   // only referenced when the MBR alias exists.
                   if (lIsMemberTbl && Array.IndexOf(accType, AccTypes.Members) > -1) cSql += " LEFT JOIN @YEAR.M_MEMBER MBR ON A.ID = MBR.ID ";
                   // Active accounts sort first, then by name.
                   cSql += " WHERE 1=1 " + cWhr + " " +
                   " ORDER BY A.IS_ACTIVE DESC, A.[ACC_NAME]";
            return await _db.LoadDataAsync<AccList>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }

        /// <summary>
        /// Lists every account head, active ones first and then by name.
        /// </summary>
        public Task<List<AccHeadList>> GetAccHeadList()
        {
            string cSql;
            cSql = "SELECT [ID], [HEAD_NAME], [P_HEAD_ID], [IS_ACTIVE], [ADDR], [TAX], [BANK] " +
                    " FROM @YEAR.[M_ACC_HEAD] " +
                    " ORDER BY IS_ACTIVE DESC, [HEAD_NAME]";
            return _db.LoadDataAsync<AccHeadList>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }

        public Task<List<M_PROCESS>> GetProcesseList()
        {
            string cSql;
            cSql = "SELECT S.ID, S.CODE, S.PROCESS, S.CHARGE_IN, S.CHARGE_OUT, S.PARENT_ID, S.IS_ACTIVE " +
                   " FROM @YEAR.M_PROCESS S " +
                   " ORDER BY S.PROCESS";
            return _db.LoadDataAsync<M_PROCESS>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }

        /// <summary>
        /// cWhr is placed raw after WHERE 1=1, so it must be empty or begin with AND.
        /// </summary>
        public Task<List<M_DEPARTMENT>> GetDepartmentList(short nUserId = 0, string cWhr = "")
        {
            string cSql;
            cSql = "SELECT D.ID, D.CODE, D.DEPARTMENT, D.DEPT_TYPE_ID, D.MANAGER_ID, D.OPERATOR_ID, D.IS_ACTIVE, DT.STD_VALUE DEPT_TYPE " +
                   " FROM @YEAR.M_DEPARTMENT D " +
                   " LEFT JOIN @YEAR.M_STD_LIST DT ON D.DEPT_TYPE_ID = DT.STD_ID AND DT.LIST_NAME = 'DEPT_TYPE'" +
                   " WHERE 1=1 " + cWhr + " " +
                   " ORDER BY D.DEPARTMENT";
            return _db.LoadDataAsync<M_DEPARTMENT>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }
        
        public Task<List<NameProcess>> GetNameProcList()
        {
            string cSql;
            // Only mappings with an account id are returned. PROC_ID is not filtered.
            cSql = "SELECT ACC_ID, PROC_ID FROM @YEAR.M_ACC_PROC WHERE ACC_ID IS NOT NULL";
            return _db.LoadDataAsync<NameProcess>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }

        /// <summary>
        /// The localized Credit, Debit, Cash and Bank labels are placed into the SQL as N''
        /// literals, with single quotes doubled so a label with an apostrophe still parses. JRN
        /// vouchers show Credit when PAY_TYPE is 1 and Debit otherwise. RECC and PAYC show Cash,
        /// and any other type shows Bank. cWhere is added only if it is longer than one character,
        /// and it must be a bare condition because this code adds WHERE itself. Newest dates come
        /// first.
        /// </summary>
        public Task<List<VoucherList>> GetVoucherList(string cWhere = "")
        {
            string cSql;
            cSql = "SELECT M.ID, M.VOU_DATE, M.VOU_CHR, M.VOU_NO, SL.STD_VALUE, " +
                   $" (CASE WHEN M.TRANS_TYPE = 'JRN' THEN (CASE WHEN M.PAY_TYPE = 1 THEN N'{localizer["Credit"].Value.Replace("'", "''")}' ELSE N'{localizer["Debit"].Value.Replace("'", "''")}' END) ELSE " +
                   $"  (CASE WHEN M.TRANS_TYPE IN ('RECC','PAYC') THEN N'{localizer["Cash"].Value.Replace("'", "''")}' ELSE N'{localizer["Bank"].Value.Replace("'", "''")}' END) END) PAY_TYPE, A.ACC_NAME, M.NET_AMOUNT " +
                   " FROM @YEAR.T_VOUCHER M " +
                   " LEFT JOIN @YEAR.M_ACCOUNT A ON M.ACC_ID = A.ID " +
                   " LEFT JOIN @YEAR.M_STD_LIST SL ON M.TRANS_TYPE = SL.STD_CODE AND SL.LIST_NAME = 'ACC_ENTRY_TYPE'" + (cWhere.Length > 1 ? " WHERE " + cWhere : "") +
                   " ORDER BY M.VOU_DATE DESC, M.VOU_CHR, M.VOU_NO DESC";
            return _db.LoadDataAsync<VoucherList>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }
        /// <summary>
        /// A cBillOf starting with PAY reads purchase bills with PAY_TYPE 1 for the supplier;
        /// anything else reads sales bills with PAY_TYPE 3 for the customer. An nDeliveryId of 0
        /// matches every delivery. Only bills with money still outstanding are returned: a bill of
        /// 1000 with 400 received shows OS_AMT 600, and a null RCVD_AMOUNT counts as 0. TOT_DAYS is
        /// the bill's age in days up to today.
        /// </summary>
        public Task<List<V_BILL_VIEW>> GetPendingBill(int nPartyId, string cBillOf, int nDeliveryId = 0)
        {
            string cSql;
            if (cBillOf.StartsWith("PAY"))
            {
                cSql = "SELECT B.ID, B.TRANS_DATE BILL_DATE, (ISNULL(B.TRANS_CHR + '/','') + RTRIM(B.TRANS_NO)) BILL_NO, DATEDIFF(DAY,B.TRANS_DATE,GETDATE()) TOT_DAYS, A.ACC_NAME PARTY, " +
                        " B.TOT_NET_AMT BILL_AMT, B.RCVD_AMOUNT, (B.TOT_NET_AMT - ISNULL(B.RCVD_AMOUNT,0)) OS_AMT " +
                        " FROM @YEAR.T_PUR_BILL B " +
                        " LEFT JOIN @YEAR.M_ACCOUNT A ON B.SUPPLIER_ID = A.ID " +
                        $" WHERE B.PAY_TYPE = 1 AND (B.SUPPLIER_ID = {nPartyId} AND ({nDeliveryId} = 0 OR B.DELIVERY_ID = {nDeliveryId}))" +
                        " AND (B.TOT_NET_AMT - ISNULL(B.RCVD_AMOUNT,0)) > 0 " +
                        " ORDER BY B.TRANS_DATE, B.TRANS_NO";
            }
            else
            {
                cSql = "SELECT B.ID, B.TRANS_DATE BILL_DATE, (ISNULL(B.TRANS_CHR + '/','') + RTRIM(B.TRANS_NO)) BILL_NO, DATEDIFF(DAY,B.TRANS_DATE,GETDATE()) TOT_DAYS, A.ACC_NAME PARTY, " +
                        " B.TOT_NET_AMT BILL_AMT, B.RCVD_AMOUNT, (B.TOT_NET_AMT - ISNULL(B.RCVD_AMOUNT,0)) OS_AMT " +
                        " FROM @YEAR.T_SAL_BILL B " +
                        " LEFT JOIN @YEAR.M_ACCOUNT A ON B.CUSTOMER_ID = A.ID " +
                        $" WHERE B.PAY_TYPE = 3 AND (B.CUSTOMER_ID = {nPartyId} AND ({nDeliveryId} = 0 OR B.DELIVERY_ID = {nDeliveryId}))" +
                        " AND (B.TOT_NET_AMT - ISNULL(B.RCVD_AMOUNT,0)) > 0 " +
                        " ORDER BY B.TRANS_DATE, B.TRANS_NO";
            }
            return _db.LoadDataAsync<V_BILL_VIEW>(cSql, new { }, CommandType.Text, yearDB, companyDB);
        }
        public List<string> UpdateJournal(string vouType, int vouID)
        {
            // The delete comes first so that reposting a voucher replaces its journal rows instead
            // of adding to them. For a voucher type with no branch below, only this delete is
            // returned.
            List<string> lSql = new List<string> { "DELETE @YEAR.[T_JOURNAL] WHERE LINK_ID = @VOU_ID;" };
            string cSql;
            if (vouType.Equals("JRN") || vouType.StartsWith("REC") || vouType.StartsWith("PAY"))
            {
                // Writes one journal row per voucher detail line. The header narration goes to
                // REMARKS and the line narration to NARRATION, and LINK_ID ties each row back to
                // its voucher so the delete can find it.
                cSql = "INSERT INTO T_JOURNAL (ID, VOU_TYPE, VOU_CHR, VOU_NO, VOU_DATE, VOU_REF_NO, SR_NO, CR_ID, DR_ID, AMOUNT, " +
                        " AMOUNT_FOREX, CURRENCY, REMARKS, NARRATION, CHQ_NO, CHQ_DATE, CHQ_BANK, LINK_ID, REF_ACC_ID, REF_BILL_ID) " +
                        " SELECT VD.ID, V.TRANS_TYPE, V.VOU_CHR, V.VOU_NO, V.VOU_DATE, V.VOU_REF_NO, VD.SR_NO, VD.CR_ID, VD.DR_ID, " +
                        " VD.AMOUNT, VD.AMOUNT_FOREX, VD.CURRENCY, V.NARRATION, VD.NARRATION, VD.CHQ_NO, VD.CHQ_DATE, VD.CHQ_BANK, " +
                        " VD.VOUCHER_ID, V.REF_ACC_ID, VD.REF_BILL_ID " +
                        " FROM @YEAR.T_VOUCHER_DET VD " +
                        " JOIN @YEAR.T_VOUCHER V ON VD.VOUCHER_ID = V.ID " +
                        " WHERE VD.VOUCHER_ID = @VOU_ID " +
                        " ORDER BY V.ID, VD.ID;";
                lSql.Add(cSql);
            }
            else if (vouType.Equals("PUR"))
            {
                // A purchase posts one journal row with SR_NO 1: the supplier is credited, BOOK_ID
                // is debited, and the amount is the gross amount, with no forex or currency.
                cSql = "INSERT INTO T_JOURNAL (ID, VOU_TYPE, VOU_CHR, VOU_NO, VOU_DATE, VOU_REF_NO, SR_NO, CR_ID, DR_ID, AMOUNT, " +
                        " AMOUNT_FOREX, CURRENCY, NARRATION, LINK_ID) " +
                        " SELECT V.ID, 'PUR', V.TRANS_CHR, V.TRANS_NO, V.TRANS_DATE, V.PUR_REF_NO, 1, V.SUPPLIER_ID, V.BOOK_ID, " +
                        " V.GROSS_AMT, NULL, NULL, V.NARRATION, V.ID " +
                        " FROM @YEAR.T_PUR V " +
                        " WHERE V.ID = @VOU_ID;";
                lSql.Add(cSql);
            }
            return lSql;
        }
    }
}
