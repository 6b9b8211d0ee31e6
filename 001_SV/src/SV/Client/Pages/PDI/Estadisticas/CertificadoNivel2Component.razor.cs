/*
 * Renders a "Certificado Nivel 2" statistics panel with hand-written RenderTreeBuilder calls,
 * taking all its data from a cascaded EstadisticasCursoDTO. BuildRenderTree lays out the
 * container: a card of element groups beside a gold certificate badge, then a card of monthly
 * indicators. The two cards receive BuildGruposElementos and BuildIndicadores as render fragments,
 * so those methods run when each card renders its child content, not while BuildRenderTree runs.
 * BuildCampo and BuildColumna wrap repeated markup in regions so that every call can reuse the
 * same inner sequence numbers. Value must be set before rendering, because every method except
 * BuildIndicadores reads its members directly.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Client.Pages.PDI.Estadisticas
{
    public class CertificadoNivel2Component : ComponentBase
    {
        /// <summary>
        /// Shared by both cards, so they look alike: no shadow, and a gap below each.
        /// </summary>
        private const string CardStyle = "box-shadow: none; margin-bottom: 10px;";
        /// <summary>
        /// Raw markup for a thin grey rule, added as a single markup frame between the summary row
        /// and the per-area fields.
        /// </summary>
        private const string SeparadorMarkup = "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\">";

        /// <summary>
        /// With no Name given, this is matched to the nearest ancestor cascading a value of type
        /// EstadisticasCursoDTO.
        /// </summary>
        [CascadingParameter] public EstadisticasCursoDTO? Value { get; set; }
        [Inject] IStringLocalizer<App> Loc { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals that the renderer uses to match frames between
        /// renders, so they must stay constant for each call site and should keep increasing in
        /// source order when elements are added or moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-12 col-md-9");
            builder.OpenComponent<RadzenCard>(6);
            builder.AddComponentParameter(7, "Style", CardStyle);
            // Casting the method group gives a delegate that the card calls later with its own
            // builder, which is why the helper uses its own numbering from 0.
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)BuildGruposElementos);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-12 col-md-3 d-flex justify-content-end");
            builder.OpenComponent<TALDALIOCertifica>(11);
            builder.AddComponentParameter(12, "Value", Value.CN2_certificadoNivel2CCD);
            // The badge gets a temporary flag only when CN2_ccd is exactly 0f; any other value,
            // even a tiny one, passes false.
            builder.AddComponentParameter(13, "ValueTemporal", Value.CN2_ccd == 0f);
            builder.AddComponentParameter(14, "Texto", (string)Loc["Certificado Nivel 2"]);
            builder.AddComponentParameter(15, "Color", TALDALIOCertifica.CertColor.Gold);
            builder.AddComponentParameter(16, "Height", 200);
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the row, so the indicators card below spans the full container width instead
            // of sitting in a column.
            builder.CloseElement();

            builder.OpenComponent<RadzenCard>(17);
            builder.AddComponentParameter(18, "Style", CardStyle);
            builder.AddComponentParameter(19, "ChildContent", (RenderFragment)BuildIndicadores);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the content of the first card: a heading with the overall pass result, the
        /// separator, and one field per area.
        /// </summary>
        private void BuildGruposElementos(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-8 text-truncate");
            builder.OpenElement(4, "h2");
            builder.AddContent(5, (string)Loc["Grupos de elementos"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-4 text-right mb-2");
            builder.OpenComponent<BooleanComponent>(8);
            builder.AddComponentParameter(9, "Value", Value.N2_superaGruposElementos);
            // This fragment reads Value when the BooleanComponent renders it, so it shows the
            // state current at that render.
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(contenido =>
            {
                contenido.OpenElement(0, "span");
                contenido.AddAttribute(1, "class", "display-4");
                // Unlike the headings, these two words are literals and are not passed through the
                // localizer.
                contenido.AddContent(2, Value.N2_superaGruposElementos ? "SI" : "NO");
                contenido.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(11, SeparadorMarkup);

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex flex-row align-items-center");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");

            // Each field takes its own outer sequence, 16 to 22, and BuildCampo opens a region
            // there so the inner numbers 0 to 4 do not collide across the seven calls.
            BuildCampo(builder, 16, "Interacción", Value.N2_INTERACCION, Value.N2_superaInteraccion);
            BuildCampo(builder, 17, "Actividad", Value.N2_ACTIVIDAD, Value.N2_superaActividad);
            BuildCampo(builder, 18, "Autoevaluación", Value.N2_AUTOEVALUACION, Value.N2_superaAutoevaluacion);
            BuildCampo(builder, 19, "Organización", Value.N2_ORGANIZACION, Value.N2_superaOrganizacion);
            BuildCampo(builder, 20, "Recursos", Value.N2_RECURSOS, Value.N2_superaRecursos);
            BuildCampo(builder, 21, "Actividad avanzada", Value.N2_ACTIVIDADAVANZADA, Value.N2_superaActividadAvanzada);
            BuildCampo(builder, 22, "Evaluación", Value.N2_EVALUACION, Value.N2_superaEvaluacion);

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The title is used as a localization key, so Loc must have an entry for each of the seven
        /// literals passed in, or it falls back to that key text.
        /// </summary>
        private void BuildCampo(RenderTreeBuilder builder, int sequence, string titulo, short valor, bool supera)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TALDALIOField<short>>(0);
            builder.AddComponentParameter(1, "Label", (string)Loc[titulo]);
            builder.AddComponentParameter(2, "Value", valor);
            builder.AddComponentParameter(3, "Size", 3);
            // The fragment ignores its short context and uses the captured valor and supera; for
            // valor 5 and supera true it renders a bold "5" followed by a BooleanComponent given
            // true.
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment<short>)(context => contenido =>
            {
                contenido.OpenElement(0, "strong");
                contenido.AddAttribute(1, "class", "mr-3");
                contenido.AddContent(2, valor);
                contenido.CloseElement();
                contenido.OpenComponent<BooleanComponent>(3);
                contenido.AddComponentParameter(4, "Value", supera);
                contenido.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the second card: a heading, then a sortable, filterable grid of monthly
        /// certificate rows and a legend, inside four nested divs.
        /// </summary>
        private void BuildIndicadores(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 text-truncate");
            builder.OpenElement(4, "h2");
            builder.AddContent(5, (string)Loc["Indicadores"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-row align-items-center");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-12");

            // When Value is null the four wrapper divs still render, but empty, with neither the
            // grid nor the legend.
            if (Value != null)
            {
                builder.OpenComponent<RadzenDataGrid<EstadisticasCursoCertificadoDTO>>(14);
                builder.AddComponentParameter(15, "Data", Value?.CertificadoNivel2);
                builder.AddComponentParameter(16, "ColumnsText", "Mi texto");
                builder.AddComponentParameter(17, "AllowFiltering", true);
                builder.AddComponentParameter(18, "FilterMode", FilterMode.Advanced);
                builder.AddComponentParameter(19, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddComponentParameter(20, "AllowSorting", true);
                builder.AddComponentParameter(21, "AllowMultiColumnSorting", true);
                // The grid shows this centred grey message in place of rows when the data has no
                // items.
                builder.AddComponentParameter(22, "EmptyTemplate", (RenderFragment)(contenido =>
                {
                    contenido.OpenElement(0, "p");
                    contenido.AddAttribute(1, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    contenido.AddContent(2, (string)Loc["No hay datos para mostrar."]);
                    contenido.CloseElement();
                }));
                // Column definitions come from BuildColumnas, which the grid calls with its own
                // builder.
                builder.AddComponentParameter(23, "Columns", (RenderFragment)BuildColumnas);
                builder.CloseComponent();

                // Rendered right under the grid and only alongside it, so the legend for the short
                // column titles never appears on its own.
                builder.OpenComponent<LeyendasTablaDatos>(24);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Property strings are property names on EstadisticasCursoCertificadoDTO that the grid
        /// uses to read, sort and bind each column, so they must match those names exactly.
        /// </summary>
        private void BuildColumnas(RenderTreeBuilder builder)
        {
            BuildColumna(builder, 0, "anio", "Año", null, null);
            BuildColumna(builder, 1, "mes", "Mes", null, null);
            // "{0} %" puts the value before a percent sign, so 75 is shown as "75 %"; the count
            // columns use "{0}", which shows the bare value.
            BuildColumna(builder, 2, "porcentajeAlumnosAccesoMes", "E1", TextAlign.Right, "{0} %");
            BuildColumna(builder, 3, "nAlumnosDiaMes", "E2", TextAlign.Right, "{0}");
            BuildColumna(builder, 4, "nDiasDistintosAccesoProfesorMes", "P1", TextAlign.Right, "{0}");
            BuildColumna(builder, 5, "nAccesoTotalesProfesorMes", "P2", TextAlign.Right, "{0}");

            builder.OpenComponent<RadzenDataGridColumn<EstadisticasCursoCertificadoDTO>>(6);
            builder.AddComponentParameter(7, "Property", "superaMesIndicadores");
            builder.AddComponentParameter(8, "Title", (string)Loc["Supera indicadores"]);
            builder.AddComponentParameter(9, "Filterable", false);
            builder.AddComponentParameter(10, "Sortable", true);
            builder.AddComponentParameter(11, "TextAlign", TextAlign.Center);
            // This column supplies its own cell template, so each row shows a BooleanComponent
            // icon instead of text.
            builder.AddComponentParameter(12, "Template", (RenderFragment<EstadisticasCursoCertificadoDTO>)(context => contenido =>
            {
                contenido.OpenComponent<BooleanComponent>(0);
                // Convert.ToBoolean turns the row value into a bool whatever its runtime type; a
                // null reference gives false.
                contenido.AddComponentParameter(1, "Value", Convert.ToBoolean(context.superaMesIndicadores));
                contenido.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The alignment and format are added only when given, so a column built without them keeps
        /// the grid's default alignment and formatting.
        /// </summary>
        private void BuildColumna(RenderTreeBuilder builder, int sequence, string propiedad, string titulo, TextAlign? alineacion, string? formato)
        {
            // The caller's sequence opens a region, giving the fixed inner numbers 0 to 6 their
            // own scope on each call, including the two that may be skipped.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<EstadisticasCursoCertificadoDTO>>(0);
            builder.AddComponentParameter(1, "Property", propiedad);
            builder.AddComponentParameter(2, "Title", (string)Loc[titulo]);
            builder.AddComponentParameter(3, "Filterable", false);
            builder.AddComponentParameter(4, "Sortable", true);
            if (alineacion.HasValue)
            {
                builder.AddComponentParameter(5, "TextAlign", alineacion.Value);
            }
            if (formato != null)
            {
                builder.AddComponentParameter(6, "FormatString", formato);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
