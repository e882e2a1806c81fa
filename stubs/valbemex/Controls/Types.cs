// Stand-in for the maker's control types (valbemexBlazor.Controls), with the members the program uses.
// Names the program spells two ways are members of the one enum with the same value.
using System.Globalization;

namespace valbemexBlazor.Controls
{
    /// <summary>Which buttons a pager or grid offers.</summary>
    [Flags]
    public enum GridViewStatus
    {
        None = 0, none = None,
        Add = 1, CanAdd = Add, CanInsert = Add,
        Edit = 2, CanEdit = Edit,
        Delete = 4, CanDelete = Delete,
        View = 8, CanView = View, CanPage = View,
        Search = 16,
        Print = 32,
        ReadOnly = 64, Read = ReadOnly,
        EditDelete = Add | Edit | Delete,   // the heads grid adds, edits and deletes through it
        All = Add | Edit | Delete | View | Search | Print
    }

    /// <summary>The entry mode of a page.</summary>
    public enum AEDVStatus { None, Add, Insert, Edit, Delete, View, Audited }

    public enum inputType
    {
        TextBox, Number, num, number_n, NumDec2, Decimal, amount, Money, Float, Integer,
        Date, date, DateTime, checkbox, tbCheckbox, Combo, Select, DataList, Link, LinkBtn, ButtonLink
    }

    public enum CellAlignment
    {
        Left = 0, left = Left, MiddleLeft = Left,
        Center = 1, center = Center, MiddleCenter = Center,
        Right = 2, right = Right, MiddleRight = Right
    }

    public enum SortDirection { None = 0, Ascending = 1, Asc = Ascending, Asending = Ascending, Descending = 2 }

    public enum rowEditAt { Inline, Bottom }

    public enum rowSelection { Single, Multiple }

    public class DGColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Width { get; set; }
        public inputType InputType { get; set; }
        public string Format { get; set; }
        public SortDirection SortDirection { get; set; }
        public CellAlignment CellAlignment { get; set; }
        public bool AllowEdit { get; set; } = true;
        public bool Required { get; set; }
        public bool Visible { get; set; } = true;
        public string FooterText { get; set; }
        public object DataSource { get; set; }
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public string RowValueField { get; set; }
        public bool SuppressZero { get; set; }
        public string SuppressOn { get; set; }
        public string SubValue { get; set; }
    }

    public class sEventArgs
    {
        public object Value { get; set; }
    }

    public class sRowEventArg
    {
        public object Row { get; set; }
        public bool IsEdit { get; set; }
    }

    public class sColumnEventArg
    {
        public object Row { get; set; }
        public DGColumn Column { get; set; }
        public object RealEventArg { get; set; }
    }

    public class TreeNode
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool Expand { get; set; }
        public List<TreeNode> Nodes { get; } = new();

        public void Clear() => Nodes.Clear();

        /// <summary>Adds a child node and returns it.</summary>
        public TreeNode Add(string text, string value)
        {
            TreeNode node = new() { Text = text, Value = value };
            Nodes.Add(node);
            return node;
        }
    }

    public class ComboListData
    {
        public object DataSource { get; set; }
        public string ValueMember { get; set; }
        public string TextMember { get; set; }
    }

    /// <summary>Helpers the controls share: row fields by name and value conversion.</summary>
    public static class ValbemexFuncs
    {
        internal static object GetField(object row, string name) =>
            row == null || name == null ? null : row.GetType().GetProperty(name)?.GetValue(row);

        internal static void SetField(object row, string name, object value)
        {
            var prop = row?.GetType().GetProperty(name ?? "");
            if (prop != null && prop.CanWrite) prop.SetValue(row, ToType(value, prop.PropertyType));
        }

        /// <summary>Converts an input value to the target type; blank text gives the type's default.</summary>
        internal static object ToType(object value, Type type)
        {
            Type baseType = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || (value is string s && s.Trim() == ""))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (baseType.IsInstanceOfType(value)) return value;
            if (baseType == typeof(DateTime)) return value.toString().toDateTime();
            if (baseType == typeof(bool)) return value is string b ? b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value);
            if (baseType == typeof(string)) return value.toString();
            if (baseType.IsEnum) return Enum.ToObject(baseType, Convert.ToInt32(value));
            decimal nValue = value is string t ? t.Replace(",", "").toDecimal() : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (baseType != typeof(decimal) && baseType != typeof(double) && baseType != typeof(float)) nValue = Math.Round(nValue);
            return Convert.ChangeType(nValue, baseType, CultureInfo.InvariantCulture);
        }

        /// <summary>The display text of a value; dates without a format show as dd-MM-yyyy.</summary>
        internal static string Show(object value, string format)
        {
            if (value is DateTime d) return d == DateTime.MinValue ? "" : d.ToString(format.isEmpty() ? "dd-MM-yyyy" : format);
            if (value is IFormattable f && !format.isEmpty()) return f.ToString(format, CultureInfo.CurrentCulture);
            return value.toString();
        }
    }

    public static class ValbemexIcon { }
}
