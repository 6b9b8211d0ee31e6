/*
 * Wraps an optional Bootstrap spinner in an inline flex div. The spinner appears only while
 * IsLoading is true, and Size, when given, becomes a spinner-border- suffix class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared {

    public partial class LoadingField : ComponentBase {

        [Parameter]
        public bool IsLoading { get; set; } = false;

        [Parameter]
        public string? Size { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-inline-flex justify-content-start");

            if (IsLoading) {
                // For example, Size "sm" gives the classes "spinner-border spinner-border-sm"; a
                // null or empty Size leaves a trailing space after "spinner-border".
                var sizeClass = string.IsNullOrEmpty(Size) ? "" : "spinner-border-" + Size;

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "spinner-border " + sizeClass);
                builder.AddAttribute(4, "role", "status");
                builder.AddMarkupContent(5, "<span class=\"sr-only\">Loading...</span>");
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
