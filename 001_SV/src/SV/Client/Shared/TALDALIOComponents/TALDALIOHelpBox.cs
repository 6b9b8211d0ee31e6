using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Help text that the user can hide. All help boxes share one show/hide setting (shown at
/// start); a box with ShowSwitch draws the switch that changes it, so an empty box with the switch
/// controls every help box of the page.
/// </summary>
public class TALDALIOHelpBox : ComponentBase, IDisposable
{
    private static bool showHelp = true;
    private static event Action HelpToggled;

    [Parameter] public bool ShowSwitch { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> Attributes { get; set; }

    protected override void OnInitialized() => HelpToggled += OnHelpToggled;

    private void OnHelpToggled() => InvokeAsync(StateHasChanged);

    private void Toggle(bool value)
    {
        showHelp = value;
        HelpToggled?.Invoke();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, Attributes);
        if (ShowSwitch)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex justify-content-end align-items-center mb-2");
            builder.OpenComponent<RadzenSwitch>(4);
            builder.AddComponentParameter(5, "Value", showHelp);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, Toggle));
            builder.CloseComponent();
            builder.OpenElement(8, "label");
            builder.AddAttribute(10, "class", "ms-2 mb-0");
            builder.AddContent(11, "Mostrar ayuda");
            builder.CloseElement();
            builder.CloseElement();
        }
        if (showHelp) builder.AddContent(12, ChildContent);
        builder.CloseElement();
    }

    public void Dispose() => HelpToggled -= OnHelpToggled;
}
