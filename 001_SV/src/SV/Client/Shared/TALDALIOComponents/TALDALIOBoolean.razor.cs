/*
 * Shows a boolean as a pill-shaped Radzen badge in large font, with success style and the text
 * "SI" when Value is true, and danger style with "NO" otherwise.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOBoolean : ComponentBase
    {
        [Parameter] public bool Value { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> ExtraParams { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Both branches build the same badge, and the ChildContent branch also passes the
            // content into the badge. The two branches use different sequence numbers, so
            // switching between them makes the renderer replace the badge rather than update it in
            // place.
            if (ChildContent != null)
            {
                __builder.OpenComponent<RadzenBadge>(0);
                __builder.AddComponentParameter(1, "BadgeStyle", Value ? BadgeStyle.Success : BadgeStyle.Danger);
                __builder.AddComponentParameter(2, "Text", Value ? "SI" : "NO");
                __builder.AddComponentParameter(3, "IsPill", true);
                __builder.AddComponentParameter(4, "Style", "font-size: large");
                __builder.AddAttribute(5, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddContent(6, ChildContent);
                }));
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<RadzenBadge>(7);
                __builder.AddComponentParameter(8, "BadgeStyle", Value ? BadgeStyle.Success : BadgeStyle.Danger);
                __builder.AddComponentParameter(9, "Text", Value ? "SI" : "NO");
                __builder.AddComponentParameter(10, "IsPill", true);
                __builder.AddComponentParameter(11, "Style", "font-size: large");
                __builder.CloseComponent();
            }
        }
    }
}
