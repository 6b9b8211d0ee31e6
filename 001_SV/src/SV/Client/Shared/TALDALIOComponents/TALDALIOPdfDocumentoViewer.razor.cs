/*
 * Embeds a base64-encoded PDF in the page through an object element. While Base64Document is null
 * or empty, it shows a "Generando documento" message and a LoadingComponent instead. The value may
 * arrive with or without the data URL prefix; the prefix is added when missing, so the object
 * always receives a complete data URL.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Services;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOPdfDocumentoViewer : ComponentBase
    {
        [Parameter]
        public string Base64Document { get; set; }

        [Inject]
        CommonHttpService service { get; set; } = null;

        [Inject]
        StateContainerService currentState { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(Base64Document))
            {
                builder.AddMarkupContent(0, "<p>Generando documento ...</p>\r\n    ");
                builder.OpenComponent<LoadingComponent>(1);
                builder.CloseComponent();
                return;
            }

            // A bare base64 payload gets the prefix prepended, and a value that already starts
            // with it is used as is, so the prefix is never doubled.
            string pdfData = Base64Document.StartsWith("data:application/pdf;base64,")
                ? Base64Document
                : "data:application/pdf;base64," + Base64Document;

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-12");
            builder.OpenElement(6, "object");
            builder.AddAttribute(7, "width", "100%");
            builder.AddAttribute(8, "height", "600px");
            builder.AddAttribute(9, "data", pdfData);
            builder.AddAttribute(10, "type", "application/pdf");
            builder.AddAttribute(11, "class", "internal");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
