// Stand-in for the maker's swfBlazor attribute: marks a model property that is written to its table.
namespace swfBlazor
{
    /// <summary>Marks a property as saved; with a table name, saved to that table only.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsSaveAttribute : Attribute
    {
        public string Table { get; }
        public IsSaveAttribute() { }
        public IsSaveAttribute(string table) { Table = table; }
    }
}
