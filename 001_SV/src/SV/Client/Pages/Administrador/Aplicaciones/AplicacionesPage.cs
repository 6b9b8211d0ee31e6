/*
 * Admin page that lists the applications from the clauses service in a GAPDataGrid with ID, name
 * and an active flag. CargarDatos fills the datos field that BuildRenderTree binds to the grid.
 * The grid's select, refresh and new callbacks call EditRow, CargarDatos and NewRow. Both dialog
 * methods pass the item to AplicacionComponent under the parameter name Item and reload only when
 * the dialog returns a successful ServiceResult.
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

namespace SV.Client.Pages.Administrador.Aplicaciones
{
    /// <summary>
    /// The applications that hold legal clauses, listed like the courses page; a row or the New
    /// button opens AplicacionComponent in a dialog, and a save or delete reloads the list.
    /// </summary>
    [Authorize(Roles = "admin")]
    [Route("/administrador/aplicaciones")]
    public class AplicacionesPage : ComponentBase
    {
        [Inject]
        private ClausulasLegalesHttpService service { get; set; }

        [Inject]
        private NotificationService notificationService { get; set; }

        [Inject]
        private DialogService dialogService { get; set; }

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        private List<AplicacionDTO> datos { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Not awaited, so OnInitializedAsync completes at once and the page first renders with
            // datos still null.
            CargarDatos();
        }

        /// <summary>
        /// async void like the courses page: it clears the list, loads it and asks for the render
        /// itself when the data arrives.
        /// </summary>
        private async void CargarDatos()
        {
            // Clearing first means a refresh shows no stale rows while the request is in flight.
            datos = null;

            var result = await service.GetAllAsync<AplicacionDTO>("aplicaciones");
            // When the result has no Data, datos stays null rather than becoming an empty list.
            datos = result.Data?.ToList();

            // A failed call still stores whatever Data came back, then shows the service's message
            // as an error notification.
            if (!result.Ok)
            {
                notificationService.Notify(NotificationSeverity.Error, result.Message);
            }

            // Needed because the framework does not await this method, so nothing else would
            // re-render once datos is set.
            StateHasChanged();
        }

        private async Task NewRow()
        {
            // The dialog's result is converted to ServiceResult<AplicacionDTO>. Closing the dialog
            // without a result gives null, which the check below treats as nothing to reload.
            ServiceResult<AplicacionDTO> resultado = await dialogService.OpenAsync<AplicacionComponent>("Nueva Aplicación",
                new Dictionary<string, object>() { { "Item", new AplicacionDTO() } },
                new DialogOptions() { Width = "90%", Height = "90%", ShowClose = true });

            if (resultado != null && resultado.Ok)
            {
                CargarDatos();
            }
        }

        private async Task EditRow(AplicacionDTO item)
        {
            // Passes the grid's own row object as Item, where NewRow passes a fresh DTO.
            ServiceResult<AplicacionDTO> resultado = await dialogService.OpenAsync<AplicacionComponent>("Editar Aplicación",
                new Dictionary<string, object>() { { "Item", item } },
                new DialogOptions() { Width = "90%", Height = "90%", ShowClose = true });

            if (resultado != null && resultado.Ok)
            {
                CargarDatos();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPDataGrid<AplicacionDTO>>(0);
            builder.AddComponentParameter(1, "Data", datos);
            builder.AddComponentParameter(2, "FilterMode", FilterMode.SimpleWithMenu);
            // Cast to string so the parameter receives text rather than a LocalizedString object.
            builder.AddComponentParameter(3, "Title", (string)Loc["Cláusulas legales - Aplicaciones"]);
            builder.AddComponentParameter(4, "TitleSize", "H2");
            builder.AddComponentParameter(5, "RowSelect", EventCallback.Factory.Create<AplicacionDTO>(this, async (AplicacionDTO item) => await EditRow(item)));
            builder.AddComponentParameter(6, "OnRefreshClick", EventCallback.Factory.Create(this, () => CargarDatos()));
            builder.AddComponentParameter(7, "OnNewClick", EventCallback.Factory.Create(this, async () => await NewRow()));

            builder.AddAttribute(8, "EmptyTemplate", (RenderFragment)(emptyBuilder =>
            {
                emptyBuilder.OpenElement(9, "p");
                emptyBuilder.AddAttribute(10, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                emptyBuilder.AddContent(11, (string)Loc["No hay datos para mostrar."]);
                emptyBuilder.CloseElement();
            }));

            // Columns and EmptyTemplate are render fragments built through their own builders, so
            // the numbers used inside them only need to be unique within each fragment.
            builder.AddAttribute(12, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<RadzenDataGridColumn<AplicacionDTO>>(13);
                // Property names the DTO member as a string, which the grid uses for the cell
                // value, sorting and filtering; renaming the member means changing this text too.
                columnsBuilder.AddComponentParameter(14, "Property", "id_aplicacion");
                columnsBuilder.AddComponentParameter(15, "Title", (string)Loc["ID"]);
                columnsBuilder.AddComponentParameter(16, "Width", "20%");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<RadzenDataGridColumn<AplicacionDTO>>(17);
                columnsBuilder.AddComponentParameter(18, "Property", "des1_aplicacion");
                columnsBuilder.AddComponentParameter(19, "Title", (string)Loc["Aplicación"]);
                columnsBuilder.AddComponentParameter(20, "Width", "60%");
                columnsBuilder.CloseComponent();

                // This column has no Property, so it draws each row through its Template, and
                // sorting and filtering are turned off because they would have no member to work
                // on.
                columnsBuilder.OpenComponent<RadzenDataGridColumn<AplicacionDTO>>(21);
                columnsBuilder.AddComponentParameter(22, "Title", (string)Loc["Activa"]);
                columnsBuilder.AddComponentParameter(23, "Sortable", false);
                columnsBuilder.AddComponentParameter(24, "Filterable", false);
                columnsBuilder.AddComponentParameter(25, "Width", "10%");
                columnsBuilder.AddAttribute(26, "Template", (RenderFragment<AplicacionDTO>)(data => templateBuilder =>
                {
                    templateBuilder.OpenComponent<BooleanComponent>(27);
                    templateBuilder.AddComponentParameter(28, "Value", data.activo);
                    templateBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
