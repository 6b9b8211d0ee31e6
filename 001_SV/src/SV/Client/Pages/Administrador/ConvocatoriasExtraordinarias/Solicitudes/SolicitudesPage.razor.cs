/*
 * Shows an administrator grid of extraordinary-call requests, filtered by a convocatoria and a
 * state that the user picks in two selects. On startup the page loads both option lists and reads
 * the last chosen ids back from session storage. If both stored ids are positive, it fetches the
 * matching requests at once; otherwise nothing is fetched until Apply is clicked, and CargarDatos
 * writes the ids back to storage each time. The field datos doubles as the loading signal: while
 * it is null the page shows a spinner instead of the grid. BuildRenderTree builds the whole page
 * by hand, and ExportExcel turns the same list into an .xlsx download through a JavaScript
 * function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Microsoft.AspNetCore.Authorization;
using TALDALIO.GAP.Client.Helpers;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Enums.ConvocatoriasExtraordinarias;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using SV.SharedMain.DTO.Models.Entidad;
using MiniExcelLibs;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias.Solicitudes
{
    /// <summary>
    /// Only users in the "vicest" role are let through to this route by the authorization system.
    /// </summary>
    [Authorize(Roles ="vicest")]
    [Route("/administrador/convocatoriasextraordinarias/solicitudes")]

    public class SolicitudesPage : ComponentBase
    {
        [Inject]
        private IJSRuntime js { get; set; } = null!;
        [Inject]
        private CommonHttpService commonService { get; set; } = null!;
        [Inject]
        ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;
        [Inject]
        NotificationService notificationService { get; set; } = null!;
        [Inject]
        NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<App> Loc { get; set; } = null!;
        /// <summary>
        /// The doubled braces in the interpolated string produce literal {0}, {1} and {2}, which
        /// the grid fills with the page number, the page count and the total rows, e.g. "Página 2
        /// de 3 (total 25 solicitudes)".
        /// </summary>
        private string pagingSummaryFormat = $"Página {{0}} de {{1}} (total {{2}} solicitudes)";
        private string[] classEstado = { "light", "secondary", "warning", "info", "success", "danger" };
        /// <summary>
        /// A null value means a fetch is in progress: BuildRenderTree then renders the spinner and
        /// the Download button is disabled. It starts as an empty list, so the first render shows
        /// the grid's empty message.
        /// </summary>
        private List<SolicitudConvocatoriaExtraordinariaDTO> datos = new List<SolicitudConvocatoriaExtraordinariaDTO>();

        /// <summary>
        /// Passed to the grid's IsLoading parameter and set to true only for the span of a fetch in
        /// CargarDatos.
        /// </summary>
        private bool isLoading = false;
        private int count = 0;
        GAPDataGrid<SolicitudConvocatoriaExtraordinariaDTO>? dataGrid;

        /// <summary>
        /// Null until GetAllAsync returns, so the select receives null options until then.
        /// </summary>
        private List<ConvocatoriaExtraordinariaDTO>? convocatorias = null;
        /// <summary>
        /// A value of 0 or below means no convocatoria is chosen: Apply stays disabled and
        /// CargarDatos skips the fetch.
        /// </summary>
        private int selectedIdConvocatoria = 0;
        private List<TipoBaseDTO>? estados = null;
        private int selectedIdEstado = 0;


        /// <summary>
        /// Both lists start loading first and then the saved filters are read. The loaders are
        /// async void and run on the renderer's context, so each returns at its first await, not
        /// when its data arrives; each loader calls StateHasChanged itself once its list lands.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CargarConvocatorias();
            CargarEstados();
            // CargarFiltros ends by calling CargarDatos, so when both stored ids are positive the
            // grid fills without the user clicking Apply.
            CargarFiltros();
        }

        private async void CargarDatos()
        {
            // The ids are saved before the guard below, so they persist for the session even when
            // no fetch happens; CargarFiltros reads these same keys on the next visit.
            js.SetInSessionStorage("CE_ID_CONVOCATORIA", selectedIdConvocatoria);
            js.SetInSessionStorage("CE_ID_ESTADO", selectedIdEstado);
            // Clearing the list makes the next render show the spinner. On an Apply click, that
            // render comes from the EventCallback once this method returns at its first await.
            datos = null!;
            isLoading = true;

            // When either id is 0 or below, no request is made and the list ends up empty through
            // the null check below.
            if (selectedIdConvocatoria > 0 && selectedIdEstado > 0)
            {
                datos = await service.GetSolicitudesEnviadasAsync(selectedIdConvocatoria, selectedIdEstado);
                count = (datos != null) ? datos.Count : 0;
            }
            // A null service result becomes an empty list, so the grid shows its EmptyTemplate and
            // Download stays disabled.
            if (datos == null) datos = new List<SolicitudConvocatoriaExtraordinariaDTO>();
            // Newest requests come first. The grid's own column sorting can still reorder the rows
            // on screen without changing this list.
            datos = datos.OrderByDescending(x => x.fecha).ToList();
            isLoading = false;
            // Nothing awaits this async void method, so the render after the data arrives must be
            // requested here.
            StateHasChanged();
        }

        private async Task ExportExcel()
        {
            // Does nothing for an empty or null list; the Download button is disabled in that case
            // as well.
            if (datos != null && datos.Count > 0)
            {
                // Create a memory stream to save the Excel data
                using (var stream = new MemoryStream())
                {
                    // Save the data to the stream in Excel format
                    stream.SaveAs(datos);

                    // Convert the stream to a byte array
                    var data = stream.ToArray();
                    // Convert the byte array to a base64 string
                    string base64 = Convert.ToBase64String(data);
                    // Call the JavaScript function to download the file
                    await js.InvokeVoidAsync("downloadFromBase64", new { Content = base64, FileName = "solicitudes.xlsx", MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" });
                }
            }
        }

        private async void CargarFiltros()
        {
            // These keys are the ones CargarDatos writes, so the selects come back with the last
            // choice made in this browser tab's session.
            selectedIdConvocatoria = await js.GetFromSessionStorageAsync<int>("CE_ID_CONVOCATORIA");
            selectedIdEstado = await js.GetFromSessionStorageAsync<int>("CE_ID_ESTADO");
            // CargarDatos is not awaited. When both ids are positive, it has already set datos to
            // null before its fetch, so the render requested below shows the restored selects
            // together with the spinner.
            CargarDatos();
            StateHasChanged();
        }

        private async void CargarConvocatorias()
        {
            // The select receives null options while the request runs.
            convocatorias = null!;
            convocatorias = await service.GetAllAsync();
            if (convocatorias == null) convocatorias = new List<ConvocatoriaExtraordinariaDTO>();
            // The highest curso value comes first in the convocatoria select.
            convocatorias = convocatorias.OrderByDescending(x => x.curso).ToList();
            StateHasChanged();
        }

        private async void CargarEstados()
        {
            estados = null!;
            estados = await service.GetEstadosAsync();
            if (estados != null)
                estados = estados.Where(x => x.id > 1).OrderBy(x => x.orden).ToList();
            else
                estados = new List<TipoBaseDTO>();
            StateHasChanged();
        }

        /// <summary>
        /// A null item is ignored. Otherwise the relative path resolves against the app's base URI;
        /// for an item with id 42 it becomes
        /// administrador/convocatoriaextraordinaria/solicitudes/42.
        /// </summary>
        private async Task AbrirRegistro(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            if (item != null)
                navigationManager.NavigateTo($"administrador/convocatoriaextraordinaria/solicitudes/{item.id}");
        }

        /// <summary>
        /// Returns raw HTML for the Fecha column: a coloured box with the state text and, on a
        /// second line, the request's fecha in its default string form. An ENVIADA request with a
        /// signature request id gets "PENDIENTE FIRMA", in info colour while firma_id_estado is 2
        /// or below and in warning colour above 2. An ENVIADA request without one gets "PENDIENTE "
        /// in warning colour. A RESUELTA request shows ESTIMADA (success) when aceptada is true and
        /// DENEGADA (danger) when it is false. Any other state keeps the warning colour but takes
        /// ESTIMADA or DENEGADA from aceptada.
        /// </summary>
        private string GetEstado(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            bool esFirmaPeticion = !string.IsNullOrEmpty(item.firma_id_peticion_trabaja);
            bool firmado = item.firma_id_estado > 2;
            string textoFirma = esFirmaPeticion ? "FIRMA" : "";
            string classEstado = "warning";
            if (item.id_estado == (int)EnumEstadoSolicitudConvocatoriaExtraordinaria.ENVIADA && esFirmaPeticion) classEstado = firmado ? "warning" : "info";
            if (item.id_estado == (int)EnumEstadoSolicitudConvocatoriaExtraordinaria.RESUELTA) classEstado = item.aceptada ? "success" : "danger";

            string estadoText = item.id_estado == (int)EnumEstadoSolicitudConvocatoriaExtraordinaria.ENVIADA ? "PENDIENTE " + textoFirma : item.aceptada ? "ESTIMADA" : "DENEGADA";
            string estado = $"<div class=\"text-center alert alert-{classEstado} m-0 p-1\">{estadoText}<br/>{item.fecha}</div>";
            return estado;
        }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is a fixed constant tied to its
        /// source position, and Blazor's diffing relies on them being stable and unique, so new
        /// frames need new literal numbers rather than computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, Loc["Solicitud convocatoria extraordinaria/permanencia"].Value);
            }));
            builder.CloseComponent();

            builder.OpenElement(3, "h2");
            builder.AddContent(4, Loc["Solicitud convocatoria extraordinaria/permanencia"].Value);
            builder.CloseElement();

            // Leyenda de estados
            builder.OpenComponent<TALDALIOHelpBox>(5);
            builder.AddComponentParameter(6, "ShowSwitch", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(help =>
            {
                help.OpenElement(8, "div");
                // The four legend colours match the alert classes that GetEstado produces for the
                // grid's Fecha cells.
                help.AddMarkupContent(9, "<h3>Leyenda de estados</h3>");
                help.OpenComponent<TALDALIORow>(10);
                help.AddAttribute(11, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(12);
                    row.AddComponentParameter(13, "Size", (int?)2);
                    row.AddAttribute(14, "ChildContent", (RenderFragment)(col => col.AddMarkupContent(15, "<div class=\"alert alert-warning\">Pendiente de revisión</div>")));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(16);
                    row.AddComponentParameter(17, "Size", (int?)2);
                    row.AddAttribute(18, "ChildContent", (RenderFragment)(col => col.AddMarkupContent(19, "<div class=\"alert alert-info\">Pendiente firma</div>")));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(20);
                    row.AddComponentParameter(21, "Size", (int?)2);
                    row.AddAttribute(22, "ChildContent", (RenderFragment)(col => col.AddMarkupContent(23, "<div class=\"alert alert-success\">Estimada</div>")));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(24);
                    row.AddComponentParameter(25, "Size", (int?)2);
                    row.AddAttribute(26, "ChildContent", (RenderFragment)(col => col.AddMarkupContent(27, "<div class=\"alert alert-danger\">Denegada</div>")));
                    row.CloseComponent();
                }));
                help.CloseComponent();
                help.CloseElement();
            }));
            builder.CloseComponent();

            // Filtros
            builder.OpenComponent<RadzenCard>(28);
            builder.AddAttribute(29, "class", "mb-2");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<TALDALIORow>(31);
                card.AddAttribute(32, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(33);
                    row.AddComponentParameter(34, "Size", (int?)6);
                    row.AddAttribute(35, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenComponent<TALDALIOSelect<int, ConvocatoriaExtraordinariaDTO>>(36);
                        col.AddComponentParameter(37, "Label", Loc["Seleccione convocatoria"].Value);
                        col.AddComponentParameter(38, "LabelClass", "h5");
                        // The options stay null until CargarConvocatorias completes and calls
                        // StateHasChanged.
                        col.AddComponentParameter(39, "Options", (IEnumerable<ConvocatoriaExtraordinariaDTO>?)convocatorias);
                        col.AddComponentParameter(40, "TextProperty", "descripcion");
                        col.AddComponentParameter(41, "ValueProperty", "id");
                        col.AddComponentParameter(42, "Required", false);
                        col.AddComponentParameter(43, "Value", selectedIdConvocatoria);
                        // Choosing an option only updates the field; no fetch runs until Apply is
                        // clicked. The EventCallback targets this component, so the change
                        // re-renders the page and refreshes Apply's Disabled state.
                        col.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<int>(this, value => selectedIdConvocatoria = value));
                        col.AddComponentParameter(45, "ValueExpression", (Expression<Func<int>>)(() => selectedIdConvocatoria));
                        col.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(46);
                    row.AddComponentParameter(47, "Size", (int?)6);
                    row.AddAttribute(48, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenComponent<TALDALIOSelect<int, TipoBaseDTO>>(49);
                        col.AddComponentParameter(50, "Label", Loc["Seleccione estado"].Value);
                        col.AddComponentParameter(51, "LabelClass", "h5");
                        // The options list is already filtered to ids above 1 by CargarEstados.
                        col.AddComponentParameter(52, "Options", (IEnumerable<TipoBaseDTO>?)estados);
                        col.AddComponentParameter(53, "TextProperty", "descripcion");
                        col.AddComponentParameter(54, "ValueProperty", "id");
                        col.AddComponentParameter(55, "Required", false);
                        col.AddComponentParameter(56, "Value", selectedIdEstado);
                        col.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<int>(this, value => selectedIdEstado = value));
                        col.AddComponentParameter(58, "ValueExpression", (Expression<Func<int>>)(() => selectedIdEstado));
                        col.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<TALDALIORow>(59);
                card.AddComponentParameter(60, "Class", "mt-2");
                card.AddAttribute(61, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(62);
                    row.AddAttribute(63, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenComponent<RadzenButton>(64);
                        // The lambda ignores the mouse arguments and starts the async void
                        // CargarDatos; the callback's own render then shows the spinner while the
                        // request runs.
                        col.AddComponentParameter(65, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => CargarDatos()));
                        col.AddComponentParameter(66, "Text", Loc["Aplicar"].Value);
                        col.AddComponentParameter(67, "ButtonType", ButtonType.Button);
                        col.AddComponentParameter(68, "ButtonStyle", ButtonStyle.Primary);
                        // Mirrors the guard in CargarDatos: Apply is enabled only when both ids
                        // are positive.
                        col.AddComponentParameter(69, "Disabled", selectedIdConvocatoria <= 0 || !(selectedIdEstado > 0));
                        col.CloseComponent();

                        col.OpenComponent<RadzenButton>(70);
                        col.AddComponentParameter(71, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportExcel()));
                        col.AddComponentParameter(72, "Icon", "download");
                        col.AddComponentParameter(73, "Text", Loc["Descargar"].Value);
                        col.AddComponentParameter(74, "ButtonType", ButtonType.Button);
                        col.AddComponentParameter(75, "ButtonStyle", ButtonStyle.Light);
                        // Disabled while a fetch is running (datos is null) and when it returned
                        // no rows.
                        col.AddComponentParameter(76, "Disabled", datos == null || datos.Count == 0);
                        col.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // The list is null only between CargarDatos clearing it and the service call
            // returning.
            if (datos == null)
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(79);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Paging, filtering and sorting all work inside the grid over datos. The list
                // itself is never changed by them, which is why the export always contains every
                // fetched row.
                builder.OpenComponent<RadzenDataGrid<SolicitudConvocatoriaExtraordinariaDTO>>(80);
                builder.AddComponentParameter(81, "Data", (IEnumerable<SolicitudConvocatoriaExtraordinariaDTO>)datos);
                builder.AddComponentParameter(82, "IsLoading", isLoading);
                builder.AddComponentParameter(83, "AllowPaging", true);
                builder.AddComponentParameter(84, "PageSize", 10);
                builder.AddComponentParameter(85, "PagerHorizontalAlign", HorizontalAlign.Center);
                builder.AddComponentParameter(86, "ShowPagingSummary", true);
                builder.AddComponentParameter(87, "PagingSummaryFormat", pagingSummaryFormat);
                builder.AddComponentParameter(88, "AllowFiltering", true);
                builder.AddComponentParameter(89, "FilterMode", FilterMode.Simple);
                builder.AddComponentParameter(90, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddComponentParameter(91, "AllowSorting", true);
                builder.AddComponentParameter(92, "AllowColumnResize", true);
                builder.AddComponentParameter(93, "AllowMultiColumnSorting", true);
                builder.AddComponentParameter(94, "ColumnWidth", "150px");
                builder.AddComponentParameter(95, "AndOperatorText", Loc["Y"].Value);
                builder.AddComponentParameter(96, "OrOperatorText", Loc["O"].Value);
                builder.AddComponentParameter(97, "ContainsText", Loc["Contiene"].Value);
                builder.AddComponentParameter(98, "EqualsText", Loc["Igual"].Value);
                builder.AddComponentParameter(99, "NotEqualsText", Loc["Distinto"].Value);
                builder.AddComponentParameter(100, "StartsWithText", Loc["Empieza por"].Value);
                builder.AddComponentParameter(101, "EndsWithText", Loc["Termina en"].Value);
                builder.AddComponentParameter(102, "GreaterThanText", Loc["Mayor que"].Value);
                builder.AddComponentParameter(103, "GreaterThanOrEqualsText", Loc["Mayor o igual que"].Value);
                builder.AddComponentParameter(104, "LessThanText", Loc["Menor que"].Value);
                builder.AddComponentParameter(105, "LessThanOrEqualsText", Loc["Menor o Iqual que"].Value);
                builder.AddComponentParameter(106, "ClearFilterText", Loc["Limpiar"].Value);
                builder.AddComponentParameter(107, "ApplyFilterText", Loc["Aplicar"].Value);
                // Shown whenever the list is empty, including before any fetch and after a fetch
                // that returned nothing.
                builder.AddAttribute(108, "EmptyTemplate", (RenderFragment)(empty =>
                {
                    empty.OpenElement(109, "p");
                    empty.AddAttribute(110, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    empty.AddContent(111, Loc["No hay datos para mostrar."].Value);
                    empty.CloseElement();
                }));
                builder.AddAttribute(112, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(113);
                    columns.AddComponentParameter(114, "Property", "id");
                    columns.AddComponentParameter(115, "Title", "");
                    columns.AddComponentParameter(116, "TextAlign", TextAlign.Right);
                    columns.AddComponentParameter(117, "Filterable", false);
                    columns.AddComponentParameter(118, "Sortable", false);
                    columns.AddComponentParameter(119, "Frozen", true);
                    columns.AddComponentParameter(120, "Width", "60px");
                    columns.AddComponentParameter(121, "CssClass", "bg-light");
                    // The first column holds only a button that opens the detail page for that
                    // row's request.
                    columns.AddAttribute(122, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        cell.OpenComponent<RadzenButton>(123);
                        cell.AddComponentParameter(124, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => AbrirRegistro(data)));
                        // Stops the click from bubbling past the button to the row element of the
                        // grid.
                        cell.AddEventStopPropagationAttribute(125, "onclick", true);
                        cell.AddComponentParameter(126, "Icon", "visibility");
                        cell.AddComponentParameter(127, "ButtonStyle", ButtonStyle.Primary);
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(128);
                    // Sorting and filtering use the raw fecha value, while the cell shows the
                    // state box built by GetEstado. That box is cast to MarkupString so its HTML
                    // renders as markup rather than text.
                    columns.AddComponentParameter(129, "Property", "fecha");
                    columns.AddComponentParameter(130, "Title", Loc["Fecha"].Value);
                    columns.AddComponentParameter(131, "Width", "200px");
                    columns.AddAttribute(132, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        cell.AddContent(133, (MarkupString)GetEstado(data));
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(134);
                    columns.AddComponentParameter(135, "Property", "documento");
                    columns.AddComponentParameter(136, "Title", Loc["documento"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(137);
                    columns.AddComponentParameter(138, "Property", "nombre");
                    columns.AddComponentParameter(139, "Title", Loc["Nombre"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(140);
                    columns.AddComponentParameter(141, "Property", "apellido1");
                    columns.AddComponentParameter(142, "Title", Loc["Apellido"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(143);
                    columns.AddComponentParameter(144, "Property", "apellido2");
                    columns.AddComponentParameter(145, "Title", Loc["2º Apellido"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(146);
                    columns.AddComponentParameter(147, "Property", "des_plan");
                    columns.AddComponentParameter(148, "Title", Loc["Plan"].Value);
                    columns.AddComponentParameter(149, "Width", "35%");
                    columns.AddComponentParameter(150, "MinWidth", "200px");
                    columns.AddAttribute(151, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        // The cell shows the plan as "code - description", but sorting and
                        // filtering look only at des_plan.
                        cell.AddContent(152, data.cod_plan);
                        cell.AddContent(153, " - ");
                        cell.AddContent(154, data.des_plan);
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(155);
                    columns.AddComponentParameter(156, "Property", "des_asignatura");
                    columns.AddComponentParameter(157, "Title", Loc["Asignatura"].Value);
                    columns.AddComponentParameter(158, "Width", "25%");
                    columns.AddComponentParameter(159, "MinWidth", "200px");
                    columns.AddAttribute(160, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        // The id is cast to object to use the general AddContent overload. As with
                        // the plan column, filtering and sorting work only on des_asignatura.
                        cell.AddContent(161, (object?)data.id_asignatura);
                        cell.AddContent(162, " - ");
                        cell.AddContent(163, data.des_asignatura);
                    }));
                    columns.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
