// Stand-in for the maker's paging object shared by a pager, its grids and the input controls.
namespace valbemexBlazor.Controls
{
    public class DGPaging
    {
        public bool Enabled { get; set; }
        public int PageSize { get; set; }
        public AEDVStatus PageStatus { get; set; }
        public AEDVStatus PageLastStatus { get; set; }
        public string PageName { get; set; }
        public GridViewStatus UserCan { get; set; }

        /// <summary>Adds "{0} is required!" for each registered required control left empty; returns the same dictionary.</summary>
        public Dictionary<string, string> IsValid(Dictionary<string, string> errors, List<string> formControls = null) => throw new NotImplementedException();
    }
}
