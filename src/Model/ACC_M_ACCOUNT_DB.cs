/*
 * Defines the data shapes for accounts. M_ACCOUNT splits its saved properties into two groups by
 * the name given to [IsSave]. Most carry "M_ACCOUNT", while the last four (ACC_TYPE_IDs, OPEN_AMT,
 * OPEN_TYPE_ID and DESIGNATION_ID) carry "M_ACC_TYPE". AccList is a flat listing shape: lookups
 * appear as text (ACC_HEAD, AREA_NAME, CITY_NAME, OPEN_TYPE), and ACC_CODE is a string instead of
 * the Int32 used in M_ACCOUNT.
 */
using System.ComponentModel.DataAnnotations;
using swfBlazor;

namespace belreTec.Model;
public class M_ACCOUNT
{
    /// <summary>
    /// ID is the only property with a bare [IsSave] and no group name, next to [Key].
    /// </summary>
    [Key]
    [IsSave]
    public Int16 ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int32 ACC_CODE { get; set; }

    [IsSave("M_ACCOUNT")]
    public string PREFIX { get; set; }

    /// <summary>
    /// ACC_NAME starts as an empty string, which [Required] rejects by default, so the name must be
    /// filled before validation passes. It is also capped at 200 characters.
    /// </summary>
    [IsSave("M_ACCOUNT")]
    [Display(Name = "ખાતા નું નામ")]
    [Required(ErrorMessage = "નામ લખવું ફરજીયા છે!")]
    [DataType(DataType.Text)]
    [MaxLength(200)]
    public string ACC_NAME { get; set; } = "";

    [IsSave("M_ACCOUNT")]
    public string SHORT_NAME { get; set; } = "";

    [IsSave("M_ACCOUNT")]
    public string ENG_NAME { get; set; } = "";

    [IsSave("M_ACCOUNT")]
    public string ADDR_1 { get; set; }

    [IsSave("M_ACCOUNT")]
    public string ADDR_2 { get; set; }

    /// <summary>
    /// The location ids here are not nullable, so an unset area, city, state or country is 0,
    /// whereas M_ACC_ADDR uses nullable ids for the same fields.
    /// </summary>
    [IsSave("M_ACCOUNT")]
    public Int32 AREA_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int32 CITY_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int32 STATE_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int16 COUNTRY_ID { get; set; }

    /// <summary>
    /// PINCODE is stored as text here but as Int32? in M_ACC_ADDR.
    /// </summary>
    [IsSave("M_ACCOUNT")]
    public string PINCODE { get; set; }

    [IsSave("M_ACCOUNT")]
    public string PHONE_1 { get; set; }

    [IsSave("M_ACCOUNT")]
    public string PHONE_2 { get; set; }

    [IsSave("M_ACCOUNT")]
    public string FAX { get; set; }

    [IsSave("M_ACCOUNT")]
    public string EMAIL_ADDR { get; set; }

    [IsSave("M_ACCOUNT")]
    public string MOBILE_1 { get; set; }

    [IsSave("M_ACCOUNT")]
    public string MOBILE_2 { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int16 ACC_HEAD_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public byte TAX_TYPE { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int16 P_ACC_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public Int16 DEPT_ID { get; set; }

    [IsSave("M_ACCOUNT")]
    public decimal SALARY { get; set; } = 0;

    [IsSave("M_ACCOUNT")]
    public string GST_NO { get; set; }

    [IsSave("M_ACCOUNT")]
    public string CST_NO { get; set; }

    [IsSave("M_ACCOUNT")]
    public string PAN_NO { get; set; }

    [IsSave("M_ACCOUNT")]
    public string TAN_NO { get; set; }

    [IsSave("M_ACCOUNT")]
    public string ADHAR_CARD { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_ACC_NAME { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_ACC_NO { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_IFSC { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_SWIFT { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_NAME { get; set; }

    [IsSave("M_ACCOUNT")]
    public string BANK_BRANCH { get; set; }

    [IsSave("M_ACCOUNT")]
    public string REF_NAME { get; set; }

    [IsSave("M_ACCOUNT")]
    public string REF_MOBILE_1 { get; set; }

    /// <summary>
    /// A new account starts active and not blacklisted.
    /// </summary>
    [IsSave("M_ACCOUNT")]
    public bool IS_BLACKLIST { get; set; } = false;

    [IsSave("M_ACCOUNT")]
    public bool IS_ACTIVE { get; set; } = true;

    /// <summary>
    /// ACC_TYPE_IDs holds its values in a single string; AccList gives the same field a default of
    /// "0" instead of null.
    /// </summary>
    [IsSave("M_ACC_TYPE")]
    public string ACC_TYPE_IDs { get; set; }

    [IsSave("M_ACC_TYPE")]
    public decimal OPEN_AMT { get; set; }

    /// <summary>
    /// A new instance starts with OPEN_TYPE_ID 1 and DESIGNATION_ID 0.
    /// </summary>
    [IsSave("M_ACC_TYPE")]
    public byte OPEN_TYPE_ID { get; set; } = 1;

    [IsSave("M_ACC_TYPE")]
    public byte DESIGNATION_ID { get; set; } = 0;
}

/// <summary>
/// Read-only listing row. DESIGNATION_ID is short here but byte in M_ACCOUNT, and text columns such
/// as ACC_HEAD and CITY_NAME stand in for the ids held in M_ACCOUNT.
/// </summary>
public class AccList
{
    public Int16 ID { get; set; }

    public string ACC_CODE { get; set; } = "";

    public string ACC_NAME { get; set; } = "";

    public string SHORT_NAME { get; set; } = "";

    public string ACC_HEAD { get; set; }

    public string USE_AS { get; set; }

    public string AREA_NAME { get; set; }

    public string CITY_NAME { get; set; }

    public string MOBILE { get; set; }

    public Int16 DEPT_ID { get; set; } = 0;

    public short DESIGNATION_ID { get; set; }

    public Int16 ACC_HEAD_ID { get; set; }

    public Int16 P_ACC_ID { get; set; }

    public byte TAX_TYPE { get; set; }

    public Int32 STATE_ID { get; set; }

    public string GST_CODE { get; set; }

    public decimal OPEN_AMT { get; set; }

    public string OPEN_TYPE { get; set; }

    /// <summary>
    /// Defaults to "0" so a row built without this column still has a non-null value.
    /// </summary>
    public string ACC_TYPE_IDs { get; set; } = "0";

    public bool IS_ACTIVE { get; set; } = true;
}
