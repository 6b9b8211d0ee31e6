/*
 * A Blazor page at /administrador/convocatoriasextraordinarias lists ConvocatoriaExtraordinariaDTO
 * records from the injected service in a Radzen data grid, and opens the ConvocatoriaForm dialog
 * to create, edit or duplicate one. On initialization CargarDatos loads every record into datos,
 * and the hand-built render tree binds that list and the isLoading flag to the grid. The new,
 * duplicate and edit buttons all end in AbrirRegistro, which passes a DTO to the dialog. Only a
 * truthy dialog result reloads the whole list and re-renders.
 */
namespace SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Radzen;
    using Radzen.Blazor;
    using SV.Client.Services;
    using SV.Client.Shared.TALDALIOComponents;
    using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

    /// <summary>
    /// Only authenticated users in the "vicest" role can reach this route.
    /// </summary>
    [Authorize(Roles ="vicest")]
    [Route("/administrador/convocatoriasextraordinarias")]
    public class ConvocatoriasExtraordinariasPage: ComponentBase
    {
        #region Inyecciones de servicios
        [Inject]
        private ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;

        [Inject]
        private NotificationService notificationService { get; set; } = null!;

        [Inject]
        private DialogService dialogService { get; set; } = null!;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;
        #endregion

        #region Variables
        /// <summary>
        /// True only while CargarDatos awaits the service, and passed to the grid's IsLoading
        /// parameter.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Row count of datos, set to 0 when the list is null.
        /// </summary>
        private int count;

        /// <summary>
        /// Stays null until the first load finishes, and is replaced as a whole on each reload.
        /// </summary>
        List<ConvocatoriaExtraordinariaDTO>? datos;

        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree.
        /// </summary>
        private RadzenDataGrid<ConvocatoriaExtraordinariaDTO> dataGrid = null!;

        #endregion

        #region Ciclos de vida

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once when this await yields and again when it completes, so the grid
            // first appears with isLoading true.
            await CargarDatos();
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Reloads the full list from the service and sets the loading flag around the call.
        /// </summary>
        private async Task CargarDatos()
        {
            isLoading = true;

            datos = await service.GetAllAsync();

            // A list of 12 records gives 12, and a null result gives 0.
            count = datos?.Count ?? 0;

            isLoading = false;
        }

        private async Task NuevoRegistro()
        {
            // A new record gets curso set to the largest curso among the loaded rows, and both
            // dates set to the current local time. When datos is null or empty, curso stays null.
            var nuevo = new ConvocatoriaExtraordinariaDTO
            {
                curso = datos?.Max(x => x.curso),
                fecha_inicio = DateTime.Now,
                fecha_fin = DateTime.Now
            };

            await AbrirRegistro(nuevo);
        }

        /// <summary>
        /// Copies the visible fields into a fresh DTO but not id or activo, so AbrirRegistro treats
        /// it as new. A description "X" becomes "X - Copia".
        /// </summary>
        private async Task DuplicarRegistro(ConvocatoriaExtraordinariaDTO item)
        {
            var duplicado = new ConvocatoriaExtraordinariaDTO
            {
                curso = item.curso,
                descripcion = item.descripcion + " - Copia",
                id_tipo = item.id_tipo,
                des_tipo = item.des_tipo,
                fecha_inicio = item.fecha_inicio,
                fecha_fin = item.fecha_fin
            };

            await AbrirRegistro(duplicado);
        }

        private async Task AbrirRegistro(ConvocatoriaExtraordinariaDTO item)
        {
            // When id is greater than 0 the title reads "Editar convocatoria", otherwise "Nueva
            // convocatoria". When editing, the grid's own row object is passed as the form's Value
            // parameter, not a copy.
            dynamic resultado = await dialogService.OpenAsync<ConvocatoriaForm>(
                item.id > 0 ? "Editar convocatoria" : "Nueva convocatoria",
                new Dictionary<string, object?> { { "Value", item } },
                new DialogOptions { Width = "80%", Height = "70%", ShowClose = true }
            );

            // A null result, such as closing the dialog without a value, skips the reload. Only a
            // result that evaluates to true reloads.
            if (resultado != null && resultado)
            {
                await CargarDatos();
                // Forces a render so the grid shows the reloaded list.
                StateHasChanged();
            }
        }
        #endregion

        #region Diseño

        /// <summary>
        /// Builds the markup by hand. Each sequence number is a fixed constant tied to its source
        /// location so the renderer can diff frames, so changing or reusing them can break updates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the document title to the localized heading text.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titulo =>
            {
                titulo.AddContent(2, Loc["Convocatorias extraordinaria"].Value);
            }));
            builder.CloseComponent();

            builder.OpenElement(3, "h1");
            builder.AddContent(4, Loc["Convocatorias extraordinaria"].Value);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex justify-content-start mb-3");
            builder.OpenComponent<RadzenButton>(7);
            builder.AddComponentParameter(8, "Icon", "add");
            builder.AddComponentParameter(9, "Text", Loc["Nueva"].Value);
            // Creating the callback with this as receiver makes the component re-render after
            // NuevoRegistro finishes.
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, NuevoRegistro));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<RadzenDataGrid<ConvocatoriaExtraordinariaDTO>>(11);
            // The cast matches the grid's Data parameter type, and a null datos is passed as null.
            builder.AddComponentParameter(12, "Data", (IEnumerable<ConvocatoriaExtraordinariaDTO>?)datos);
            builder.AddComponentParameter(13, "IsLoading", isLoading);
            builder.AddComponentParameter(14, "AllowPaging", true);
            builder.AddComponentParameter(15, "PageSize", 10);
            builder.AddComponentParameter(16, "PagerHorizontalAlign", HorizontalAlign.Center);
            builder.AddComponentParameter(17, "ShowPagingSummary", true);
            // The placeholders receive the current page, the page count and the total record
            // count.
            builder.AddComponentParameter(18, "PagingSummaryFormat", "Página {0} de {1} (total {2} registros)");
            builder.AddComponentParameter(19, "AllowFiltering", true);
            builder.AddComponentParameter(20, "FilterMode", FilterMode.Simple);
            builder.AddComponentParameter(21, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(22, "AllowSorting", true);
            builder.AddComponentParameter(23, "AllowMultiColumnSorting", true);
            builder.AddComponentParameter(24, "AllowColumnResize", true);
            builder.AddComponentParameter(25, "ColumnWidth", "150px");
            builder.AddAttribute(26, "class", "w-100");
            // Shown by the grid when it has no rows to display.
            builder.AddAttribute(27, "EmptyTemplate", (RenderFragment)(vacio =>
            {
                vacio.OpenElement(28, "p");
                vacio.AddAttribute(29, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                vacio.AddContent(30, Loc["No hay datos para mostrar."].Value);
                vacio.CloseElement();
            }));
            builder.AddAttribute(31, "Columns", (RenderFragment)(columnas =>
            {
                // An actions column: it names activo as its property but has no title, cannot be
                // filtered or sorted, and stays frozen in place during horizontal scrolling.
                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(32);
                columnas.AddComponentParameter(33, "Property", "activo");
                columnas.AddComponentParameter(34, "Title", "");
                columnas.AddComponentParameter(35, "TextAlign", TextAlign.Left);
                columnas.AddComponentParameter(36, "Filterable", false);
                columnas.AddComponentParameter(37, "Sortable", false);
                columnas.AddComponentParameter(38, "Frozen", true);
                columnas.AddComponentParameter(39, "Width", "100px");
                columnas.AddComponentParameter(40, "CssClass", "bg-light");
                // The template is called once per row, and each button's lambda captures that
                // row's DTO.
                columnas.AddAttribute(41, "Template", (RenderFragment<ConvocatoriaExtraordinariaDTO>)(data => acciones =>
                {
                    acciones.OpenComponent<RadzenButton>(42);
                    // Edit opens the dialog with the existing row, so a positive id gives the edit
                    // title.
                    acciones.AddComponentParameter(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => AbrirRegistro(data)));
                    // Stops the click from bubbling to the grid's row so only the button's handler
                    // runs.
                    acciones.AddEventStopPropagationAttribute(44, "onclick", true);
                    acciones.AddComponentParameter(45, "Icon", "edit");
                    acciones.AddComponentParameter(46, "ButtonStyle", ButtonStyle.Primary);
                    acciones.CloseComponent();

                    acciones.OpenComponent<RadzenButton>(47);
                    // Duplicate builds a new DTO from this row before opening the dialog.
                    acciones.AddComponentParameter(48, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => DuplicarRegistro(data)));
                    acciones.AddEventStopPropagationAttribute(49, "onclick", true);
                    acciones.AddComponentParameter(50, "Icon", "content_copy");
                    acciones.AddComponentParameter(51, "ButtonStyle", ButtonStyle.Secondary);
                    acciones.AddAttribute(52, "title", "Duplicar");
                    acciones.CloseComponent();
                }));
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(53);
                columnas.AddComponentParameter(54, "Property", "activo");
                columnas.AddComponentParameter(55, "Title", Loc["Activo"].Value);
                columnas.AddComponentParameter(56, "Width", "100px");
                columnas.AddAttribute(57, "Template", (RenderFragment<ConvocatoriaExtraordinariaDTO>)(data => celda =>
                {
                    // Renders the row's activo value through TALDALIOBoolean instead of as plain
                    // text.
                    celda.OpenComponent<TALDALIOBoolean>(58);
                    celda.AddComponentParameter(59, "Value", data.activo);
                    celda.CloseComponent();
                }));
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(60);
                columnas.AddComponentParameter(61, "Property", "descripcion");
                columnas.AddComponentParameter(62, "Title", Loc["Convocatoria"].Value);
                columnas.AddComponentParameter(63, "Width", "300px");
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(64);
                columnas.AddComponentParameter(65, "Property", "curso");
                columnas.AddComponentParameter(66, "Title", Loc["Curso"].Value);
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(67);
                columnas.AddComponentParameter(68, "Property", "cod_tipo");
                columnas.AddComponentParameter(69, "Title", Loc["Tipo"].Value);
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(70);
                columnas.AddComponentParameter(71, "Property", "fecha_inicio");
                columnas.AddComponentParameter(72, "Title", Loc["Inicio"].Value);
                // "{0:d}" formats the date with the current culture's short date pattern and drops
                // the time.
                columnas.AddComponentParameter(73, "FormatString", "{0:d}");
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<ConvocatoriaExtraordinariaDTO>>(74);
                columnas.AddComponentParameter(75, "Property", "fecha_fin");
                columnas.AddComponentParameter(76, "Title", Loc["Fin"].Value);
                columnas.AddComponentParameter(77, "FormatString", "{0:d}");
                columnas.CloseComponent();
            }));
            // Stores the rendered grid instance in dataGrid after each render.
            builder.AddComponentReferenceCapture(78, valor => dataGrid = (RadzenDataGrid<ConvocatoriaExtraordinariaDTO>)valor);
            builder.CloseComponent();
        }

        #endregion

    }
}
