// Stand-in for the maker's control types (valbemexBlazor.Controls), with the members the program uses.
// Names the program spells two ways are members of the one enum with the same value.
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
        EditDelete = Edit | Delete,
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

    public static class ValbemexFuncs { }

    public static class ValbemexIcon { }
}
