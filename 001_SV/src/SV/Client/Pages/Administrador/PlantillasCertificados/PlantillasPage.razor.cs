/*
 * Lists certificate templates at /administrador/plantillascertificados for users in the "vicest"
 * role, and the page is built entirely in code. All templates are fetched once at initialization,
 * and paging, filtering and sorting then happen inside the Radzen grid over that in-memory list. A
 * button navigates to the "nuevo" route to create a template, and an edit button on each row
 * navigates to that template's id route. The page itself only reads data. CargarDatos sets
 * isLoading and clears datos before fetching, then stores the list and its count and asks for a
 * rerender.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Client.Pages.Administrador.PlantillasCertificados;

[Authorize(Roles = "vicest")]
[Route("/administrador/plantillascertificados")]
public class PlantillasPage: ComponentBase
{
    /// <summary>
    /// Bound to the grid's IsLoading, so the loading indicator shows only while CargarDatos awaits
    /// the service.
    /// </summary>
    private bool isLoading = false;
    private int count;
    private List<PlantillaCertificadoDTO> datos;
    /// <summary>
    /// Filled by the reference capture at the end of BuildRenderTree, so it stays null until the
    /// grid has rendered once.
    /// </summary>
    private RadzenDataGrid<PlantillaCertificadoDTO> dataGrid;

    [Inject] private NavigationManager navigationManager { get; set; } = null;

    [Inject] private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;

    [Inject] private NotificationService notificationService { get; set; } = null;

    [Inject] private DialogService dialogService { get; set; } = null;

    [Inject] private IStringLocalizer<App> Loc { get; set; } = null;

    protected override async Task OnInitializedAsync()
    {
        await CargarDatos();
    }

    private async Task CargarDatos()
    {
        isLoading = true;
        // Clearing the list first keeps the grid from showing old rows while the new ones load.
        datos = null;

        datos = await service.GetAllPlantillasCertificadosAsync();

        count = datos.Count;
        isLoading = false;
        // Requests a rerender so the grid receives the new list and leaves its loading state.
        StateHasChanged();
    }

    private async Task NuevoRegistro()
    {
        var nuevo = new PlantillaCertificadoDTO();
        // The path has no leading slash, so NavigationManager resolves it against the app's base
        // URI.
        this.navigationManager.NavigateTo($"administrador/plantillascertificados/nuevo");
    }

    private async Task AbrirRegistro(PlantillaCertificadoDTO item)
    {
        // The row's id forms the route: id 12 opens administrador/plantillascertificados/12.
        this.navigationManager.NavigateTo($"administrador/plantillascertificados/{item.id}");        
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle sets the browser tab title, while the h1 below shows the same localized text
        // on the page.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titulo =>
        {
            titulo.AddContent(2, Loc["Plantillas de certificados"].Value);
        }));
        builder.CloseComponent();

        builder.OpenElement(3, "h1");
        builder.AddContent(4, Loc["Plantillas de certificados"].Value);
        builder.CloseElement();

        // The toolbar holds only the create button, aligned left above the grid.
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex justify-content-start mb-3");
        builder.OpenComponent<RadzenButton>(7);
        builder.AddAttribute(8, "Icon", "add");
        builder.AddAttribute(9, "Text", Loc["Nueva"].Value);
        builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, NuevoRegistro));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<RadzenDataGrid<PlantillaCertificadoDTO>>(11);
        builder.AddAttribute(12, "Data", datos);
        builder.AddAttribute(13, "IsLoading", isLoading);
        builder.AddAttribute(14, "AllowPaging", true);
        builder.AddAttribute(15, "PageSize", 10);
        builder.AddAttribute(16, "PagerHorizontalAlign", HorizontalAlign.Center);
        builder.AddAttribute(17, "ShowPagingSummary", true);
        // Radzen fills {0} with the current page, {1} with the page count and {2} with the total
        // number of records.
        builder.AddAttribute(18, "PagingSummaryFormat", "Página {0} de {1} (total {2} registros)");
        builder.AddAttribute(19, "AllowFiltering", true);
        builder.AddAttribute(20, "FilterMode", FilterMode.Simple);
        builder.AddAttribute(21, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
        builder.AddAttribute(22, "AllowSorting", true);
        builder.AddAttribute(23, "AllowMultiColumnSorting", true);
        builder.AddAttribute(24, "AllowColumnResize", true);
        builder.AddAttribute(25, "ColumnWidth", "150px");
        builder.AddAttribute(26, "class", "w-100");
        // Shown in place of rows when the list is empty.
        builder.AddAttribute(27, "EmptyTemplate", (RenderFragment)(vacio =>
        {
            vacio.OpenElement(28, "p");
            vacio.AddAttribute(29, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
            vacio.AddContent(30, Loc["No hay datos para mostrar."].Value);
            vacio.CloseElement();
        }));
        builder.AddAttribute(31, "Columns", (RenderFragment)(columnas =>
        {
            columnas.OpenComponent<RadzenDataGridColumn<PlantillaCertificadoDTO>>(32);
            // This first column only hosts the edit button: it is frozen and cannot be filtered or
            // sorted, so its Property binding is not shown as a value.
            columnas.AddAttribute(33, "Property", "activo");
            columnas.AddAttribute(34, "Title", "");
            columnas.AddAttribute(35, "TextAlign", TextAlign.Left);
            columnas.AddAttribute(36, "Filterable", false);
            columnas.AddAttribute(37, "Sortable", false);
            columnas.AddAttribute(38, "Frozen", true);
            columnas.AddAttribute(39, "Width", "60px");
            columnas.AddAttribute(40, "CssClass", "bg-light");
            columnas.AddAttribute(41, "Template", (RenderFragment<PlantillaCertificadoDTO>)(data => celda =>
            {
                celda.OpenComponent<RadzenButton>(42);
                // The lambda captures data, so each row's button opens its own template.
                celda.AddAttribute(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => AbrirRegistro(data)));
                // Stopping propagation keeps the button click from also reaching the grid row's
                // own click handling.
                celda.AddEventStopPropagationAttribute(44, "onclick", true);
                celda.AddAttribute(45, "Icon", "edit");
                celda.AddAttribute(46, "ButtonStyle", ButtonStyle.Primary);
                celda.CloseComponent();
            }));
            columnas.CloseComponent();

            columnas.OpenComponent<RadzenDataGridColumn<PlantillaCertificadoDTO>>(47);
            // The same activo property is shown here as a value through TALDALIOBoolean rather
            // than as raw text.
            columnas.AddAttribute(48, "Property", "activo");
            columnas.AddAttribute(49, "Title", Loc["Activo"].Value);
            columnas.AddAttribute(50, "Width", "100px");
            columnas.AddAttribute(51, "Template", (RenderFragment<PlantillaCertificadoDTO>)(data => celda =>
            {
                celda.OpenComponent<TALDALIOBoolean>(52);
                celda.AddAttribute(53, "Value", data.activo);
                celda.CloseComponent();
            }));
            columnas.CloseComponent();

            columnas.OpenComponent<RadzenDataGridColumn<PlantillaCertificadoDTO>>(54);
            // With no Template, cod_tipo is shown as the grid's default text for the raw value.
            columnas.AddAttribute(55, "Property", "cod_tipo");
            columnas.AddAttribute(56, "Title", Loc["Tipo"].Value);
            columnas.CloseComponent();

            columnas.OpenComponent<RadzenDataGridColumn<PlantillaCertificadoDTO>>(57);
            columnas.AddAttribute(58, "Property", "descripcion");
            columnas.AddAttribute(59, "Title", Loc["Plantilla"].Value);
            // The description column takes most of the width, but never less than 200px when the
            // grid is narrow.
            columnas.AddAttribute(60, "Width", "70%");
            columnas.AddAttribute(61, "MinWidth", "200px");
            columnas.CloseComponent();

            columnas.OpenComponent<RadzenDataGridColumn<PlantillaCertificadoDTO>>(62);
            columnas.AddAttribute(63, "Property", "aceptado");
            columnas.AddAttribute(64, "Title", Loc["Aceptado(si)/Rechazado(no)"].Value);
            columnas.AddAttribute(65, "Template", (RenderFragment<PlantillaCertificadoDTO>)(data => celda =>
            {
                celda.OpenComponent<TALDALIOBoolean>(66);
                celda.AddAttribute(67, "Value", data.aceptado);
                celda.CloseComponent();
            }));
            columnas.CloseComponent();
        }));
        // The captured grid instance is stored in dataGrid for code that needs to call the grid
        // directly.
        builder.AddComponentReferenceCapture(68, valor => dataGrid = (RadzenDataGrid<PlantillaCertificadoDTO>)valor);
        builder.CloseComponent();
    }

}
