/*
 * Shows the signed-in student's extraordinary or permanence exam-sitting requests in a paged,
 * filterable grid, reachable from two routes. Loading runs in CargarDatos, which fills the datos
 * list. BuildRenderTree reads that list: while it is null a loading indicator is drawn, and once
 * it holds a list the grid is drawn. Each row can open its request, or delete it while it is still
 * a draft or pending. A delete is confirmed first and then reloads the list. The "new request"
 * button opens the same detail route with id 0.
 */
namespace SV.Client.Pages.Alumno.SolicitudesConvocatoriaExtraordinaria
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Radzen;
    using Radzen.Blazor;
    using SV.Client;
    using SV.Client.Services;
    using SV.Client.Shared;
    using SV.Client.Shared.TALDALIOComponents;
    using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    [Authorize]
    [Route("/alumno/solicitudesconvocatoriaextraordinaria")]
    [Route("/alumno/solicitudesconvocatoriapermanencia")]
    public class SolicitudesConvocatoriaExtraordinariaPage : ComponentBase
    {

        /// <summary>
        /// CargarDatos is not awaited, so initialization ends at once and the first render sees
        /// datos as null and shows the loading indicator. The grid appears only when CargarDatos
        /// calls StateHasChanged after the service answers.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CargarDatos();
        }


        /// <summary>
        /// Null means "loading" to BuildRenderTree. After a load it is never null, only possibly
        /// empty, so the grid's EmptyTemplate covers the no-requests case.
        /// </summary>
        private List<SolicitudConvocatoriaExtraordinariaDTO> datos;

        /// <summary>
        /// Being async void, the caller cannot await it or observe its exceptions. It also
        /// reassigns datos before and after the await, so each call first flips the page back to
        /// the loading view.
        /// </summary>
        private async void CargarDatos()
        {
            // Clearing first makes any re-render during the service call show the loading
            // indicator instead of stale rows, for example right after a delete.
            datos = null;

            var result = await service.GetMisSolicitudesAsync();

            // A null answer from the service becomes an empty list, so the page leaves the loading
            // state and shows "no data" instead of spinning forever.
            if (result != null)
                datos = result;
            else
                datos = new List<SolicitudConvocatoriaExtraordinariaDTO>();

            if (datos is null)
                datos = new List<SolicitudConvocatoriaExtraordinariaDTO>();

            // Ordenar los datos según los requisitos
            datos = datos
                .OrderBy(x => x.id_estado) // Primero por estado
                .ThenByDescending(x => x.fecha) // Luego por fecha descendente
                .ToList();

            // Needed because this runs outside the framework's own lifecycle await, so nothing
            // else would trigger a render once the data has arrived.
            StateHasChanged();

        }

        /// <summary>
        /// Maps a request to the Bootstrap alert suffix used in the status cell. State 2 gives
        /// warning, and state 3 gives success or danger depending on aceptada. Any other state,
        /// such as 1, falls through to light. For example, id_estado 3 with aceptada false gives
        /// "danger", rendered as "alert alert-danger".
        /// </summary>
        private string GetCssEstado(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            string css = "light";
            if (item.id_estado == 2)
                css = "warning";
            else if (item.id_estado == 3 && item.aceptada)
                css = "success";
            else if (item.id_estado == 3 && !item.aceptada)
                css = "danger";

            return css;
        }

        /// <summary>
        /// Produces the status text with the same branching as GetCssEstado. Only the two resolved
        /// labels go through the localizer, while BORRADOR and PENDIENTE are returned as fixed
        /// text. Any state other than 2 or 3 reads as BORRADOR.
        /// </summary>
        private string GetEstado(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            string est = "BORRADOR";
            if (item.id_estado == 2)
                est = "PENDIENTE";
            if (item.id_estado == 3 && !item.aceptada)
                est = Loc["DENEGADA"];
            else if (item.id_estado == 3 && item.aceptada)
                est = Loc["ESTIMADA"];

            return est;
        }

        /// <summary>
        /// The path has no leading slash, so NavigationManager resolves it against the app's base
        /// URI. Id 0 is what the "new request" button passes, and row buttons pass the request's
        /// own id.
        /// </summary>
        private void abrirSolicitud(int id)
        {
            navigationManager.NavigateTo("alumno/solicitudesconvocatoriaextraordinaria/" + id);
        }


        /// <summary>
        /// Only a confirmed dialog, where the result is exactly true, proceeds. A "No" answer or a
        /// dismissed dialog, which yields false or null, leaves everything untouched.
        /// </summary>
        private async Task OnDeleteAsync(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            var result = await dialogService.Confirm("Te dispones a eliminar esta solicitud, ¿Deseas continuar?", "Confirmación de aliminación", new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" });

            if (result == true)
            {

                // On success the list is reloaded from the service, not edited locally, so order
                // and state come from the server again.
                bool ok = await service.DeleteSolicitudAsync(item.id);
                if (ok)
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
                    CargarDatos();
                    // This render shows the loading view, because CargarDatos has already cleared
                    // datos before its first await. The grid returns when CargarDatos finishes and
                    // renders again.
                    StateHasChanged();
                }
                else
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });

            }

        }

        /// <summary>
        /// Hand-built render tree. Each sequence number is a fixed constant per call site, so the
        /// renderer's diff can match nodes between renders. Numbers inside nested RenderFragments
        /// continue the same series but belong to their own builders.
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

            // Help panel with a state legend. Its warning, success and danger colours match the
            // classes GetCssEstado produces for pending, accepted and denied requests.
            builder.OpenComponent<TALDALIOHelpBox>(5);
            builder.AddAttribute(6, "ShowSwitch", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(help =>
            {
                help.AddMarkupContent(8, "<p>Texto descriptivo de las solicitudes, como hacerlas y normativa aplicable.</p>");
                help.OpenElement(9, "div");
                help.AddMarkupContent(10, "<h3>Leyenda de estados</h3>");
                help.OpenComponent<TALDALIORow>(11);
                help.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(13);
                    row.AddAttribute(14, "Size", (int?)2);
                    row.AddAttribute(15, "ChildContent", (RenderFragment)(col =>
                    {
                        col.AddMarkupContent(16, "<div class=\"alert alert-secondary\">Borrador</div>");
                    }));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(17);
                    row.AddAttribute(18, "Size", (int?)2);
                    row.AddAttribute(19, "ChildContent", (RenderFragment)(col =>
                    {
                        col.AddMarkupContent(20, "<div class=\"alert alert-warning\">Pendiente de revisión</div>");
                    }));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(21);
                    row.AddAttribute(22, "Size", (int?)2);
                    row.AddAttribute(23, "ChildContent", (RenderFragment)(col =>
                    {
                        col.AddMarkupContent(24, "<div class=\"alert alert-success\">Resuelta - Estimada</div>");
                    }));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(25);
                    row.AddAttribute(26, "Size", (int?)2);
                    row.AddAttribute(27, "ChildContent", (RenderFragment)(col =>
                    {
                        col.AddMarkupContent(28, "<div class=\"alert alert-danger\">Resuelta - Denegada</div>");
                    }));
                    row.CloseComponent();
                }));
                help.CloseComponent();
                help.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "d-flex justify-content-end mb-3");
            builder.OpenComponent<RadzenButton>(31);
            builder.AddAttribute(32, "Icon", "add");
            builder.AddAttribute(33, "Text", Loc["Nueva solicitud"].Value);
            // Passing 0 routes to the detail page in "new request" mode, using the same URL
            // pattern as opening an existing row.
            builder.AddAttribute(34, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => abrirSolicitud(0)));
            builder.CloseComponent();
            builder.CloseElement();

            // Distinguishes "still loading", where datos is null, from "loaded but empty", which
            // the grid's EmptyTemplate handles.
            if (datos == null)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(37);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<RadzenDataGrid<SolicitudConvocatoriaExtraordinariaDTO>>(38);
                builder.AddAttribute(39, "Data", (IEnumerable<SolicitudConvocatoriaExtraordinariaDTO>)datos);
                // The grid's own loading overlay is bound to isLoading, which this class leaves at
                // false. The null check above is what actually shows progress.
                builder.AddAttribute(40, "IsLoading", isLoading);
                builder.AddAttribute(41, "AllowPaging", true);
                builder.AddAttribute(42, "PageSize", 10);
                builder.AddAttribute(43, "PagerHorizontalAlign", HorizontalAlign.Center);
                builder.AddAttribute(44, "ShowPagingSummary", true);
                // Radzen fills {0} with the current page, {1} with the page count and {2} with the
                // total item count. For example, 23 requests at 10 per page give "Página 1 de 3
                // (total 23 solicitudes)".
                builder.AddAttribute(45, "PagingSummaryFormat", pagingSummaryFormat);
                builder.AddAttribute(46, "AllowFiltering", true);
                builder.AddAttribute(47, "FilterMode", FilterMode.Simple);
                builder.AddAttribute(48, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddAttribute(49, "AllowSorting", true);
                builder.AddAttribute(50, "AllowMultiColumnSorting", true);
                builder.AddAttribute(51, "AllowColumnResize", true);
                builder.AddAttribute(52, "ColumnWidth", "150px");
                builder.AddAttribute(53, "class", "w-100");
                builder.AddAttribute(54, "EmptyTemplate", (RenderFragment)(empty =>
                {
                    empty.OpenElement(55, "p");
                    empty.AddAttribute(56, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    empty.AddContent(57, Loc["No hay datos para mostrar."].Value);
                    empty.CloseElement();
                }));
                builder.AddAttribute(58, "Columns", (RenderFragment)(columns =>
                {
                    // Action column, frozen on the left and excluded from filtering and sorting.
                    // Its Property only binds the column to id.
                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(59);
                    columns.AddAttribute(60, "Property", "id");
                    columns.AddAttribute(61, "Title", "");
                    columns.AddAttribute(62, "TextAlign", TextAlign.Left);
                    columns.AddAttribute(63, "Filterable", false);
                    columns.AddAttribute(64, "Sortable", false);
                    columns.AddAttribute(65, "Frozen", true);
                    columns.AddAttribute(66, "Width", "100px");
                    columns.AddAttribute(67, "CssClass", "bg-light");
                    columns.AddAttribute(68, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        cell.OpenComponent<RadzenButton>(69);
                        cell.AddAttribute(70, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => abrirSolicitud(data.id)));
                        // Stops the click from bubbling to the row, so pressing a button triggers
                        // only its own action.
                        cell.AddEventStopPropagationAttribute(71, "onclick", true);
                        cell.AddAttribute(72, "Icon", "pageview");
                        cell.AddAttribute(73, "ButtonStyle", ButtonStyle.Primary);
                        cell.CloseComponent();

                        cell.OpenComponent<RadzenButton>(74);
                        cell.AddAttribute(75, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnDeleteAsync(data)));
                        cell.AddEventStopPropagationAttribute(76, "onclick", true);
                        cell.AddAttribute(77, "Icon", "delete");
                        cell.AddAttribute(78, "ButtonStyle", ButtonStyle.Light);
                        // Delete is offered only for states up to 2, which are draft and pending.
                        // Resolved requests, with state 3, keep only the view button.
                        cell.AddAttribute(79, "Visible", data.id_estado <= 2);
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(80);
                    // Sorting and filtering use des_estado, while the cell shows the text from
                    // GetEstado. What the user filters on can therefore differ from what is
                    // displayed.
                    columns.AddAttribute(81, "Property", "des_estado");
                    columns.AddAttribute(82, "Title", Loc["Estado"].Value);
                    columns.AddAttribute(83, "Frozen", true);
                    columns.AddAttribute(84, "Width", "130px");
                    columns.AddAttribute(85, "CssClass", "bg-light");
                    columns.AddAttribute(86, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        cell.OpenElement(87, "div");
                        // Concatenates the suffix from GetCssEstado into a full alert class. For
                        // example, a pending request becomes "alert alert-warning mb-0 p-2
                        // text-center".
                        cell.AddAttribute(88, "class", "alert alert-" + GetCssEstado(data) + " mb-0 p-2 text-center");
                        cell.AddContent(89, GetEstado(data));
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(90);
                    columns.AddAttribute(91, "Property", "fecha");
                    columns.AddAttribute(92, "Title", Loc["Fecha"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(93);
                    columns.AddAttribute(94, "Property", "cod_tipo");
                    columns.AddAttribute(95, "Title", Loc["Tipo"].Value);
                    columns.AddAttribute(96, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(97);
                    // Bound to des_plan for sorting and filtering, but the cell shows "code -
                    // description". A filter therefore matches only the description part.
                    columns.AddAttribute(98, "Property", "des_plan");
                    columns.AddAttribute(99, "Title", Loc["Plan"].Value);
                    columns.AddAttribute(100, "Width", "250px");
                    columns.AddAttribute(101, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        cell.AddContent(102, data.cod_plan);
                        cell.AddContent(103, " - ");
                        cell.AddContent(104, data.des_plan);
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<SolicitudConvocatoriaExtraordinariaDTO>>(105);
                    columns.AddAttribute(106, "Property", "des_asignatura");
                    columns.AddAttribute(107, "Title", Loc["Asignatura"].Value);
                    columns.AddAttribute(108, "Template", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(data => cell =>
                    {
                        // Cast to object to select the AddContent overload that renders the
                        // value's string form.
                        cell.AddContent(109, (object)data.id_asignatura);
                        cell.AddContent(110, " - ");
                        cell.AddContent(111, data.des_asignatura);
                    }));
                    columns.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Spanish text with Radzen placeholders, passed to the grid as PagingSummaryFormat.
        /// </summary>
        private string pagingSummaryFormat = "Página {0} de {1} (total {2} solicitudes)";
        private bool isLoading = false;
        private int count = 0;

        /// <summary>
        /// The framework fills these injected properties before initialization runs. The null
        /// initializers only satisfy the nullable declarations.
        /// </summary>
        [Inject]
        private DialogService? dialogService { get; set; } = null;

        [Inject]
        private NavigationManager? navigationManager { get; set; } = null;

        [Inject]
        private NotificationService? notificationService { get; set; } = null;

        [Inject]
        private StateContainerService? currentState { get; set; } = null;

        [Inject]
        private ConvocatoriasExtraordinariasHttpService? service { get; set; } = null;

        /// <summary>
        /// Indexing returns a LocalizedString. Render code takes .Value to get plain text, while
        /// GetEstado relies on its implicit conversion to string.
        /// </summary>
        [Inject]
        private IStringLocalizer<App>? Loc { get; set; } = null;
    }
}
