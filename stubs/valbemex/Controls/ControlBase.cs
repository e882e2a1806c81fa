using Microsoft.AspNetCore.Components;

namespace valbemexBlazor.Controls
{
    /// <summary>The parameters every input control takes.</summary>
    public abstract class ControlBase : ComponentBase
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public bool Required { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public DGPaging Paging { get; set; }
        [Parameter] public List<string> FormControls { get; set; }
    }
}
