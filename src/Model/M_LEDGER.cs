/*
 * Flat, attribute-free row for one ledger line. It carries the voucher identity (VOU_CHR, VOU_NO,
 * VOU_DATE, VOUCHER_ID), the main and line accounts, debit and credit amounts, and a running
 * BAL_AMT with BAL_TYPE beside it.
 */
namespace belreTec.Model;

public class M_LEDGER
{
    public Int16 MAIN_ID { get; set; }
    public string MAIN_ACC { get; set; }
    public string TRANS_TYPE { get; set; }
    public string TRANS_NAME { get; set; }
    public DateTime VOU_DATE { get; set; }
    public string VOU_CHR { get; set; }
    public Int32 VOU_NO { get; set; }
    /// <summary>
    /// ACC_CODE is text here, as in AccList, though M_ACCOUNT stores it as Int32.
    /// </summary>
    public string ACC_CODE { get; set; }
    public string ACC_NAME { get; set; }
    public string VOU_REF_NO { get; set; }
    public string VOU_LINK { get; set; }
    public decimal AVG_RATE { get; set; }
    public decimal TOT_QTY2 { get; set; }
    public decimal DR_AMT { get; set; }
    public decimal CR_AMT { get; set; }
    public decimal BAL_AMT { get; set; }
    public string BAL_TYPE { get; set; }
    public string REMARKS { get; set; }
    public string NARRATION { get; set; }
    public string CHQ_DETAILS { get; set; }
    public Int32 VOUCHER_ID { get; set; }
}
