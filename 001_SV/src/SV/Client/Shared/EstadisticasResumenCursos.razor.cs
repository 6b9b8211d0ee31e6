/*
 * Shows a card with a line chart of monthly access statistics for the current user's courses. On
 * initialization the component reads the user identifier from the shared state service. It then
 * starts a load that calls the HTTP service, turns each returned row into one point in each of
 * four series, and asks for a re-render. The render tree is built by hand: the card wraps a title
 * and the chart, and the chart holds four line series, a hidden category axis and a value axis
 * with grid lines. Until data arrives the series are null and the chart is drawn empty.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Models;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using System.Threading.Tasks;

namespace SV.Client.Shared
{
    /// <summary>
    /// Only users in one of the two listed roles may render this component.
    /// </summary>
    [Authorize(Roles = "admin,pdi")]
    public class EstadisticasResumenCursos : ComponentBase
    {
        [Inject]
        NotificationService notificationService { set; get; } = default!;   
        [Inject]
        StateContainerService currentState { set; get; } = default!;
        [Inject]
        WeldaFenPDIHttpService service { set; get; } = default!;
        [Inject]
        IStringLocalizer<App> Loc { set; get; } = default!;

        /// <summary>
        /// Rows returned by the service, kept in the order received. All four series below are
        /// projected from this list, so they share the same categories in the same order.
        /// </summary>
        List<EstadisticasResumenCursosDTO>? datos { get; set; }
        private string usuarioUid;

        //Datos para los gráficos
        List<GraficoSerieItem>? serieAlumnosPorcentaje;
        List<GraficoSerieItem>? serieAlumnosDia;
        List<GraficoSerieItem>? serieProfesores;
        List<GraficoSerieItem>? serieProfesoresDiaDist;


        /// <summary>
        /// Sequence numbers here and in the child fragments are literal constants so the renderer
        /// can match frames between renders. They must stay unique within each builder and must not
        /// depend on runtime values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-12 col-lg-6");
            builder.OpenComponent<RadzenCard>(2);
            builder.AddAttribute(3, "class", "mb-2");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderTarjeta);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderTarjeta(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "h3");
            builder.AddContent(6, Loc["Estadísticas de accesos"].Value);
            builder.CloseElement();
            builder.OpenComponent<RadzenChart>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGrafico);
            builder.CloseComponent();
        }

        private void RenderGrafico(RenderTreeBuilder builder)
        {
            // AgregarSerie uses ten consecutive sequence numbers starting at the one passed. The
            // starts 10, 21, 32 and 43 therefore cover 10–19, 21–30, 32–41 and 43–52 without
            // overlap, and the axes begin at 54. A new series must start past the last range.
            AgregarSerie(builder, 10, serieAlumnosPorcentaje, "% Estudiantes", LineType.Dotted, MarkerType.Circle);
            AgregarSerie(builder, 21, serieAlumnosDia, "Estudiantes/día", LineType.Solid, MarkerType.Circle);
            AgregarSerie(builder, 32, serieProfesores, "Profesores-as", LineType.Solid, MarkerType.Circle);
            AgregarSerie(builder, 43, serieProfesoresDiaDist, "Profesores-as/día", LineType.Solid, MarkerType.None);

            builder.OpenComponent<RadzenCategoryAxis>(54);
            builder.AddAttribute(55, "Visible", false);
            builder.AddAttribute(56, "ChildContent", (RenderFragment)(ejeCategorias =>
            {
                ejeCategorias.OpenComponent<RadzenGridLines>(57);
                ejeCategorias.AddAttribute(58, "Visible", false);
                ejeCategorias.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenValueAxis>(60);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(ejeValores =>
            {
                ejeValores.OpenComponent<RadzenGridLines>(62);
                ejeValores.AddAttribute(63, "Visible", true);
                ejeValores.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one line series whose points take their label from the Category property and their
        /// value from ItemValue, both named as strings, plus a markers child with the given shape.
        /// A null list is passed through unchanged as the series data.
        /// </summary>
        private static void AgregarSerie(RenderTreeBuilder builder, int secuencia, List<GraficoSerieItem>? datosSerie, string titulo, LineType tipoLinea, MarkerType tipoMarcador)
        {
            builder.OpenComponent<RadzenLineSeries<GraficoSerieItem>>(secuencia);
            builder.AddAttribute(secuencia + 1, "Smooth", false);
            builder.AddAttribute(secuencia + 2, "Data", datosSerie);
            builder.AddAttribute(secuencia + 3, "CategoryProperty", "Category");
            builder.AddAttribute(secuencia + 4, "Title", titulo);
            builder.AddAttribute(secuencia + 5, "ValueProperty", "ItemValue");
            builder.AddAttribute(secuencia + 6, "LineType", tipoLinea);
            builder.AddAttribute(secuencia + 7, "ChildContent", (RenderFragment)(marcadores =>
            {
                marcadores.OpenComponent<RadzenMarkers>(secuencia + 8);
                marcadores.AddAttribute(secuencia + 9, "MarkerType", tipoMarcador);
                marcadores.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // The load below is started without being awaited, so initialization ends and the
            // first render happens before the data returns. CargarDatos then calls StateHasChanged
            // itself.
            usuarioUid = currentState.GetUsuarioUID();

            CargarDatos();
        }
        async private void CargarDatos()
        {
            // With a null or empty user identifier nothing is requested and no re-render is
            // triggered, so every series stays null.
            if (!String.IsNullOrEmpty(usuarioUid))
            {
                var result = await service.GetEstadisticasResumenCursosAsync(usuarioUid);
                datos = result.Data?.ToList();

                // If the result has no data or no rows, the series keep their earlier value (null
                // on first load), but the component still re-renders.
                if (datos != null && datos.Count > 0)
                {
                    // Each category label is the month, a hyphen, then the year. Rows for the same
                    // month and year therefore produce matching labels across the four series.
                    serieAlumnosPorcentaje = datos.Select(c => new GraficoSerieItem { Category = c.mes + "-" + c.anio, ItemValue = c.porcentajeAlumnosAcceso }).ToList();
                    serieAlumnosDia = datos.Select(c => new GraficoSerieItem { Category = c.mes + "-" + c.anio, ItemValue = c.alumnosDia}).ToList();
                    serieProfesores = datos.Select(c => new GraficoSerieItem { Category = c.mes + "-" + c.anio, ItemValue = c.accesosTotalesProfesor }).ToList();
                    serieProfesoresDiaDist = datos.Select(c => new GraficoSerieItem { Category = c.mes + "-" + c.anio, ItemValue = c.diasDistAcceoProfesor }).ToList();
                }

                StateHasChanged();
            }
        }
    }
}
