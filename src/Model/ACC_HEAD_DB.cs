/*
 * Defines the data shapes for account heads. M_ACC_HEAD is the editable record: P_HEAD_ID is a
 * nullable reference to another head, and P_HEAD and LINK_ID carry no [IsSave]. AccHeadList is a
 * flat, attribute-free listing shape with three boolean flags per head.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class M_ACC_HEAD
{
    [Key]
    public Int16 ID { get; set; }

    [IsSave]
    [Display(Name = "ખાતા નો પ્રકાર")]
    [Required(ErrorMessage = "નામ લખવું ફરજીયા છે!")]
    public string HEAD_NAME { get; set; }

    [IsSave]
    public Int16? P_HEAD_ID { get; set; }

    [IsSave]
    public Int16? GROUP_NO { get; set; }

    /// <summary>
    /// A new instance has SORT_NO 0, so validation fails until a value from 1 to 200 is set.
    /// </summary>
    [Range(1, 200, ErrorMessage = "1 થી 200 સુધી ના જ નંબર નખાશે!")]
    [IsSave]
    public Int16 SORT_NO { get; set; }

    [IsSave]
    public bool EXPANDED { get; set; }

    public string P_HEAD { get; set; }

    [IsSave]
    public bool IS_ACTIVE { get; set; } = true;

    public Int16 LINK_ID { get; set; }
}

public class AccHeadList
{
    public Int16 ID { get; set; }
    public Int16 P_HEAD_ID { get; set; }
    public string HEAD_NAME { get; set; } = "";
    public bool ADDR { get; set; }
    public bool TAX { get; set; }
    public bool BANK { get; set; }
    public bool IS_ACTIVE { get; set; }
}
