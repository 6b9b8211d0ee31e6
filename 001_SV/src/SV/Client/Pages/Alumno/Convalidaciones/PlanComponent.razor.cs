/*
 * Shows one plan's convalidations as a sortable Radzen data grid inside GAPElement. The columns
 * come from the Columnas table. Each row can be expanded to a ConvalidacionComponent that shows
 * that convalidation's full detail.
 */
using SV.Client.Shared.GAPComponents;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Convalidaciones;
using Microsoft.AspNetCore.Components.Forms;

namespace SV.Client.Pages.Alumno.Convalidaciones
{
    public class PlanComponent : ComponentBase
    {
        [Inject]
        private StateContainerService currentState { get; set; } = default!;
        [Inject]
        private NotificationService NotificationService { get; set; } = default!;
        [Inject]
        private WeldaFenHttpService service { get; set; } = default!;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
        [Parameter] public ConvalidacionesPlanDTO Plan { get; set; }

        /// <summary>
        /// Pairs of a DTO property name and the localization key for its column title. The property
        /// names must match properties of ConvalidacionesConvalidacionDTO, because the grid binds
        /// and sorts by them. Adding a column means adding a pair here.
        /// </summary>
        private static readonly (string Propiedad, string Titulo)[] Columnas =
        {
            ("Id", "Código"),
            ("Descripcion", "Convalidación"),
            ("Convocatoria", "Convocatoria"),
            ("Nota", "Nota"),
            ("Calificacion", "Calificación")
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPElement<ConvalidacionesPlanDTO>>(0);
            builder.AddComponentParameter(1, "Element", Plan);
            builder.AddAttribute(2, "ChildContent", (RenderFragment<ConvalidacionesPlanDTO>)(context => grid =>
            {
                grid.OpenComponent<RadzenDataGrid<ConvalidacionesConvalidacionDTO>>(3);
                grid.AddComponentParameter(4, "ColumnWidth", "150px");
                grid.AddComponentParameter(5, "AllowFiltering", false);
                grid.AddComponentParameter(6, "AllowPaging", false);
                grid.AddComponentParameter(7, "PageSize", 10);
                grid.AddComponentParameter(8, "AllowSorting", true);
                grid.AddComponentParameter(9, "AllowColumnResize", true);
                // Rows come from the Plan parameter, cast to IEnumerable to match the grid's Data
                // parameter type.
                grid.AddComponentParameter(10, "Data", (IEnumerable<ConvalidacionesConvalidacionDTO>)Plan.Convalidaciones);
                // Multiple lets several rows stay expanded at once.
                grid.AddComponentParameter(11, "ExpandMode", DataGridExpandMode.Multiple);
                // Row detail template: the grid calls it with a row's item, and it renders the
                // full detail component for that item.
                grid.AddAttribute(12, "Template", (RenderFragment<ConvalidacionesConvalidacionDTO>)(item => detalle =>
                {
                    detalle.OpenComponent<ConvalidacionComponent>(13);
                    detalle.AddComponentParameter(14, "Item", item);
                    detalle.CloseComponent();
                }));
                grid.AddAttribute(15, "Columns", (RenderFragment)(columnas =>
                {
                    foreach (var (propiedad, titulo) in Columnas)
                    {
                        // The same sequence numbers are reused on every pass of the loop; the diff
                        // then matches columns by position, which is how Blazor expects loops to
                        // be written.
                        columnas.OpenComponent<RadzenDataGridColumn<ConvalidacionesConvalidacionDTO>>(16);
                        columnas.AddComponentParameter(17, "Property", propiedad);
                        // Titles are looked up on each render, so they follow the current culture;
                        // the cast gives the column a string rather than a LocalizedString.
                        columnas.AddComponentParameter(18, "Title", (string)Loc[titulo]);
                        columnas.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
