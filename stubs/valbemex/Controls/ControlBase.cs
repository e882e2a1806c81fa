// Stand-in for the maker's input-control base: caption, style parts, entry-mode lock and Required registration.
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;

namespace valbemexBlazor.Controls
{
    /// <summary>The parameters every input control takes.</summary>
    public abstract class ControlBase : ComponentBase, IDisposable
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public bool Required { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public DGPaging Paging { get; set; }
        [Parameter] public List<string> FormControls { get; set; }

        /// <summary>The controls registered under each FormControls list, for DGPaging.IsValid.</summary>
        static readonly ConditionalWeakTable<List<string>, List<ControlBase>> formLists = new();
        DGPaging regPaging;
        List<string> regList;

        /// <summary>Locked when Disabled, or when bound to a paging object that is not in Add or Edit.</summary>
        protected bool IsLocked => Disabled || (Paging != null && !Paging.IsEditing);

        /// <summary>Part n of the "captionCss|inputCss|..." style.</summary>
        protected string StylePart(int n)
        {
            string[] aParts = (Style ?? "").Split('|');
            return n < aParts.Length ? aParts[n] : "";
        }

        /// <summary>True when a Required control holds no value.</summary>
        internal virtual bool IsEmptyValue() => false;

        internal static List<ControlBase> InList(List<string> list)
        {
            if (!formLists.TryGetValue(list, out List<ControlBase> controls)) return new();
            lock (controls) return controls.ToList();
        }

        protected override void OnParametersSet()
        {
            if (regPaging != Paging)
            {
                regPaging?.Remove(this);
                regPaging = Paging;
                regPaging?.Add(this);
            }
            if (regList != FormControls)
            {
                Unlist();
                regList = FormControls;
                if (regList != null)
                {
                    if (Name != null && !regList.Contains(Name)) regList.Add(Name);
                    List<ControlBase> controls = formLists.GetValue(regList, _ => new());
                    lock (controls) controls.Add(this);
                }
            }
        }

        void Unlist()
        {
            if (regList == null) return;
            if (Name != null) regList.Remove(Name);
            if (formLists.TryGetValue(regList, out List<ControlBase> controls)) lock (controls) controls.Remove(this);
        }

        public virtual void Dispose()
        {
            regPaging?.Remove(this);
            Unlist();
        }
    }
}
