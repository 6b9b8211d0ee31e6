/*
 * Wraps child content in a Bootstrap "row" div, appending any Class value to the "row" class and
 * passing every unmatched attribute through to the div. A null Class leaves just "row " as the
 * class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIORow : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> ExtraAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row " + Class);
            builder.AddMultipleAttributes(2, ExtraAttributes);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
