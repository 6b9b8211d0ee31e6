/*
 * An admin-only page that lists courses in a data grid, loaded from the "cursos" endpoint of the
 * legal-clauses HTTP service. Loading clears the list, fetches it, shows an error notification
 * when the result is not Ok, and then asks for a re-render. The new and edit actions open a
 * CursoComponent dialog and reload the list only when the dialog returns an Ok result. The render
 * tree is built by hand: one grid with an empty-state template, three columns, and refresh, new
 * and row-select callbacks wired to these methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;

namespace SV.Client.Pages.Administrador.Cursos
{
    [Authorize(Roles = "admin")]
    [Route("/administrador/cursos")]
    public class CursosPage : ComponentBase
    {
        /// <summary>
        /// Filled in by the reference capture in BuildRenderTree after the grid is rendered.
        /// </summary>
        private GAPDataGrid<CursoDTO> dataGrid;

        [Inject]
        private ClausulasLegalesHttpService service { get; set; }

        [Inject]
        private NotificationService notificationService { get; set; }

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;


        /// <summary>
        /// Null while a load is in progress, and also after a load whose result has no Data.
        /// </summary>
        private List<CursoDTO> datos { get; set; }

        private CursoDTO SelectedItem { get; set; }


        [Inject]
        private DialogService dialogService { get; set; }

        [Inject]
        private TooltipService tooltipService { get; set; }
        [Inject]
        private StateContainerService currentState { get; set; }

        /// <summary>
        /// CargarDatos is async void and is not awaited, so initialization returns before the fetch
        /// finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CargarDatos();
        }

        private async void CargarDatos()
        {
            // Reset first so that a render during the request shows no rows rather than stale
            // ones.
            datos = null;


            var result = await service.GetAllAsync<CursoDTO>("cursos");
            // Assigned even when Ok is false, so a failed call that still carries Data shows those
            // rows next to the error.
            datos = result.Data?.ToList();

            if (!result.Ok)
            {
                notificationService.Notify(NotificationSeverity.Error, result.Message);
            }

            // Needed because no caller awaits this method, so Blazor would not re-render on its
            // own when the fetch completes.
            StateHasChanged();
        }

        private async Task NewRow()
        {
            // Null when the dialog is closed without a result, for example with the close button,
            // which skips the reload.
            ServiceResult<CursoDTO> resultado = await dialogService.OpenAsync<CursoComponent>("Nuevo Curso",
                new Dictionary<string, object>() { { "Item", new CursoDTO()} },
           new DialogOptions() { Width = "70%", Height = "70%", ShowClose = true });

            if (resultado != null && resultado.Ok)
            {
                CargarDatos();
            }
        }

        private async Task EditRow(CursoDTO item)
        {
            // The grid's own row instance is passed to the dialog as Item, not a new object.
            ServiceResult<CursoDTO> resultado = await dialogService.OpenAsync<CursoComponent>("Editar Curso",
              new Dictionary<string, object>() { { "Item", item } },
         new DialogOptions() { Width = "70%", Height = "70%", ShowClose = true });


            if (resultado != null && resultado.Ok)
            {
                CargarDatos();
            }
        }

        private async Task ExportExcel()
        {

        }

        /// <summary>
        /// Sequence numbers are fixed per call site because Blazor's diffing matches elements by
        /// them across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPDataGrid<CursoDTO>>(0);
            builder.AddComponentParameter(1, "Data", datos);
            builder.AddComponentParameter(2, "FilterMode", FilterMode.SimpleWithMenu);
            builder.AddComponentParameter(3, "Title", (string)Loc["Cláusulas legales - Cursos"]);
            builder.AddComponentParameter(4, "TitleSize", "H2");
            // Selecting a row opens the edit dialog for that row.
            builder.AddComponentParameter(5, "RowSelect", EventCallback.Factory.Create<CursoDTO>(this, async (CursoDTO item) => await EditRow(item)));
            builder.AddComponentParameter(6, "OnRefreshClick", EventCallback.Factory.Create(this, () => CargarDatos()));
            builder.AddComponentParameter(7, "OnNewClick", EventCallback.Factory.Create(this, async () => await NewRow()));

            builder.AddAttribute(8, "EmptyTemplate", (RenderFragment)(emptyBuilder =>
            {
                emptyBuilder.OpenElement(9, "p");
                emptyBuilder.AddAttribute(10, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                emptyBuilder.AddContent(11, (string)Loc["No hay datos para mostrar."]);
                emptyBuilder.CloseElement();
            }));

            builder.AddAttribute(12, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(13);
                // Property names the CursoDTO member that the grid reads for display, sorting and
                // filtering.
                columnsBuilder.AddComponentParameter(14, "Property", "id_curso");
                columnsBuilder.AddComponentParameter(15, "Title", (string)Loc["ID"]);
                columnsBuilder.AddComponentParameter(16, "Width", "20%");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(17, "\r\n        ");

                columnsBuilder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(18);
                columnsBuilder.AddComponentParameter(19, "Property", "des1_curso");
                columnsBuilder.AddComponentParameter(20, "Title", (string)Loc["Curso"]);
                columnsBuilder.AddComponentParameter(21, "Width", "60%");
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(22, "\r\n        ");

                columnsBuilder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(23);
                columnsBuilder.AddComponentParameter(24, "Title", (string)Loc["Activo"]);
                columnsBuilder.AddComponentParameter(25, "Sortable", false);
                columnsBuilder.AddComponentParameter(26, "Filterable", false);
                columnsBuilder.AddComponentParameter(27, "Width", "10%");
                // This column has no Property, so sorting and filtering are turned off and each
                // cell shows data.activo through BooleanComponent.
                columnsBuilder.AddAttribute(28, "Template", (RenderFragment<CursoDTO>)(data => templateBuilder =>
                {
                    templateBuilder.OpenComponent<BooleanComponent>(29);
                    templateBuilder.AddComponentParameter(30, "Value", data.activo);
                    templateBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }));

            // Registered before CloseComponent so that the capture applies to the grid component.
            builder.AddComponentReferenceCapture(31, value => dataGrid = (GAPDataGrid<CursoDTO>)value);
            builder.CloseComponent();
        }
    }
}
