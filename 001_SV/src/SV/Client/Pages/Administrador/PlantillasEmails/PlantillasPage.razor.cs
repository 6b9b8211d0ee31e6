/*
 * An administration page that lists e-mail templates in a Radzen data grid with paging, simple
 * filtering, multi-column sorting and column resizing. On initialization it fetches the whole
 * template list once through the HTTP service and keeps it in memory, so paging, filtering and
 * sorting all happen client-side on that list. The markup is written by hand as a render tree: a
 * page title, a heading, a "new" button that routes to the creation page, and the grid. In the
 * grid, each row's edit button routes to that template's page by its id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Client.Pages.Administrador.PlantillasEmails
{
    /// <summary>
    /// Only users in the "vicest" role can reach this route; any other user is blocked by the
    /// router's authorization check before the component initializes.
    /// </summary>
    [Authorize(Roles = "vicest")]
    [Route("/administrador/plantillasemails")]
    public class PlantillasPage : ComponentBase
    {
        [Inject]
        NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;
        [Inject]
        NotificationService notificationService { get; set; } = null!;
        [Inject]
        DialogService dialogService { get; set; } = null!;
        /// <summary>
        /// Display texts are looked up with their Spanish wording as the key, and each lookup reads
        /// .Value to get the resolved string.
        /// </summary>
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        // ********** Main Data ********** 
        bool isLoading; // ********** indicador 'Loading data' en la lista General de Registros  //

        /// <summary>
        /// Set to the size of the last loaded list.
        /// </summary>
        int count;
        /// <summary>
        /// Passed directly as the grid's Data. It is null until the first load finishes and while a
        /// reload is in progress.
        /// </summary>
        List<PlantillaEmailDTO> datos;
        /// <summary>
        /// Assigned by the reference capture at the end of BuildRenderTree, so it stays null until
        /// the grid has rendered once.
        /// </summary>
        RadzenDataGrid<PlantillaEmailDTO> dataGrid;

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders the page once as soon as this await yields, which is why that first
            // render shows the grid with null data and the loading indicator.
            await CargarDatos();
        }

        private async Task CargarDatos()
        {
            // The flag is raised and the old list dropped before the request, so a render during
            // the await shows the spinner rather than stale rows.
            isLoading = true;
            datos = null;
            // The service is expected to return a list. Count is read from it straight after, with
            // no null check.
            datos = await service.GetAllPlantillasEmailsAsync();
            count = datos.Count;
            isLoading = false;
            // Forces a re-render so the grid picks up the new data and the cleared flag even when
            // this method runs outside a lifecycle event.
            StateHasChanged();
        }

        private async Task NuevoRegistro()
        {
            // The path is relative to the app's base URI. Passing false keeps this as client-side
            // routing instead of a full page reload.
            navigationManager.NavigateTo("administrador/plantillasemails/nuevo", false);
        }

        private async Task AbrirRegistro(PlantillaEmailDTO item)
        {
            // Builds a route such as "administrador/plantillasemails/7" for a template whose id is
            // 7. The detail page is expected to resolve that segment.
            navigationManager.NavigateTo($"administrador/plantillasemails/{item.id}", false);
        }

        /// <summary>
        /// The sequence numbers are fixed literals that Blazor uses to diff renders. Each one must
        /// stay unique and in source order, so new markup needs new numbers rather than renumbered
        /// old ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title, using the same localized text as the heading.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Loc["Plantillas de emails"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenElement(4, "h1");
            builder.AddContent(5, Loc["Plantillas de emails"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex justify-content-start mb-3");
            builder.OpenComponent<RadzenButton>(9);
            builder.AddComponentParameter(10, "Icon", "add");
            builder.AddComponentParameter(11, "Text", Loc["Nueva"].Value);
            // The button's click is bound to NuevoRegistro with this component as the receiver, so
            // Blazor re-renders the page after the handler.
            builder.AddComponentParameter(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, NuevoRegistro));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n\r\n");

            builder.OpenComponent<RadzenDataGrid<PlantillaEmailDTO>>(14);
            // The cast only picks the parameter type. A null list reaches the grid as null, and
            // together with IsLoading the grid shows its loading state.
            builder.AddComponentParameter(15, "Data", (IEnumerable<PlantillaEmailDTO>)datos);
            builder.AddComponentParameter(16, "IsLoading", isLoading);
            builder.AddComponentParameter(17, "AllowPaging", true);
            builder.AddComponentParameter(18, "PageSize", 10);
            builder.AddComponentParameter(19, "PagerHorizontalAlign", HorizontalAlign.Center);
            builder.AddComponentParameter(20, "ShowPagingSummary", true);
            // The placeholders are current page, total pages and total records. For example, 23
            // templates at 10 per page on page 2 reads "Página 2 de 3 (total 23 registros)".
            builder.AddComponentParameter(21, "PagingSummaryFormat", "Página {0} de {1} (total {2} registros)");
            builder.AddComponentParameter(22, "AllowFiltering", true);
            builder.AddComponentParameter(23, "FilterMode", FilterMode.Simple);
            builder.AddComponentParameter(24, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(25, "AllowSorting", true);
            builder.AddComponentParameter(26, "AllowMultiColumnSorting", true);
            builder.AddComponentParameter(27, "AllowColumnResize", true);
            builder.AddComponentParameter(28, "ColumnWidth", "150px");
            builder.AddComponentParameter(29, "class", "w-100");
            // Rendered by the grid when Data has no rows, for example when the service returns an
            // empty list.
            builder.AddAttribute(30, "EmptyTemplate", (RenderFragment)(empty =>
            {
                empty.OpenElement(31, "p");
                empty.AddAttribute(32, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                empty.AddContent(33, Loc["No hay datos para mostrar."].Value);
                empty.CloseElement();
            }));
            builder.AddAttribute(34, "Columns", (RenderFragment)(columns =>
            {
                // Columna con el botón de edición
                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(35);
                // This column is bound to "activo" only to satisfy the column; its template shows
                // a button, and filtering and sorting are off. Frozen keeps it visible during
                // horizontal scrolling.
                columns.AddComponentParameter(36, "Property", "activo");
                columns.AddComponentParameter(37, "Title", "");
                columns.AddComponentParameter(38, "TextAlign", TextAlign.Left);
                columns.AddComponentParameter(39, "Filterable", false);
                columns.AddComponentParameter(40, "Sortable", false);
                columns.AddComponentParameter(41, "Frozen", true);
                columns.AddComponentParameter(42, "Width", "60px");
                columns.AddComponentParameter(43, "CssClass", "bg-light");
                columns.AddAttribute(44, "Template", (RenderFragment<PlantillaEmailDTO>)(data => cell =>
                {
                    cell.OpenComponent<RadzenButton>(45);
                    // The lambda captures the row's item, so each button opens its own template.
                    cell.AddComponentParameter(46, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => AbrirRegistro(data)));
                    // Stops the click from bubbling to the grid row, so only the edit navigation
                    // handles it.
                    cell.AddEventStopPropagationAttribute(47, "onclick", true);
                    cell.AddComponentParameter(48, "Icon", "edit");
                    cell.AddComponentParameter(49, "ButtonStyle", ButtonStyle.Primary);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(50, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(51);
                columns.AddComponentParameter(52, "Property", "activo");
                columns.AddComponentParameter(53, "Title", Loc["Activo"].Value);
                columns.AddComponentParameter(54, "Width", "10%");
                columns.AddComponentParameter(55, "MinWidth", "80px");
                columns.AddAttribute(56, "Template", (RenderFragment<PlantillaEmailDTO>)(data => cell =>
                {
                    cell.OpenComponent<TALDALIOBoolean>(57);
                    // The boolean is handed to TALDALIOBoolean to render, instead of the grid
                    // printing the raw value.
                    cell.AddComponentParameter(58, "Value", data.activo);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(59, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(60);
                columns.AddComponentParameter(61, "Property", "cod_tipo");
                columns.AddComponentParameter(62, "Title", Loc["Tipo"].Value);
                columns.CloseComponent();
                columns.AddMarkupContent(63, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(64);
                columns.AddComponentParameter(65, "Property", "descripcion");
                columns.AddComponentParameter(66, "Title", Loc["Plantilla"].Value);
                columns.AddComponentParameter(67, "Width", "50%");
                columns.AddComponentParameter(68, "MinWidth", "200px");
                columns.CloseComponent();
                columns.AddMarkupContent(69, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(70);
                columns.AddComponentParameter(71, "Property", "cod_estado");
                columns.AddComponentParameter(72, "Title", Loc["Estado"].Value);
                columns.AddComponentParameter(73, "Width", "10%");
                columns.AddComponentParameter(74, "MinWidth", "100px");
                columns.CloseComponent();
                columns.AddMarkupContent(75, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(76);
                // The "Estimadas" column shows the aceptada flag through the same component as the
                // active column.
                columns.AddComponentParameter(77, "Property", "aceptada");
                columns.AddComponentParameter(78, "Title", Loc["Estimadas"].Value);
                columns.AddComponentParameter(79, "Width", "10%");
                columns.AddComponentParameter(80, "MinWidth", "80px");
                columns.AddAttribute(81, "Template", (RenderFragment<PlantillaEmailDTO>)(data => cell =>
                {
                    cell.OpenComponent<TALDALIOBoolean>(82);
                    cell.AddComponentParameter(83, "Value", data.aceptada);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(84, "\r\n        ");

                columns.OpenComponent<RadzenDataGridColumn<PlantillaEmailDTO>>(85);
                // This column has no template or width, so updated_at uses the grid's default
                // formatting and the 150px ColumnWidth.
                columns.AddComponentParameter(86, "Property", "updated_at");
                columns.AddComponentParameter(87, "Title", Loc["Actualizado"].Value);
                columns.CloseComponent();
            }));
            // Runs on each render and stores the grid instance in dataGrid.
            builder.AddComponentReferenceCapture(88, value => dataGrid = (RadzenDataGrid<PlantillaEmailDTO>)value);
            builder.CloseComponent();
        }
    }
}
