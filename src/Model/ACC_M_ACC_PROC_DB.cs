/*
 * Defines three child records that each point to an account through an Int16 ACC_ID, the same type
 * as M_ACCOUNT.ID: a department process with an optional start date, an address with a type, and a
 * family member. Each has its own int key apart from ACC_ID, so the keys allow several rows for
 * one account.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class M_ACC_PROC
{
    [Key]
    public int ID { get; set; }

    [IsSave]
    public Int16 ACC_ID { get; set; }

    [IsSave]
    public Int16 DEPT_ID { get; set; }

    [IsSave]
    public Int16? PROC_ID { get; set; }

    [IsSave]
    public DateTime? FROM_DATE { get; set; }
}

public class M_ACC_ADDR
{
    [Key]
    public int ID { get; set; }

    [IsSave]
    public Int16 ACC_ID { get; set; }

    [IsSave]
    public byte ADDR_TYPE_ID { get; set; }

    [IsSave]
    public string ADDR_1 { get; set; }

    [IsSave]
    public string ADDR_2 { get; set; }

    [IsSave]
    public Int32? AREA_ID { get; set; }

    [IsSave]
    public Int32? CITY_ID { get; set; }

    [IsSave]
    public Int32? STATE_ID { get; set; }

    [IsSave]
    public Int16? COUNTRY_ID { get; set; }

    /// <summary>
    /// The pincode is numeric and nullable here, unlike the string PINCODE on M_ACCOUNT.
    /// </summary>
    [IsSave]
    public Int32? PINCODE { get; set; }

    [IsSave]
    public string CONTACT_PERSON { get; set; }

    [IsSave]
    public string MOBILE_NO { get; set; }
}

public class M_ACC_FAMILY
{
    [Key]
    public int ID { get; set; }

    [IsSave]
    public Int16 ACC_ID { get; set; }

    [IsSave]
    public byte REL_TYPE_ID { get; set; }

    /// <summary>
    /// REL_NAME starts empty rather than null; the other optional fields here are nullable.
    /// </summary>
    [IsSave]
    public string REL_NAME { get; set; } = "";

    [IsSave]
    public string MOBILE_NO { get; set; }

    [IsSave]
    public DateTime? DOB { get; set; }

    [IsSave]
    public byte? OCCUPATION_ID { get; set; }
}
