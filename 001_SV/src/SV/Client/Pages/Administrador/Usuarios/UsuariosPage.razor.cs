/*
 * Shows a user list in a Radzen data grid restricted to the "admin" role. The grid fetches each
 * page from the users OData service through LoadData, and stores the rows and the total count in
 * fields that the next render reads. A download button exports the grid's current filter and sort
 * order to Excel. A button on each row opens a role-editing dialog and reloads the grid when the
 * dialog reports success. The grid instance is captured into dataGrid while rendering, so
 * ExportExcel and EditRow depend on the grid having rendered at least once.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using System.Linq.Dynamic.Core;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Pages.Administrador.Usuarios
{
    [Authorize(Roles = "admin")]
    [Route("/administrador/usuarios")]
    public class UsuariosPage : ComponentBase
    {
        [Inject] private NotificationService NotificationService { get; set; } = default!;
        [Inject] private UsersOdataService service { get; set; } = default!;
        [Inject] private DialogService DialogService { get; set; } = default!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = default!;

        /// <summary>
        /// Passed to the grid's IsLoading so it shows a loading state while LoadData awaits the
        /// service.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Total number of rows matching the filter across all pages, not the size of the current
        /// page; the pager computes page counts from it.
        /// </summary>
        private int count;
        private IEnumerable<TALDALIO.GAP.DTO.Auth.UsuarioDTO>? datos;
        /// <summary>
        /// Null until the reference capture in BuildRenderTree runs after the first render.
        /// </summary>
        private RadzenDataGrid<TALDALIO.GAP.DTO.Auth.UsuarioDTO>? dataGrid;

        /// <summary>
        /// Nothing is fetched here, because the grid requests its first page itself by invoking
        /// LoadData.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// The grid supplies the query pieces from its own state: on page 3 with PageSize 10, Skip
        /// is 20 and Top is 10, and Filter and OrderBy are the OData expressions built from the
        /// column settings.
        /// </summary>
        private async Task LoadData(LoadDataArgs args)
        {
            isLoading = true;

            var result = await service.GetUsersAsync(args.Filter, args.Top, args.Skip, args.OrderBy, null, null, true);

            // AsODataEnumerable wraps the page so the grid treats it as already filtered, sorted
            // and paged by the server.
            datos = result.Value.AsODataEnumerable();
            count = result.Count;

            isLoading = false;

        }

        protected async Task ButtonAddClick(MouseEventArgs args)
        {
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });

        }

        /// <summary>
        /// Opens UsuarioComponent as a modal, passing the row's idg_riu as its Id parameter, and
        /// waits until the dialog closes.
        /// </summary>
        private async Task EditRow(TALDALIO.GAP.DTO.Auth.UsuarioDTO item)
        {

            var resultado = await DialogService.OpenAsync<UsuarioComponent>("Editar roles", new Dictionary<string, object>
                                            {
                                               {  "Id", item.idg_riu }
                                            },
                                    new DialogOptions()
                                    {
                                        Width = "70%",
                                        Height = "70%",
                                        ShowClose = true,
                                    });

            // The dialog result is dynamic; the grid reloads only for a non-null
            // ServiceResult<UsuarioDTO> whose Ok is true. Closing the dialog without such a result
            // leaves the grid unchanged.
            if ((resultado != null) && ((resultado is ServiceResult<TALDALIO.GAP.DTO.Auth.UsuarioDTO>) && resultado.Ok))
            {

                // Reload makes the grid call LoadData again with its current page, filter and
                // sort.
                dataGrid?.Reload();
            }

        }

        private async Task ExportExcel()
        {
            // Reads the filter from the grid's live query so the export matches what is on screen;
            // a null filter, meaning no filtering, is sent as an empty string.
            var filtro = dataGrid!.Query.Filter ?? "";

            await service.DownloadUsersExcel(filtro, dataGrid.Query.OrderBy);
        }

        /// <summary>
        /// The sequence numbers are constants that the diffing algorithm uses to match elements
        /// between renders, so each must stay unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, Loc["Gestión de Usuarios"].Value);
            }));
            builder.CloseComponent();

            builder.OpenElement(4, "h1");
            builder.AddContent(5, Loc["Gestión de Usuarios"].Value);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex justify-content-start mb-3");
            builder.OpenComponent<RadzenButton>(9);
            builder.AddAttribute(10, "Icon", "download");
            builder.AddAttribute(11, "Text", Loc["Descargar"].Value);
            builder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            builder.CloseComponent();
            builder.CloseElement();

            // Count, Data and IsLoading are read from the fields on every render, so LoadData's
            // assignments take effect when the grid re-renders after the callback.
            builder.OpenComponent<RadzenDataGrid<UsuarioDTO>>(14);
            builder.AddAttribute(15, "Count", count);
            builder.AddAttribute(16, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddAttribute(17, "Data", datos);
            builder.AddAttribute(18, "IsLoading", isLoading);
            builder.AddAttribute(19, "AllowPaging", true);
            builder.AddAttribute(20, "PageSize", 10);
            builder.AddAttribute(21, "PagerHorizontalAlign", HorizontalAlign.Center);
            builder.AddAttribute(22, "ShowPagingSummary", true);
            // Radzen fills {0} with the current page, {1} with the page count and {2} with the
            // value passed as Count.
            builder.AddAttribute(23, "PagingSummaryFormat", "Página {0} de {1} (total {2} registros)");
            builder.AddAttribute(24, "AllowFiltering", true);
            builder.AddAttribute(25, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(26, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddAttribute(27, "AllowSorting", true);
            builder.AddAttribute(28, "AllowMultiColumnSorting", true);
            builder.AddAttribute(29, "AllowColumnResize", true);
            builder.AddAttribute(30, "ColumnWidth", "150px");
            builder.AddAttribute(31, "class", "w-100");
            builder.AddAttribute(32, "EmptyTemplate", (RenderFragment)(empty =>
            {
                empty.OpenElement(33, "p");
                empty.AddAttribute(34, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                empty.AddContent(35, Loc["No hay datos para mostrar."].Value);
                empty.CloseElement();
            }));
            builder.AddAttribute(36, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(37);
                columns.AddAttribute(38, "Title", "");
                columns.AddAttribute(39, "TextAlign", TextAlign.Left);
                columns.AddAttribute(40, "Filterable", false);
                columns.AddAttribute(41, "Sortable", false);
                columns.AddAttribute(42, "Frozen", true);
                columns.AddAttribute(43, "Width", "50px");
                columns.AddAttribute(44, "CssClass", "bg-light");
                // The template is called once per row, and data is that row's item, so each button
                // edits its own user.
                columns.AddAttribute(45, "Template", (RenderFragment<UsuarioDTO>)(data => row =>
                {
                    row.OpenComponent<RadzenButton>(46);
                    row.AddAttribute(47, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => EditRow(data)));
                    // Stops the click from propagating to the row, so pressing the button does not
                    // also trigger the grid's row click handling.
                    row.AddEventStopPropagationAttribute(48, "onclick", true);
                    row.AddAttribute(49, "Icon", "pageview");
                    row.AddAttribute(50, "ButtonStyle", ButtonStyle.Primary);
                    row.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(52);
                // Property strings must match UsuarioDTO member names, because the grid builds the
                // filter and OrderBy expressions sent to the service from them.
                columns.AddAttribute(53, "Property", "documento");
                columns.AddAttribute(54, "Title", Loc["Documento"].Value);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(56);
                columns.AddAttribute(57, "Property", "id_tipo_documento");
                columns.AddAttribute(58, "Title", Loc["T. Doc."].Value);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(60);
                columns.AddAttribute(61, "Property", "usuario");
                columns.AddAttribute(62, "Title", Loc["Usuario"].Value);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(64);
                columns.AddAttribute(65, "Property", "nombre");
                columns.AddAttribute(66, "Title", Loc["Nombre"].Value);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(68);
                columns.AddAttribute(69, "Property", "apellidos");
                columns.AddAttribute(70, "Title", Loc["Apellidos"].Value);
                columns.CloseComponent();
            }));
            // The capture is registered inside the grid component, so dataGrid receives the grid
            // instance itself.
            builder.AddComponentReferenceCapture(71, value =>
            {
                dataGrid = (RadzenDataGrid<UsuarioDTO>)value;
            });
            builder.CloseComponent();
        }

        private bool isVisible = false;

        Dictionary<string, bool> visibles = new Dictionary<string, bool>();
    }
}
