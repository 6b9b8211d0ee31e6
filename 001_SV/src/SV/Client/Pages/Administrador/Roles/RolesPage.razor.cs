/*
 * Shows an admin-only page that lists roles in a Radzen data grid, with paging, filtering and
 * sorting done by the server. The grid calls LoadData with its current query, and LoadData stores
 * the page of rows and the total count that the render tree passes back to the grid. A button on
 * each row opens a dialog for that role and reloads the grid if the dialog returns a successful
 * result. The download button exports with the grid's current filter and order. Export and reload
 * use the grid reference captured during rendering, so they work only after the grid has rendered
 * once.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Pages.Administrador.Roles
{
    [Route("/administrador/roles")]
    [Authorize(Roles = "admin")]
    public class RolesPage : ComponentBase
    {
        [Inject] private RolesOdataService service { get; set; } = null!;
        [Inject] private DialogService DialogService { get; set; } = null!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// Total number of matching roles reported by the service, not the size of the current
        /// page; the grid uses it for the pager and its summary.
        /// </summary>
        private int count;
        /// <summary>
        /// Stays null until the first LoadData call finishes, so the grid first renders with no
        /// rows.
        /// </summary>
        private IEnumerable<RolDTO> datos = null!;
        /// <summary>
        /// Set by the reference capture at the end of BuildRenderTree; ExportExcel and EditRow read
        /// it.
        /// </summary>
        RadzenDataGrid<RolDTO>? dataGrid = null!;
        private bool isLoading = false;


        /// <summary>
        /// Left empty because the grid asks for its first page itself through the LoadData
        /// callback.
        /// </summary>
        protected override async Task OnInitializedAsync() { }
        /// <summary>
        /// The grid calls this on first render and whenever the page, filter or sort changes; args
        /// carries the grid's query.
        /// </summary>
        private async Task LoadData(Radzen.LoadDataArgs args)
        {
            // The callback is created with this page as receiver, so the page re-renders while the
            // await is pending and the grid shows its loading state.
            isLoading = true;

            // Call the service to get data
            var result = await service.GetRolesAsync(args);
            // With 23 roles and PageSize 10, the first page gives 10 items in Value and 23 in
            // Count, which the summary shows as "Página 1 de 3 (total 23 registros)".
            datos = result.Value.AsODataEnumerable();
            count = result.Count;

            isLoading = false;
        }

        private async Task EditRow(RolDTO item)
        {
            // The role's Id is passed to RolComponent as its "Id" parameter, and the dialog title
            // is built from the role's Name.
            var resultado = await DialogService.OpenAsync<RolComponent>($"Usuarios con rol: " + item.Name, new Dictionary<string, object> { { "Id", item.Id } }, new DialogOptions()
            {
                Width = "70%",
                Height = "70%",
                ShowClose = true // Habilitar la "X" de cierre
            });

            // The grid is reloaded only when the dialog closes with a ServiceResult<RolDTO> whose
            // Ok is true; any other result leaves the grid as it is.
            if (resultado is SharedMain.DTO.Comun.ServiceResult<RolDTO> { Ok: true })
            {
                // Recargar datos de la grid
                dataGrid?.Reload();
            }
        }

        async Task ExportExcel()
        {
            // Sends the grid's current filter, with null turned into an empty string, and its
            // OrderBy, so the export matches what the grid shows.
            await service.DownloadRolesExcel(dataGrid!.Query.Filter ?? "", dataGrid.Query.OrderBy);
        }

        /// <summary>
        /// The render tree is written by hand, and its sequence numbers must stay fixed and rise in
        /// source order so that Blazor's diffing can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(titleBuilder =>
            {
                titleBuilder.AddContent(2, Loc["Gestión de ROLES"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenElement(4, "h1");
            builder.AddContent(5, Loc["Gestión de ROLES"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex justify-content-start mb-3");
            builder.OpenComponent<RadzenButton>(9);
            builder.AddComponentParameter(10, "Icon", "download");
            builder.AddComponentParameter(11, "Text", Loc["Descargar"].Value);
            builder.AddComponentParameter(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n\r\n");

            builder.OpenComponent<RadzenDataGrid<RolDTO>>(14);
            builder.AddComponentParameter(15, "Count", count);
            builder.AddComponentParameter(16, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
            builder.AddComponentParameter(17, "Data", (IEnumerable<RolDTO>)datos);
            builder.AddComponentParameter(18, "IsLoading", isLoading);
            builder.AddComponentParameter(19, "AllowPaging", true);
            builder.AddComponentParameter(20, "PageSize", 10);
            builder.AddComponentParameter(21, "PagerHorizontalAlign", HorizontalAlign.Center);
            builder.AddComponentParameter(22, "ShowPagingSummary", true);
            builder.AddComponentParameter(23, "PagingSummaryFormat", "Página {0} de {1} (total {2} registros)");
            builder.AddComponentParameter(24, "AllowFiltering", true);
            builder.AddComponentParameter(25, "FilterMode", FilterMode.Advanced);
            builder.AddComponentParameter(26, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(27, "AllowSorting", true);
            builder.AddComponentParameter(28, "AllowMultiColumnSorting", true);
            builder.AddComponentParameter(29, "AllowColumnResize", true);
            builder.AddComponentParameter(30, "ColumnWidth", "150px");
            builder.AddComponentParameter(31, "class", "w-100");
            // Shown by the grid when datos holds no rows.
            builder.AddAttribute(32, "EmptyTemplate", new RenderFragment(emptyBuilder =>
            {
                emptyBuilder.OpenElement(33, "p");
                emptyBuilder.AddAttribute(34, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                emptyBuilder.AddContent(35, Loc["No hay datos para mostrar."].Value);
                emptyBuilder.CloseElement();
            }));
            builder.AddAttribute(36, "Columns", new RenderFragment(columnsBuilder =>
            {
                // Frozen action column with no title, filtering or sorting, holding one view
                // button per row.
                columnsBuilder.OpenComponent<RadzenDataGridColumn<RolDTO>>(37);
                columnsBuilder.AddComponentParameter(38, "Title", "");
                columnsBuilder.AddComponentParameter(39, "TextAlign", TextAlign.Left);
                columnsBuilder.AddComponentParameter(40, "Filterable", false);
                columnsBuilder.AddComponentParameter(41, "Sortable", false);
                columnsBuilder.AddComponentParameter(42, "Frozen", true);
                columnsBuilder.AddComponentParameter(43, "Width", "50px");
                columnsBuilder.AddComponentParameter(44, "CssClass", "bg-light");
                columnsBuilder.AddAttribute(45, "Template", new RenderFragment<RolDTO>(data => rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenButton>(46);
                    rowBuilder.AddComponentParameter(47, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => EditRow(data)));
                    // Stops the click on the button from reaching the row element underneath it.
                    rowBuilder.AddEventStopPropagationAttribute(48, "onclick", true);
                    rowBuilder.AddComponentParameter(49, "Icon", "pageview");
                    rowBuilder.AddComponentParameter(50, "ButtonStyle", ButtonStyle.Primary);
                    rowBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(51, "\r\n        ");

                columnsBuilder.OpenComponent<RadzenDataGridColumn<RolDTO>>(52);
                columnsBuilder.AddComponentParameter(53, "Property", "Id");
                columnsBuilder.AddComponentParameter(54, "Title", Loc["ID"].Value);
                columnsBuilder.CloseComponent();
                columnsBuilder.AddMarkupContent(55, "\r\n        ");

                columnsBuilder.OpenComponent<RadzenDataGridColumn<RolDTO>>(56);
                columnsBuilder.AddComponentParameter(57, "Property", "Name");
                columnsBuilder.AddComponentParameter(58, "Title", Loc["Nombre"].Value);
                columnsBuilder.CloseComponent();
            }));
            // Stores the rendered grid instance in dataGrid so the page can call Reload and read
            // Query later.
            builder.AddComponentReferenceCapture(59, value => dataGrid = (RadzenDataGrid<RolDTO>)value);
            builder.CloseComponent();
        }
    }
}
