/*
 * Declares the account lookups that Account_Services implements: SetJS to load the database
 * context, overloads that take one AccTypes value or an array, list queries with optional raw SQL
 * conditions, and UpdateJournal, which returns SQL instead of running it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using valbemexBlazor.Controls;
using Microsoft.Extensions.Localization;
using valbemexCommon.Resources;

namespace belreTec.Model
{
    public interface IAccount_Services
    {
        /// <summary>
        /// The implementation relies on this finishing before any of the query methods are called.
        /// </summary>
        Task SetJS(IJSRuntime js);
        Task<List<string>> GetNameChars(AccTypes accType = AccTypes.All, string where = "");
        Task<List<string>> GetNameChars(AccTypes[] accType, string where = "");
        Task<List<AccList>> GetAccList(AccTypes accType = AccTypes.All, string where = "", bool WithCode = false);
        Task<List<AccList>> GetAccList(AccTypes[] accType, string where = "", bool WithCode = false);
        Task<List<AccHeadList>> GetAccHeadList();
        Task<List<M_PROCESS>> GetProcesseList();
        Task<List<NameProcess>> GetNameProcList();
        Task<List<M_DEPARTMENT>> GetDepartmentList(short nUserId = 0, string cWhr = "");
        Task<List<VoucherList>> GetVoucherList(string cWhere = "");
        Task<List<V_BILL_VIEW>> GetPendingBill(int nPartyId, string cBillOf, int nDeliveryId = 0);
        List<string> UpdateJournal(string vouType, int vouID);
    }
}
