/*
 * Journal row model: each row names one credit account and one debit account by Int16 id with a
 * single AMOUNT, plus a foreign-currency amount, optional cheque details and reference ids. It is
 * identified by VOU_TYPE, VOU_CHR, VOU_NO and VOU_DATE with an SR_NO.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class T_JOURNAL
{
    [Key]
    [IsSave]
    public Int32 ID { get; set; }

    [IsSave]
    public string VOU_TYPE { get; set; }

    [IsSave]
    public string VOU_CHR { get; set; }

    [IsSave]
    public Int32 VOU_NO { get; set; }

    [IsSave]
    public DateTime VOU_DATE { get; set; }

    [IsSave]
    public Int16 SR_NO { get; set; }

    [IsSave]
    public Int16 CR_ID { get; set; }

    [IsSave]
    public Int16 DR_ID { get; set; }

    [IsSave]
    public decimal AMOUNT { get; set; }

    [IsSave]
    public decimal AMOUNT_FOREX { get; set; }

    [IsSave]
    public string REMARKS { get; set; }

    [IsSave]
    public string CHQ_NO { get; set; }

    [IsSave]
    public string CHQ_BANK { get; set; }

    /// <summary>
    /// Only the cheque date is nullable; CHQ_NO and CHQ_BANK are plain strings.
    /// </summary>
    [IsSave]
    public DateTime? CHQ_DATE { get; set; }

    [IsSave]
    public Int32 LINK_ID { get; set; }

    [IsSave]
    public Int16 REF_ACC_ID { get; set; }

    [IsSave]
    public Int32 REF_BILL_ID { get; set; }

    /// <summary>
    /// A new journal row starts with IS_OPEN false.
    /// </summary>
    [IsSave]
    public bool IS_OPEN { get; set; } = false;
}
