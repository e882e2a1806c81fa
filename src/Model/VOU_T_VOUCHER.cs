/*
 * Defines the voucher data shapes. T_VOUCHER is the header with the party account, net amount, add
 * and less totals with their accounts, and the entering user. T_VOUCHER_DET lines point back to it
 * through VOUCHER_ID. T_VOUCHER_BILL_ADJ rows point to both the header (VOUCHER_ID) and a detail
 * line (VOU_DET_ID) and hold per-bill add/less percentages and amounts. VoucherList and
 * V_BILL_VIEW are flat read shapes for lists and bill lookups.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class T_VOUCHER
{
    [Key]
    [IsSave]
    public Int32 ID { get; set; }

    [IsSave]
    public string TRANS_TYPE { get; set; }

    /// <summary>
    /// PAY_TYPE is a bool on the header but a string in VoucherList and M_VOU_PRINT.
    /// </summary>
    [IsSave]
    public bool PAY_TYPE { get; set; }

    [IsSave]
    public string VOU_CHR { get; set; }

    [IsSave]
    public Int32 VOU_NO { get; set; }

    [IsSave]
    public DateTime VOU_DATE { get; set; }

    [IsSave]
    public Int16 ACC_ID { get; set; }

    [IsSave]
    public decimal NET_AMOUNT { get; set; }

    [IsSave]
    public decimal TOT_ADD { get; set; }

    [IsSave]
    public decimal TOT_LESS { get; set; }

    /// <summary>
    /// TOT_ADD and TOT_LESS each have their own posting account here.
    /// </summary>
    [IsSave]
    public Int16 ADD_ACC_ID { get; set; }

    [IsSave]
    public Int16 LESS_ACC_ID { get; set; }

    [IsSave]
    public string REMARKS { get; set; }

    [IsSave]
    public Int16 REF_ACC_ID { get; set; }

    /// <summary>
    /// A new voucher starts with no bill adjustment and IS_OPEN false.
    /// </summary>
    [IsSave]
    public bool IS_BILL_ADJ { get; set; } = false;

    [IsSave]
    public bool IS_OPEN { get; set; } = false;

    [IsSave]
    public Int16 USER_ID { get; set; }
}

public class T_VOUCHER_DET
{
    [Key]
    [IsSave]
    public Int32 ID { get; set; }

    [IsSave]
    public Int32 VOUCHER_ID { get; set; }

    [IsSave]
    public Int16 SR_NO { get; set; }

    /// <summary>
    /// DET_ACC_ID is the only property in this class without [IsSave], so it sits beside DR_ID and
    /// CR_ID without being marked for saving.
    /// </summary>
    public Int16 DET_ACC_ID { get; set; }

    [IsSave]
    public Int16 DR_ID { get; set; }

    [IsSave]
    public Int16 CR_ID { get; set; }

    [IsSave]
    public decimal AMOUNT { get; set; }

    [IsSave]
    public decimal AMOUNT_FOREX { get; set; }

    /// <summary>
    /// CURRENCY is a single nullable character.
    /// </summary>
    [IsSave]
    public char? CURRENCY { get; set; }

    [IsSave]
    public string NARRATION { get; set; }

    [IsSave]
    public string CHQ_BANK { get; set; }

    [IsSave]
    public string CHQ_BRANCH { get; set; }

    [IsSave]
    public string CHQ_NO { get; set; }

    [IsSave]
    public DateTime? CHQ_DATE { get; set; }

    [IsSave]
    public DateTime? CHQ_CLEAR_DATE { get; set; }

    /// <summary>
    /// REF_ACC_ID is nullable on detail lines but not on the header.
    /// </summary>
    [IsSave]
    public Int16? REF_ACC_ID { get; set; }
}

public class T_VOUCHER_BILL_ADJ
{
    /// <summary>
    /// Unlike the IDs of T_VOUCHER and T_VOUCHER_DET, this key has no [IsSave].
    /// </summary>
    [Key]
    public Int32 ID { get; set; }

    [IsSave]
    public Int32 VOUCHER_ID { get; set; }

    [IsSave]
    public Int32 VOU_DET_ID { get; set; }

    [IsSave]
    public Int32 BILL_ID { get; set; }

    [IsSave]
    public string BILL_NO { get; set; }

    [IsSave]
    public DateTime BILL_DATE { get; set; }

    [IsSave]
    public decimal BILL_AMT { get; set; }

    [IsSave]
    public decimal OS_AMT { get; set; }

    [IsSave]
    public Int16 TOT_DAYS { get; set; }

    /// <summary>
    /// The add and less amounts each have an account id and a percentage, stored per bill.
    /// </summary>
    [IsSave]
    public Int16 ADD_ACC_ID { get; set; }

    [IsSave]
    public decimal ADD_PER { get; set; }

    [IsSave]
    public decimal ADD_AMT { get; set; }

    [IsSave]
    public Int16 LESS_ACC_ID { get; set; }

    [IsSave]
    public decimal LESS_PER { get; set; }

    [IsSave]
    public decimal LESS_AMT { get; set; }

    [IsSave]
    public decimal TOT_AMT { get; set; }

    [IsSave]
    public decimal ADJ_AMT { get; set; }

    /// <summary>
    /// RCVD_AMT is unmarked and sits beside the saved amounts.
    /// </summary>
    public decimal RCVD_AMT { get; set; }
}

/// <summary>
/// Listing row for vouchers, with the party name and PAY_TYPE as text.
/// </summary>
public class VoucherList
{
    public Int32 ID { get; set; }
    public DateTime VOU_DATE { get; set; }
    public string VOU_CHR { get; set; }
    public Int32 VOU_NO { get; set; }
    public string STD_VALUE { get; set; }
    public string PAY_TYPE { get; set; }
    public string ACC_NAME { get; set; }
    public decimal NET_AMOUNT { get; set; }
}

/// <summary>
/// Bill row with party name, received and outstanding amounts, and day count.
/// </summary>
public class V_BILL_VIEW
{
    public Int32 ID { get; set; }
    public DateTime BILL_DATE { get; set; }    
    public string BILL_NO { get; set; }    
    public string PARTY { get; set; }    
    public decimal BILL_AMT { get; set; }
    public Int16 TOT_DAYS { get; set; }
    public decimal RCVD_AMOUNT { get; set; }
    public decimal OS_AMT { get; set; }
}
