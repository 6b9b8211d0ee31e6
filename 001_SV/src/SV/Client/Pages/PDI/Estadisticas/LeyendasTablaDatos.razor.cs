/*
 * Renders a fixed legend that explains the column abbreviations E1, E2, P1 and P2 used in the
 * statistics tables, pairing each bold code with its localized description.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace SV.Client.Pages.PDI.Estadisticas
{
    public class LeyendasTablaDatos : ComponentBase
    {
        /// <summary>
        /// Looks up each description by its Spanish source text, so the key strings below must
        /// match the localization resources exactly.
        /// </summary>
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Uses Radzen's legend CSS classes so the list matches the look of chart legends.
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "rz-legend-items mt-3");

            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "rz-legend-item");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "rz-legend-item-text");
            // The code label is inserted as raw markup so the strong tag renders, while AddContent
            // on the next line HTML-encodes the localized text.
            builder.AddMarkupContent(6, "<strong>E1:</strong> ");
            builder.AddContent(7, Loc["% Estudiantes con algún acceso"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");

            builder.OpenElement(9, "li");
            builder.AddAttribute(10, "class", "rz-legend-item");
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "rz-legend-item-text");
            builder.AddMarkupContent(13, "<strong>E2:</strong> ");
            builder.AddContent(14, Loc["Estudiante/día"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n    ");

            builder.OpenElement(16, "li");
            builder.AddAttribute(17, "class", "rz-legend-item");
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "rz-legend-item-text");
            builder.AddMarkupContent(20, "<strong>P1:</strong> ");
            builder.AddContent(21, Loc["Nº de días distintos con algún acceso del profesor/a"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n    ");

            builder.OpenElement(23, "li");
            builder.AddAttribute(24, "class", "rz-legend-item");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "rz-legend-item-text");
            builder.AddMarkupContent(27, "<strong>P2:</strong> ");
            builder.AddContent(28, Loc["Nº de páginas a las que accede el profesor/a"].Value);
            builder.CloseElement();
            builder.CloseElement();

            // Closes the list; each item above closes its span before its li, so the element
            // nesting stays balanced.
            builder.CloseElement();
        }
    }
}
