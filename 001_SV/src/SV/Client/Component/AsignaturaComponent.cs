/*
 * Renders one transfer subject as a bordered block: the name in bold and the university muted
 * below it, then a row of four labelled fields built by AddCampo and a wider column holding a
 * CalificacionComponent. Field labels come from the localizer, so the keys passed must match its
 * resource entries.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using SV.Client;
using SV.Client.Shared;
using SV.SharedMain.DTO.Models.Entidad.Traslados;

namespace Component
{
    /// <summary>
    /// One subject of a transfer: its name and university, then credits, type, year, sitting and
    /// grade, the grade coloured as CalificacionComponent colours it.
    /// </summary>
    public class AsignaturaComponent : ComponentBase
    {
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;
        [Parameter] public TrasladosAsignaturaDTO Asignatura { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so that Blazor's diff can match each element
            // between renders; computed or reused numbers would break that matching.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "border-bottom py-2");
            builder.OpenElement(2, "strong");
            builder.AddContent(3, Asignatura.Nombre);
            builder.CloseElement();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "text-muted");
            builder.AddContent(6, Asignatura.Universidad);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            // Each AddCampo call takes one sequence number and opens a region, so its inner
            // elements can reuse numbers 0 to 5 without clashing with 13 onwards here.
            AddCampo(builder, 9, Loc["Créditos"], Asignatura.Creditos);
            AddCampo(builder, 10, Loc["Tipo"], Asignatura.Tipo);
            AddCampo(builder, 11, Loc["Curso académico"], Asignatura.CursoAcademico);
            AddCampo(builder, 12, Loc["Convocatoria"], Asignatura.Convocatoria);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-12 col-md-4");
            builder.OpenComponent<CalificacionComponent>(15);
            builder.AddComponentParameter(16, "Value", Asignatura.CalificacionTexto);
            // Text joins the grade's wording and number. For example, a CalificacionTexto of
            // "Notable" and a CalificacionNota of 7.5 show "Notable (7.5)", while Value gets only
            // "Notable".
            builder.AddComponentParameter(17, "Text", $"{Asignatura.CalificacionTexto} ({Asignatura.CalificacionNota})");
            builder.CloseComponent();
            // Closes the grade column; the next two closes end the row and then the outer block,
            // in reverse order of opening.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void AddCampo(RenderTreeBuilder builder, int sequence, string etiqueta, string? valor)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6 col-md-2");
            builder.OpenElement(2, "small");
            builder.AddContent(3, etiqueta);
            builder.CloseElement();
            builder.OpenElement(4, "div");
            builder.AddContent(5, valor);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
