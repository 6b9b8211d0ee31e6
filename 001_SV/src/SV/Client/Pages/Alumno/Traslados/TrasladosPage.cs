/*
 * Page listing the signed-in student's transfers between universities, one card per transfer.
 * CargarDatos is started from OnInitializedAsync and reads the student's document type and number
 * from the shared state container. It then fetches the transfers and triggers a re-render.
 * BuildRenderTree hands the list to GAPListado and draws each transfer through RenderTraslado.
 * RenderTraslado shows origin and destination side by side via AddUbicacion and, when the transfer
 * has subjects, adds a collapsible list of them.
 */
using Component;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Traslados;

namespace SV.Client.Pages.Alumno.Traslados
{
    [Authorize(Roles = "admin,alumno")]
    [Route("/alumno/traslados")]
    public class TrasladosPage : ComponentBase
    {
        [Inject]
        private WeldaFenHttpService service { get; set; } = default!;
        [Inject]
        private NotificationService NotificationService { get; set; } = default!;
        [Inject]
        private StateContainerService currentState { get; set; } = default!;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;

        /// <summary>
        /// Null until the fetch completes; also null when no student is selected or the result
        /// carries no Data.
        /// </summary>
        private List<TrasladosTrasladoDTO> datos { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Fire-and-forget call to an async void method: initialization returns at once, and
            // the first render happens with datos null.
            CargarDatos();
        }
        private async void CargarDatos()
        {
            int tipodocumento = currentState.GetUsuarioTipoDocumento();
            string documento = currentState.GetUsuarioDocumento();
            // A positive document type and a non-empty document are required; otherwise the page
            // shows an info notification and sends no request.
            if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
            {
                ServiceResult<List<TrasladosTrasladoDTO>> result = await service.GeTrasladosAsync(tipodocumento, documento);
                // The list is taken straight from Data, null included, whatever result.Ok says.
                datos = result.Data?.ToList();
                // Required because the data arrive after initialization has already completed and
                // rendered.
                StateHasChanged();
            }
            else
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Info,
                    Summary = "Debes seleccionar un/a estudiante",
                    Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes"
                });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPListado<TrasladosTrasladoDTO>>(0);
            builder.AddComponentParameter(1, "Items", datos);
            builder.AddComponentParameter(2, "Title", (string)Loc["Mis Traslados"]);
            builder.AddComponentParameter(3, "TitleSize", "H1");
            builder.AddAttribute(4, "ContentTemplate", (RenderFragment)(content =>
            {
                // Enumerates datos directly, so while it is null this relies on GAPListado not
                // rendering ContentTemplate.
                foreach (TrasladosTrasladoDTO item in datos)
                {
                    content.OpenComponent<RadzenCard>(5);
                    content.AddComponentParameter(6, "class", "mb-2");
                    // foreach gives each pass a fresh item variable, so each card's lambda renders
                    // its own transfer rather than the last one.
                    content.AddAttribute(7, "ChildContent", (RenderFragment)(card => RenderTraslado(card, item)));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the body of one transfer card: a heading with the transfer type, a row with
        /// origin and destination boxes, then the subjects panel. It runs inside the card's own
        /// fragment, so its sequence numbers start again at 0.
        /// </summary>
        private void RenderTraslado(RenderTreeBuilder builder, TrasladosTrasladoDTO item)
        {
            builder.OpenComponent<RadzenHeading>(0);
            builder.AddComponentParameter(1, "Size", "H3");
            builder.AddComponentParameter(2, "Text", item.Tipo);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n                ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            // Origin uses the alert-info class and destination alert-success. Each box is
            // col-md-6, so at md and up the two sit side by side and fill the 12-column row.
            AddUbicacion(builder, 6, "alert alert-info", item.origen_universidad, item.origen_centro, item.origen_estudio);
            builder.AddMarkupContent(7, "\r\n                    ");
            AddUbicacion(builder, 8, "alert alert-success", item.destino_universidad, item.destino_centro, item.destino_estudio);
            builder.CloseElement();
            // The panel is left out entirely for a null or empty subject list; for example, a
            // transfer with zero subjects shows only the two boxes.
            if (item.Asignaturas != null && item.Asignaturas.Count > 0)
            {
                builder.OpenComponent<RadzenPanel>(9);
                builder.AddComponentParameter(10, "AllowCollapse", true);
                // The panel starts collapsed, and the user opens it from the header.
                builder.AddComponentParameter(11, "Collapsed", true);
                builder.AddAttribute(12, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenElement(0, "h4");
                    header.AddAttribute(1, "class", "m-0 d-flex align-items-center");
                    header.OpenComponent<RadzenIcon>(2);
                    header.AddComponentParameter(3, "Icon", "filter_none");
                    header.AddComponentParameter(4, "Class", "mr-1");
                    header.CloseComponent();
                    header.OpenElement(5, "b");
                    header.AddContent(6, (string)Loc["Asignaturas"]);
                    header.CloseElement();
                    header.CloseElement();
                }));
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(asignaturas =>
                {
                    foreach (TrasladosAsignaturaDTO asignatura in item.Asignaturas)
                    {
                        // Sequence 0 is reused for every subject in the loop, so the diff matches
                        // subject components by position.
                        asignaturas.OpenComponent<AsignaturaComponent>(0);
                        asignaturas.AddComponentParameter(1, "Asignatura", asignatura);
                        asignaturas.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// universidad, centro and estudio are typed object, so a DTO field of any type can be
        /// passed in and shown through AddContent. The region isolates the inner sequence numbers 0
        /// to 14, so both calls can reuse them under the caller's 6 and 8.
        /// </summary>
        private static void AddUbicacion(RenderTreeBuilder builder, int sequence, string alertClass, object universidad, object centro, object estudio)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-12 col-md-6");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", alertClass);
            builder.OpenElement(4, "div");
            builder.OpenComponent<RadzenIcon>(5);
            builder.AddComponentParameter(6, "Icon", "school");
            builder.CloseComponent();
            builder.OpenElement(7, "strong");
            builder.AddContent(8, universidad);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n                            ");
            builder.OpenElement(10, "div");
            builder.AddContent(11, centro);
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n                            ");
            builder.OpenElement(13, "div");
            builder.AddContent(14, estudio);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
