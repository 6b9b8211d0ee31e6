/*
 * Renders a usage-certificate statistics panel from a cascaded course-statistics object. The panel
 * shows a bronze certificate badge on top, then a card with a localized heading and a sortable,
 * filterable grid of per-month rows followed by a table legend. The whole render tree is built by
 * hand: the main method delegates the card body, the grid's empty message and its columns to
 * private RenderFragment methods. Each fragment is invoked with its own builder. Every visible
 * text is passed through the injected localizer.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using SV.Client.Shared;

namespace SV.Client.Pages.PDI.Estadisticas
{
    public class CertificadoUsoComponent : ComponentBase
    {
        #region Inyeccion de dependencias
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;

        /// <summary>
        /// Supplied by an ancestor cascading a value of this type; it stays null when no ancestor
        /// provides one, and both render paths below handle that case.
        /// </summary>
        [CascadingParameter]
        public EstadisticasCursoDTO? Value { get; set; }
        #endregion

        #region Renderizado
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex justify-content-end");
            builder.OpenComponent<TALDALIOCertifica>(4);
            // With no cascaded value the badge is still rendered, showing the not-certified state
            // (false) instead of being omitted.
            builder.AddComponentParameter(5, "Value", Value?.CU_certificadoUsoCCD ?? false);
            builder.AddComponentParameter(6, "Texto", Loc["Certificado de Uso"].Value);
            builder.AddComponentParameter(7, "Color", TALDALIOCertifica.CertColor.Bronce);
            builder.AddComponentParameter(8, "Height", 200);
            builder.CloseComponent();
            builder.CloseElement();

            // Literal whitespace markup between the badge row and the card; it only affects the
            // emitted HTML spacing.
            builder.AddMarkupContent(9, "\r\n\r\n    ");

            builder.OpenComponent<RadzenCard>(10);
            builder.AddComponentParameter(11, "Style", "box-shadow: none; margin-bottom: 10px;");
            // The card body is rendered lazily through RenderContenidoTarjeta when the card
            // renders its child content, not inline in this method.
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderContenidoTarjeta);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderContenidoTarjeta(RenderTreeBuilder builder)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-12 text-truncate");
            builder.OpenElement(17, "h2");
            builder.AddContent(18, Loc["Indicadores"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(19, "\r\n        ");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex flex-row align-items-center");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-12");

            // Without a cascaded value the card shows only the heading, with no grid and no
            // legend; a present value whose list is empty still renders the grid, which then falls
            // back to RenderSinDatos.
            if (Value != null)
            {
                builder.OpenComponent<RadzenDataGrid<EstadisticasCursoCertificadoDTO>>(28);
                builder.AddComponentParameter(29, "Data", Value.CertificadoUso);
                builder.AddComponentParameter(30, "ColumnsText", "Mi texto");
                // Filtering is enabled at grid level, but every column defined in RenderColumnas
                // sets Filterable to false, so no column actually offers a filter.
                builder.AddComponentParameter(31, "AllowFiltering", true);
                builder.AddComponentParameter(32, "FilterMode", FilterMode.Advanced);
                builder.AddComponentParameter(33, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddComponentParameter(34, "AllowSorting", true);
                builder.AddComponentParameter(35, "AllowMultiColumnSorting", true);
                // Shown by the grid when its Data has no rows.
                builder.AddAttribute(36, "EmptyTemplate", (RenderFragment)RenderSinDatos);
                builder.AddAttribute(40, "Columns", (RenderFragment)RenderColumnas);
                builder.CloseComponent();

                builder.OpenComponent<LeyendasTablaDatos>(94);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderSinDatos(RenderTreeBuilder builder)
        {
            builder.OpenElement(37, "p");
            builder.AddAttribute(38, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
            builder.AddContent(39, Loc["No hay datos para mostrar."].Value);
            builder.CloseElement();
        }

        private void RenderColumnas(RenderTreeBuilder builder)
        {
            // Each AddColumna call reserves the sequence numbers secuencia through secuencia+6.
            // The first two columns pass no alignment or format, so they use only five numbers,
            // which leaves 46 and 52 free for the markup between columns.
            AddColumna(builder, 41, "anio", "Año", null, null);
            builder.AddMarkupContent(46, "\r\n                                    ");
            AddColumna(builder, 47, "mes", "Mes", null, null);
            builder.AddMarkupContent(52, "\r\n                                    ");
            // The format string is applied to the cell value, so a value of 85 is shown as "85 %".
            AddColumna(builder, 53, "porcentajeAlumnosAccesoMes", "E1", TextAlign.Right, "{0} %");
            builder.AddMarkupContent(60, "\r\n                                    ");
            AddColumna(builder, 61, "nAlumnosDiaMes", "E2", TextAlign.Right, "{0}");
            builder.AddMarkupContent(68, "\r\n                                    ");
            AddColumna(builder, 69, "nDiasDistintosAccesoProfesorMes", "P1", TextAlign.Right, "{0}");
            builder.AddMarkupContent(76, "\r\n                                    ");
            AddColumna(builder, 77, "nAccesoTotalesProfesorMes", "P2", TextAlign.Right, "{0}");
            builder.AddMarkupContent(84, "\r\n                                    ");

            // Built inline rather than through AddColumna because it needs a cell template instead
            // of a format string.
            builder.OpenComponent<RadzenDataGridColumn<EstadisticasCursoCertificadoDTO>>(85);
            builder.AddComponentParameter(86, "Property", "superaMesIndicadores");
            builder.AddComponentParameter(87, "Title", Loc["Supera indicadores"].Value);
            builder.AddComponentParameter(88, "Filterable", false);
            builder.AddComponentParameter(89, "Sortable", true);
            builder.AddComponentParameter(90, "TextAlign", TextAlign.Center);
            // The template runs once per row; context is that row's DTO, and plantilla is the
            // builder for the cell content.
            builder.AddAttribute(91, "Template", (RenderFragment<EstadisticasCursoCertificadoDTO>)(context => plantilla =>
            {
                plantilla.OpenComponent<BooleanComponent>(92);
                // The row value is passed through Convert.ToBoolean before reaching
                // BooleanComponent, whose Value receives a bool.
                plantilla.AddComponentParameter(93, "Value", Convert.ToBoolean(context.superaMesIndicadores));
                plantilla.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Titles are localizer keys, including short codes such as E1, so translations can replace
        /// them. The caller must space successive secuencia values so that the seven numbers
        /// reserved here do not overlap the next frame.
        /// </summary>
        private void AddColumna(RenderTreeBuilder builder, int secuencia, string propiedad, string titulo, TextAlign? alineacion, string? formato)
        {
            builder.OpenComponent<RadzenDataGridColumn<EstadisticasCursoCertificadoDTO>>(secuencia);
            builder.AddComponentParameter(secuencia + 1, "Property", propiedad);
            builder.AddComponentParameter(secuencia + 2, "Title", Loc[titulo].Value);
            builder.AddComponentParameter(secuencia + 3, "Filterable", false);
            builder.AddComponentParameter(secuencia + 4, "Sortable", true);
            // TextAlign is only set when given, so columns without it keep the column component's
            // default alignment.
            if (alineacion.HasValue)
            {
                builder.AddComponentParameter(secuencia + 5, "TextAlign", alineacion.Value);
            }
            if (formato != null)
            {
                builder.AddComponentParameter(secuencia + 6, "FormatString", formato);
            }
            builder.CloseComponent();
        }
        #endregion
    }
}
