/*
 * Department model: codes, a type id and two Int16 person ids are saved. The unmarked DEPT_TYPE,
 * MANAGER and OPERATOR hold text shown beside those ids.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class M_DEPARTMENT
{
    [Key]
    public Int16 ID { get; set; }

    [IsSave]
    public string CODE { get; set; }

    [IsSave]
    public string DEPARTMENT { get; set; }

    [IsSave]
    public byte DEPT_TYPE_ID { get; set; }

    [IsSave]
    public Int16 MANAGER_ID { get; set; }

    [IsSave]
    public Int16 OPERATOR_ID { get; set; }

    /// <summary>
    /// A new department starts active.
    /// </summary>
    [IsSave]
    public bool IS_ACTIVE { get; set; } = true;

    public string DEPT_TYPE { get; set; }

    public string MANAGER { get; set; }

    public string OPERATOR { get; set; }
}
