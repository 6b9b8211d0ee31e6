/*
 * Shows a block of HTML inside an iframe through its srcdoc attribute, so the markup renders as a
 * separate document in a fixed 210mm by 297mm white box with a thin black border.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOHtmlDocument : ComponentBase
    {
        [Parameter]
        public string HtmlContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "iframe");
            builder.AddAttribute(1, "id", "reportViewer");
            builder.AddAttribute(2, "style", "height:297mm; width:210mm; border: 1px solid #000;background-color:#fff; margin: 0; padding:0;");
            builder.AddAttribute(3, "srcdoc", HtmlContent);
            builder.CloseElement();
        }
    }
}
