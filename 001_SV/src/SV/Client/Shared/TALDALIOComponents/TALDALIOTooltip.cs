using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Shows Text in a tooltip while the pointer is over the content (and the icon after it, when
/// one is given).
/// </summary>
public class TALDALIOTooltip : ComponentBase
{
    /// <summary>Material icon that marks content with an explanation.</summary>
    public const string DefaultIcon = "info_outline";

    [Inject] private TooltipService tooltipService { get; set; } = null!;

    [Parameter] public string Text { get; set; }
    [Parameter] public string Icon { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    private ElementReference element;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => tooltipService.Open(element, Text)));
        builder.AddAttribute(2, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => tooltipService.Close()));
        builder.AddContent(3, ChildContent);
        if (!string.IsNullOrEmpty(Icon))
        {
            builder.OpenComponent<RadzenIcon>(4);
            builder.AddComponentParameter(5, "Icon", Icon);
            builder.AddAttribute(6, "class", "ms-1 align-middle");
            builder.CloseComponent();
        }
        builder.AddElementReferenceCapture(7, value => element = value);
        builder.CloseElement();
    }
}
