/*
 * Renders the detail view of one convalidation item: a bold description line, then a Bootstrap row
 * of six labelled fields. BuildRenderTree emits each field through AddCampo and passes the value
 * as a RenderFragment. Plain values go through Negrita, while the grade and status fields supply
 * their own inline fragments. Labels come from the injected localizer, and Item must be set by the
 * parent before rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using SV.SharedMain.DTO.Models.Entidad.Convalidaciones;

namespace SV.Client.Pages.Alumno.Convalidaciones
{
    public class ConvalidacionComponent : ComponentBase
    {
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;
        [Parameter] public ConvalidacionesConvalidacionDTO Item { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "strong");
            builder.AddContent(1, Item.Descripcion);
            builder.CloseElement();
            builder.AddMarkupContent(2, "\r\n");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            // Column widths add up to 12 per row at md and up. Tipo 6 + element 3 + credits 3 fill
            // the first row, and Convocatoria 6 + grade 3 + status 3 fill the second. Below md
            // every field is col-12 and stacks.
            AddCampo(builder, 5, "col-12 col-md-6", Loc["Tipo"], Negrita(Item.Tipo));
            builder.AddMarkupContent(6, "\r\n\t");
            AddCampo(builder, 7, "col-12 col-md-3", Loc["Elemento a convalidar/adaptar"], Negrita(Item.TipoElemento));
            builder.AddMarkupContent(8, "\r\n\t");
            AddCampo(builder, 9, "col-12 col-md-3", Loc["Créditos"], Negrita(Item.Creditos));
            builder.AddMarkupContent(10, "\r\n\t");
            AddCampo(builder, 11, "col-12 col-md-6", Loc["Convocatoria"], Negrita(Item.Convocatoria));
            builder.AddMarkupContent(12, "\r\n\t");
            // Shows the grade with the mark in brackets inside one b element. For example,
            // Calificacion Notable with Nota 7.5 renders as Notable ( 7.5 ).
            AddCampo(builder, 13, "col-12 col-md-3", Loc["Calificación"], calificacion =>
            {
                calificacion.OpenElement(0, "b");
                calificacion.AddContent(1, Item.Calificacion);
                calificacion.AddContent(2, " ( ");
                calificacion.AddContent(3, Item.Nota);
                calificacion.AddContent(4, " )");
                calificacion.CloseElement();
            });
            builder.AddMarkupContent(14, "\r\n\t");
            AddCampo(builder, 15, "col-12 col-md-3", Loc["Estado convalidación/adaptación"], estado =>
            {
                estado.OpenElement(0, "h2");
                estado.OpenElement(1, "span");
                // Only the exact string Aceptada gives badge-success; any other state, including a
                // different casing, gets badge-warning.
                estado.AddAttribute(2, "class", "badge badge-pill badge-" + (Item.Estado == "Aceptada" ? "success" : "warning"));
                estado.AddContent(3, Item.Estado);
                estado.CloseElement();
                estado.CloseElement();
            });
            builder.CloseElement();
        }

        private static void AddCampo(RenderTreeBuilder builder, int sequence, string cssClass, string etiqueta, RenderFragment valor)
        {
            // The region gives the helper its own sequence-number space, so its fixed numbers 0 to
            // 6 can repeat on every call without clashing with the caller's 5, 7, 9 and so on.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mt-3");
            builder.AddContent(4, etiqueta);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n\t\t");
            builder.AddContent(6, valor);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Takes object so that strings and numbers alike can be wrapped; the returned fragment
        /// captures the value and renders it inside b when the field is drawn.
        /// </summary>
        private static RenderFragment Negrita(object valor) => builder =>
        {
            builder.OpenElement(0, "b");
            builder.AddContent(1, valor);
            builder.CloseElement();
        };
    }
}
