/*
 * Displays a labelled value inside a grid column, either through a template supplied by the caller
 * that receives Value, or as bold text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOField<TValue> : ComponentBase
    {
        [Parameter] 
        public string? Label { get; set; }

        [Parameter] 
        public TValue? Value { get; set; }

        [Parameter] 
        public RenderFragment<TValue>? ChildContent { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public int Size { get; set; } = 12;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // When Visible is false nothing is rendered, not even the column div.
            if (Visible)
            {
                __builder.OpenElement(0, "div");
                // Size is not range-checked; the default 12 gives the class "col-12 col-md-12
                // mb-2".
                __builder.AddAttribute(1, "class", "col-12 col-md-" + Size.ToString() + " mb-2");
                if (!string.IsNullOrEmpty(Label))
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", "text-muted");
                    __builder.AddContent(4, Label);
                    __builder.CloseElement();
                }
                // A template receives Value and replaces the default bold output; without a
                // template, Value is rendered between non-breaking spaces.
                if (ChildContent != null)
                {
                    __builder.AddContent(5, ChildContent(Value));
                }
                else
                {
                    __builder.OpenElement(6, "strong");
                    __builder.AddContent(7, " \u00A0 ");
                    __builder.AddContent(8, (object?)Value);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        }
    }
}
