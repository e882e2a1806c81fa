/*
 * Process model with inward and outward charges and a PARENT_ID pointing to another process.
 * PARENT_PROCESS is unmarked text for display. NameProcess pairs an account id with a process id.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class M_PROCESS
{
    [Key]
    public Int16 ID { get; set; }

    [IsSave]
    public string CODE { get; set; }

    [IsSave]
    public string PROCESS { get; set; }

    [IsSave]
    public decimal CHARGE_IN { get; set; }

    [IsSave]
    public decimal CHARGE_OUT { get; set; }

    /// <summary>
    /// PARENT_ID is not nullable, so a process with no parent set carries 0.
    /// </summary>
    [IsSave]
    public Int16 PARENT_ID { get; set; }

    public string PARENT_PROCESS { get; set; }

    [IsSave]
    public bool IS_ACTIVE { get; set; } = true;
}

public class NameProcess
{
    public Int16 ACC_ID { get; set; }
    public Int16 PROC_ID { get; set; }
}
