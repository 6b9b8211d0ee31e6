/*
 * Wraps content in a responsive grid column that is full width on small screens, with optional
 * medium and large widths.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOColumn : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public int? Md { get; set; }

        [Parameter]
        public int? Size { get; set; }

        [Parameter]
        public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Breakpoint classes are added only for values from 1 to 12, and any other value falls
            // back to full width. Example: Md 6, Size null and Class x give col-12 col-md-6, then
            // empty slots, then x.
            string mdClass = Md.HasValue && Md.Value > 0 && Md.Value <= 12 ? $"col-md-{Md}" : "";
            string lgClass = Size.HasValue && Size.Value > 0 && Size.Value <= 12 ? $"col-lg-{Size}" : "";

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "col-12 " + mdClass + " " + lgClass + " " + Class);
            __builder.AddContent(2, ChildContent);
            __builder.CloseElement();
        }
    }
}
