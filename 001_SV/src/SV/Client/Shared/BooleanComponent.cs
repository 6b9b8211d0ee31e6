/*
 * Displays a bool as a pill badge in large type. A true Value gives a green Success badge with the
 * text "SI"; false gives a red Danger badge with "NO". Nothing is rendered when Visible is false.
 * When ChildContent is supplied, it is passed into the badge's ChildContent along with the same
 * Text and style.
 */
using Humanizer.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;


namespace SV.Client.Shared
{
    public partial class BooleanComponent : ComponentBase
    {
        [Parameter]
        public bool Value { get; set; }

        /// <summary>
        /// Defaults to true, so the badge shows unless a parent explicitly passes false.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; }=true;

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object>? ExtraParams { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Visible)
            {
                // Both branches set the same parameters and differ only in whether ChildContent is
                // forwarded. Any change to style, colours or text must be made in both.
                if (ChildContent != null)
                {

                    __builder.OpenComponent<RadzenBadge>(0);
                    __builder.AddComponentParameter(1, "BadgeStyle", RuntimeHelpers.TypeCheck(Value ? BadgeStyle.Success : BadgeStyle.Danger));
                    __builder.AddComponentParameter(2, "Text", RuntimeHelpers.TypeCheck((Value ? "SI" : "NO")));
                    __builder.AddComponentParameter(3, "IsPill", RuntimeHelpers.TypeCheck(true));
                    __builder.AddComponentParameter(4, "Style", "font-size: large");
                    __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) => {
                        __builder2.AddContent(6, ChildContent);

                    }));
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<RadzenBadge>(7);
                    __builder.AddComponentParameter(8, "BadgeStyle", RuntimeHelpers.TypeCheck(Value ? BadgeStyle.Success : BadgeStyle.Danger));
                    __builder.AddComponentParameter(9, "Text", RuntimeHelpers.TypeCheck((Value ? "SI" : "NO")));
                    __builder.AddComponentParameter(10, "IsPill", RuntimeHelpers.TypeCheck(true));
                    __builder.AddComponentParameter(11, "Style", "font-size: large");
                    __builder.CloseComponent();
                }
            }
        }
    }
}
