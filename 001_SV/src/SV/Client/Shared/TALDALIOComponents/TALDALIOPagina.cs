/*
 * Lays out a page header with the title on the left and optional controls on the right, then the
 * page body. The help switch is a TALDALIOHelpBox with ShowSwitch and no content, so it draws only
 * the switch that shows or hides every help box on the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Page frame: the title, on its right the help switch and the close button (which goes back
/// through the breadcrumb), then the page content.
/// </summary>
public class TALDALIOPagina : ComponentBase
{
    [Parameter] public string Title { get; set; }
    [Parameter] public bool ShowClose { get; set; } = true;
    [Parameter] public bool ShowHelpSwitch { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Any attributes the caller adds that are not declared parameters go on the outer div.
        builder.AddMultipleAttributes(1, Attributes);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex justify-content-between align-items-center mb-2");
        builder.OpenElement(4, "h2");
        builder.AddContent(5, Title);
        builder.CloseElement();
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex align-items-center");
        if (ShowHelpSwitch)
        {
            builder.OpenComponent<TALDALIOHelpBox>(8);
            builder.AddComponentParameter(9, "ShowSwitch", true);
            // The class is not a parameter of TALDALIOHelpBox, so its captured Attributes take it
            // and it lands on the help box's outer div.
            builder.AddAttribute(10, "class", "me-3");
            builder.CloseComponent();
        }
        // ShowClose is on by default; pages must set it to false to hide the button.
        if (ShowClose)
        {
            builder.OpenComponent<TALDALIOClosePageButton>(11);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(12, ChildContent);
        builder.CloseElement();
    }
}
