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

        /// <summary>The input controls bound to this paging object.</summary>
        readonly List<ControlBase> controls = new();

        internal bool IsEditing => PageStatus is AEDVStatus.Add or AEDVStatus.Insert or AEDVStatus.Edit;

        /// <summary>A button is offered when UserCan is unset or holds its flag.</summary>
        internal bool Allows(GridViewStatus flag) => UserCan == GridViewStatus.None || (UserCan & flag) != 0;

        internal void Add(ControlBase control) { lock (controls) controls.Add(control); }

        internal void Remove(ControlBase control) { lock (controls) controls.Remove(control); }

        /// <summary>Adds "{0} is required!" for each registered required control left empty; returns the same dictionary.</summary>
        public Dictionary<string, string> IsValid(Dictionary<string, string> errors, List<string> formControls = null)
        {
            List<ControlBase> aCheck;
            lock (controls) aCheck = controls.ToList();
            if (formControls != null) aCheck.AddRange(ControlBase.InList(formControls));
            foreach (ControlBase ctl in aCheck.Distinct())
            {
                if (ctl.Required && !ctl.Disabled && ctl.IsEmptyValue())
                    errors.TryAdd(ctl.Name ?? "", string.Format("{0} is required!", ctl.Caption.isEmpty() ? ctl.Name : ctl.Caption));
            }
            return errors;
        }
    }
}
