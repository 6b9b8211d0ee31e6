/*
 * Renders the administrator page for one extraordinary-convocation request, chosen by the route
 * Id, by building the render tree in code. Initialisation fills the certificate template list and
 * the two fixed option lists, and starts loading the request into datos. Until datos arrives, only
 * the header and a loading indicator are shown. CargarDatos derives the status markup, its alert
 * colour and whether editing is allowed. Each action handler (save, estimate, deny, cancel
 * sending, refresh signature) raises sending, calls ConvocatoriasExtraordinariasHttpService,
 * notifies the user and, on success, reloads datos. BuildAcciones chooses which buttons appear
 * from the request and signature state codes.
 */
using System.Linq.Expressions;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias.Solicitudes
{
    /// <summary>
    /// Only authenticated users reach the page. The {Id:int} constraint means the route matches
    /// only an integer segment, which binds to Id.
    /// </summary>
    [Authorize]
    [Route("/administrador/convocatoriaextraordinaria/solicitudes/{Id:int}")]

    public class SolicitudPage : ComponentBase
    {
        /// <summary>
        /// These services are set by injection before any lifecycle method runs, so the null
        /// initialisers are replaced before the code below uses them.
        /// </summary>
        [Inject] private IJSRuntime js { get; set; } = null;
        [Inject] private NavigationManager navigationManager { get; set; } = null;
        [Inject] private DialogService dialogService { get; set; } = null;
        [Inject] private NotificationService notificationService { get; set; } = null;
        [Inject] private StateContainerService currentState { get; set; } = null;
        [Inject] private CommonHttpService commonService { get; set; } = null;
        [Inject] private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;

        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;
        /// <summary>
        /// Zero skips loading entirely. CargarDatos also fetches only for positive values, so for
        /// zero or a negative Id datos stays null and the loading indicator remains.
        /// </summary>
        [Parameter] public int Id { get; set; }
              

        /// <summary>
        /// This is the request being shown and the form's Model. Null means it is not yet loaded or
        /// is being reloaded after an action, and BuildRenderTree then shows the loading indicator
        /// instead of the form.
        /// </summary>
        SolicitudConvocatoriaExtraordinariaDTO datos;

        /// <summary>
        /// Stays null until CargarPlantillas finishes, then holds a list that may be empty. The
        /// estimate and deny handlers treat null and empty alike and report that no templates are
        /// available.
        /// </summary>
        private List<PlantillaCertificadoDTO> plantillas;
        /// <summary>
        /// Fixed options for the "convocatoria en la que desea ser evaluado" select. Their string
        /// ids are what ends up in datos.evalua_convocatoria.
        /// </summary>
        private List<TipoBaseDTO<string>> convocatoriasEvaluar;
        /// <summary>
        /// Fixed options for the evaluator radio list. The bool id is written to tribunal: true for
        /// "Tribunal", false for "Profesor".
        /// </summary>
        private List<TipoBaseDTO<bool>> evaluadores;

        /// <summary>
        /// True while an action handler is running. It is passed as Disabled to the form and as
        /// IsBusy to every action button, so the user cannot start a second action meanwhile.
        /// </summary>
        bool sending = false;

        /// <summary>
        /// This holds HTML, not plain text. BuildEstado renders it as a MarkupString so the badge
        /// spans show as badges. cssEstado is appended to "alert alert-" to colour the status box.
        /// </summary>
        string estado = "";
        string cssEstado = "";
        /// <summary>
        /// The form reports mode switches through ModeChanged, which writes back here. The next
        /// render then passes the same mode instead of resetting it to ReadOnly.
        /// </summary>
        FormMode formMode = FormMode.ReadOnly;
        /// <summary>
        /// Drives ShowEditButton on the form. CargarDatos recomputes it each time the request is
        /// loaded.
        /// </summary>
        bool puedeEditar = false;
        /// <summary>
        /// Nothing here is awaited. The two async void loaders start and return at their first
        /// await, and each calls StateHasChanged when its data arrives. The two option-list loaders
        /// finish synchronously before the first render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Starts the template load. The estimate and deny handlers need plantillas and read it
            // when the user clicks, not during initialisation.
            CargarPlantillas();
            CargarConvocatoriasEvaluar();
            CargarEvaluadores();
            // CargarDatos applies its own stricter Id > 0 check.
            if (Id != 0) CargarDatos();
        }
        /// <summary>
        /// Carga los datos de la solicitud
        /// </summary>
        private async void CargarDatos()
        {
            // For a non-positive Id no request is fetched, but a render is still requested at the
            // end.
            if (Id > 0)
            {
                // A null response leaves datos untouched. On first load it stays null and the
                // loading indicator remains. After an action that cleared datos, the form does not
                // come back.
                var sol = await service.GetSolicitudEnviadaAsync(Id);
                if (sol != null)
                {
                    datos = sol;

                    // This is the default for any state not matched below. Both later branches
                    // override the text and colour when they apply.
                    estado = Loc["PENDIENTE"];
                    cssEstado = "warning";
                    // This applies to state 2 once a signature request id exists. The colour is
                    // warning when firma_id_estado is above 2 and info otherwise, and the badge
                    // follows aceptada. Example: id_estado 2, firma_id_estado 1, aceptada true
                    // gives "info" with a green "estimada" badge.
                    if (datos.id_estado == 2 && !string.IsNullOrEmpty(datos.firma_id_peticion_trabaja))
                    {
                        cssEstado = datos?.firma_id_estado > 2 ? "warning" : "info";
                        estado = datos.aceptada ? "PENDIENTE <span class=\"badge bg-success\">estimada</span>" : "PENDIENTE <span class=\"badge bg-danger\">denegada</span>";
                    }
                    // State 3 wins over the previous branch because it runs afterwards. Only
                    // aceptada picks the colour: success with "estimada", or danger with
                    // "denegada".
                    if (datos.id_estado == 3)
                    {
                        cssEstado = datos.aceptada ? "success" : "danger";
                        estado = datos.aceptada ? "RESUELTA <span class=\"badge bg-success\">estimada</span>" : "RESUELTA <span class=\"badge bg-danger\">denegada</span>";
                    }
                    // Editing is offered only in state 2 while idg_riu_valida is not greater than
                    // zero. BuildEstado uses the same field, above zero, to show who resolved the
                    // request.
                    puedeEditar = datos.id_estado == 2 && !(datos.idg_riu_valida > 0);
                }
            }

            // The framework does not await this async void method, so the first render can come
            // before the data. This call triggers the render that shows the loaded request.
            StateHasChanged();
        }
        /// <summary>
        /// Carga las plantillas de certificado
        /// </summary>
        private async void CargarPlantillas()
        {
            // Resetting to null first means that, while the fetch is pending, handlers see no
            // templates rather than an old list.
            plantillas = null;
            if (Id > 0)
            {
                // Templates are only requested when a positive Id is present. Otherwise the list
                // falls through to empty below.
                var data = await service.GetAllPlantillasCertificadosActivasAsync();
                if (data != null) plantillas = data;
            }
            // A null service result is turned into an empty list, so from here plantillas is
            // always non-null.
            if (plantillas == null) plantillas = [];
            StateHasChanged();
        }

        /// <summary>
        /// Carga las opciones de convocatorias ordinarias, extraordinarias o especial final
        /// </summary>
        private void CargarConvocatoriasEvaluar()
        {
            // Descriptions are shown in the select, and the id strings are stored on the request.
            convocatoriasEvaluar = [
                new TipoBaseDTO<string>() { id="ordinaria", descripcion="Ordinaria" },
                new TipoBaseDTO<string>() { id="extraordinaria", descripcion="Extraordinaria" },
                new TipoBaseDTO<string>() { id="especial", descripcion="Especial de finalización" }
            ];
            // The list is assigned synchronously during initialisation, so the first render
            // already has it. This call only schedules another render.
            StateHasChanged();
        }
        private void CargarEvaluadores()
        {
            // The options are keyed by bool to match the tribunal property they bind to.
            evaluadores = [
                new TipoBaseDTO<bool>() { id=true, descripcion="Tribunal" },
                new TipoBaseDTO<bool>() { id=false, descripcion="Profesor" }
            ];
            StateHasChanged();
        }
        /// <summary>
        /// Al hacer clic en el botón de guardar
        /// </summary>
        private async void guardarSolicitud(SolicitudConvocatoriaExtraordinariaDTO solicitud)
        {
            // The guard reads datos rather than the solicitud argument. Saving is only attempted
            // for an existing request in state 2, and any other state just reports that the action
            // was cancelled.
            sending = true;
            if (datos.id > 0 && datos.id_estado == 2)
            {



                // A null result is treated as a failed save. Any non-null response counts as
                // success.
                var sended = await service.UpdateSolicitudEnviadaAsync(solicitud);



                if (sended != null)
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Solicitud guardada" });
                    // The reload is not awaited and datos is not cleared, so the current form
                    // stays visible. CargarDatos re-renders again when fresh data arrives.
                    CargarDatos();
                }
                else
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar solicitud" });
                }

            }
            else
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Info, Summary = "Cancelada", Detail = "Acción cancelada" });
            }

            // Reached on every path, so the form and buttons are re-enabled whether the save
            // succeeded, failed or was skipped.
            sending = false;


            StateHasChanged();
        }
        /// <summary>
        /// Estimar la solicitud y enviar a firma
        /// </summary>
        private async void aceptarSolicitud(SolicitudConvocatoriaExtraordinariaDTO solicitud)
        {
            // Estimating only offers templates marked aceptado whose id_tipo matches the request.
            // Example: a request with id_tipo 2 sees only templates with id_tipo 2 and aceptado
            // true.
            sending = true;
            
            // The result is null when plantillas is null or empty, and otherwise a possibly empty
            // filtered list. The check below handles both.
            var plantillasDisponibles = plantillas != null && plantillas.Count > 0
                ? plantillas.Where(x => x.id_tipo == solicitud.id_tipo && x.aceptado).ToList()
                : null;
            
            if (plantillasDisponibles != null && plantillasDisponibles.Count > 0)
            {
                // If the request has no template chosen yet, the first matching one is
                // preselected. This writes into the request object itself, so the choice persists
                // on it.
                if (solicitud.id_plantilla_certificado <= 0)
                    solicitud.id_plantilla_certificado = plantillasDisponibles.FirstOrDefault().id;
                
                // DialogService.OpenAsync returns a dynamic result, so id_plantilla is looked up
                // at run time on whatever the dialog closes with. ShowConfirmText is false because
                // estimating needs no text.
                var result = await dialogService.OpenAsync<ConfirmPlantilla>(
                    "Confirmación de resolución",
                    new Dictionary<string, object>
                    {
                        { "Id", Id },
                        { "OkText", "Estimar"},
                        { "CancelText", "Cancelar"},
                        { "Text", "Te dispones a estimar esta solicitud, se enviará a firma el certificado correspondiente, ¿Deseas continuar?"},
                        { "ShowConfirmText", false },
                        { "Plantillas", plantillasDisponibles },
                        { "SelectedIdPlantilla", solicitud.id_plantilla_certificado},
                        { "StringLength", 500},
                        { "Title", "Texto de resolución"}
                    },
                    new DialogOptions { Width = "100%", Height = "100%", Resizable = false, Draggable = false, ShowClose = true });

                // A null result means the dialog closed without a value. Nothing is sent and no
                // notification is shown; sending is just cleared.
                if (result != null)
                {
                    // Sending needs a loaded request in state 2 and a positive template id from
                    // the dialog. Otherwise the user gets a "cancelled" notice.
                    if (datos.id > 0 && datos.id_estado == 2 && result.id_plantilla > 0)
                    {
                        // Only the request id and the chosen template go to the server. Other
                        // edits on the form are not part of this call.
                        var model = new EstimarSolicitudConvocatoriaExtraordinariaDTO{
                            id = solicitud.id,
                            id_plantilla = result.id_plantilla
                        };

                        var sended = await service.AceptarSolicitudAsync(model);
                        if (sended)
                        {
                            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Solicitud enviada" });
                            // Clearing datos makes the page show the loading indicator until
                            // CargarDatos brings back the updated request.
                            datos = null;
                            CargarDatos();
                        }
                        else
                        {
                            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al enviar solicitud" });
                        }

                    }
                    else
                    {
                        notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Info, Summary = "Cancelada", Detail = "Acción cancelada" });
                    }
                }
            }else{
                // This is reached when no template of the request's type is marked aceptado, or
                // none are loaded at all.
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "No hay plantillas de certificados disponibles."});
            }

            sending = false;
            StateHasChanged();
        }
        private async void denegarSolicitud(SolicitudConvocatoriaExtraordinariaDTO solicitud)
        {
            sending = true;
            
            // Denying mirrors estimating but filters templates with aceptado false, so estimate
            // and deny never share a template list.
            var plantillasDisponibles = plantillas != null && plantillas.Count > 0
                ? plantillas.Where(x => x.id_tipo == solicitud.id_tipo && !x.aceptado).ToList()
                : null;
            
            if (plantillasDisponibles != null && plantillasDisponibles.Count > 0)
            {
                if (solicitud.id_plantilla_certificado <= 0)
                    solicitud.id_plantilla_certificado = plantillasDisponibles.FirstOrDefault().id;

                // ShowConfirmText is true here, so the dialog also collects the denial text.
                // StringLength 500 is passed as its length limit.
                var result = await dialogService.OpenAsync<ConfirmPlantilla>(
                    "Confirmación de denegación",
                    new Dictionary<string, object>
                    {
                        { "Id", Id },
                        { "OkText", "Denegar"},
                        { "CancelText", "Cancelar"},
                        { "Text", "Te dispones a denegar esta solicitud, se enviará a firma el certificado correspondiente, ¿Deseas continuar?"},
                        { "ShowConfirmText", true },
                        { "Plantillas", plantillasDisponibles },
                        { "SelectedIdPlantilla", solicitud.id_plantilla_certificado},
                        { "StringLength", 500},
                        { "Title", "Texto de denegación"}
                    },
                    new DialogOptions { Width = "100%", Height = "100%", Resizable = false, Draggable = false, ShowClose = true });

                // A null result means the dialog was closed without confirming, and nothing
                // further happens.
                if (result != null)
                {
                    // Unlike estimating, an empty denial text or missing template is reported as
                    // an error rather than a cancellation. The text is mandatory for this action.
                    if (datos.id > 0 && datos.id_estado == 2 && !string.IsNullOrEmpty(result.confirm_text) && result.id_plantilla > 0)
                    {
                        // The dialog's confirm_text becomes texto_rechazo, and the chosen template
                        // is sent with it.
                        var model = new DenegarSolicitudConvocatoriaExtraordinariaDTO{
                            id = solicitud.id,
                            texto_rechazo = result.confirm_text,
                            id_plantilla = result.id_plantilla
                        };


                        // Success clears datos and reloads, as in aceptarSolicitud. Failure keeps
                        // the current data on screen.
                        var sended = await service.DenegarEnvioSolicitudAsync(model);

                        if (sended)
                        {
                            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Solicitud enviada" });
                            datos = null;
                            CargarDatos();
                        }
                        else
                        {
                            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al enviar solicitud" });
                        }
                    }else{
                        notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "No se puede denegar la solicitud" });
                    }
                }
            }else{
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "No hay plantillas de certificados disponibles." });
            }
            sending = false;
            StateHasChanged();
        }
        private async void cancelarEnvioSolicitud(SolicitudConvocatoriaExtraordinariaDTO solicitud)
        {
            sending = true;
            // Confirm yields a nullable bool, which is null when the dialog is dismissed without
            // choosing. Only an explicit true proceeds.
            var aceptado = await dialogService.Confirm("Esta solicitud ha sido validada y está pendiente de firma. Te dispones a cancelar el envío a resolución de esta solicitud y volver a estado pendiente, ¿Deseas continuar?", "Confirmación de cancelación", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });
            if (datos.id > 0 && aceptado is not null && aceptado.Value)
            {
                // The whole loaded request in datos is sent, not just its id.
                var sended = await service.CancelarEnvioSolicitudAsync(datos);

                if (sended)
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Solicitud enviada" });
                    datos = null;
                    CargarDatos();
                }
                else
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al enviar solicitud" });
                }
            }
            else
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Info, Summary = "Cancelada", Detail = "Acción cancelada" });
            }

            sending = false;
            StateHasChanged();
        }
        
        /// <summary>
        /// Only the four signature fields are copied into datos; the request is not reloaded.
        /// estado and cssEstado, computed only in CargarDatos, keep their previous values, while
        /// the signature card and buttons read these fields directly and update on this render.
        /// </summary>
        private async void refrescarSolicitudFirma(SolicitudConvocatoriaExtraordinariaDTO solicitud)
        {
            sending = true;

            var firma = await service.GetSolicitudFirmaAsync(solicitud);
            // A failed or empty response changes nothing and shows no notification. The button
            // simply stops being busy.
            if (firma != null && firma.Ok && firma.Data != null){
                datos.firma_id_peticion_trabaja = firma.Data.id_peticion_trabaja;
                datos.firma_id_estado = firma.Data.id_estado;
                datos.firma_des_estado = firma.Data.des_estado;
                datos.firma_motivo_rechazo = firma.Data.motivo_rechazo;
            }
            

            sending = false;
            StateHasChanged();
        }

        /// <summary>
        /// This is a client-side navigation back to the request list. The relative path resolves
        /// against the app's base URI, and the entry is added to history rather than replacing the
        /// current one.
        /// </summary>
        private async Task cerrarSolicitud()
        {
            navigationManager.NavigateTo($"administrador/convocatoriasextraordinarias/solicitudes", false, false);
        }

        /// <summary>
        /// It asks the service for the receipt URL and passes it to the page's
        /// secureDownloadFromUrl JavaScript function as a JSON object with url and fileName. A null
        /// URL is sent as an empty string.
        /// </summary>
        private async void OnClickDownloadFirma(){
            string url = service.GetUrlJustificanteFirma(datos.id);
            await js.InvokeVoidAsync("secureDownloadFromUrl", new {
                url = url ?? "",
                fileName = "justificante_firma.pdf"
            });
        }

        /// <summary>
        /// Sequence numbers are fixed literals that the diffing relies on. Each source position
        /// must keep its own number, and new elements need numbers not already used in the same
        /// method. The header is always rendered; the form appears only once datos is loaded.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the document title from the localized text.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Loc["Solicitud de convocatoria extraordinaria"].Value)));
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex justify-content-between");
            builder.OpenElement(6, "h2");
            builder.AddContent(7, Loc["Solicitud convocatoria extraordinaria/permanencia"].Value);
            builder.CloseElement();
            builder.OpenComponent<TALDALIOHelpBox>(9);
            builder.AddComponentParameter(10, "ShowSwitch", true);
            builder.CloseComponent();
            builder.CloseElement();

            // This covers both the first load and the reload after an action, when handlers set
            // datos to null.
            if (datos == null)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(13);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // The form edits datos. Valid submit goes to guardarSolicitud and close to
                // cerrarSolicitud, and sending disables the whole form while an action runs.
                builder.OpenComponent<GAPForm<SolicitudConvocatoriaExtraordinariaDTO>>(14);
                builder.AddComponentParameter(15, "Model", datos);
                builder.AddComponentParameter(16, "Disabled", sending);
                builder.AddComponentParameter(17, "FormWrapper", false);
                builder.AddComponentParameter(18, "ButtonsPosition", FormPosition.Top);
                // The edit button follows puedeEditar, so it disappears once the request leaves
                // state 2 or has been resolved.
                builder.AddComponentParameter(19, "ShowEditButton", puedeEditar);
                builder.AddComponentParameter(20, "OnValidSubmitClick", EventCallback.Factory.Create<SolicitudConvocatoriaExtraordinariaDTO>(this, guardarSolicitud));
                builder.AddComponentParameter(21, "SaveButtonText", "Guardar");
                builder.AddComponentParameter(22, "ShowCancelButton", true);
                builder.AddComponentParameter(23, "OnCloseClick", EventCallback.Factory.Create(this, cerrarSolicitud));
                builder.AddComponentParameter(24, "Mode", formMode);
                // The new mode is stored so the next render passes it back to the form unchanged.
                builder.AddComponentParameter(25, "ModeChanged", EventCallback.Factory.Create<FormMode>(this, value => { formMode = value; }));
                // ChildContent is a RenderFragment<T>, so the form supplies its context model and
                // BuildFormContent renders with it.
                builder.AddAttribute(26, "ChildContent", (RenderFragment<SolicitudConvocatoriaExtraordinariaDTO>)(context => form => BuildFormContent(form, context)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// It renders, in order: the status and actions card (columns sized 8 and 4), the help box,
        /// then cards for personal data, study data, the request and motivation/evaluation. The
        /// inputs below bind to context or datos, and the read-only fields read datos.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder, SolicitudConvocatoriaExtraordinariaDTO context)
        {
            builder.OpenComponent<RadzenCard>(27);
            builder.AddComponentParameter(28, "Variant", Variant.Flat);
            builder.AddComponentParameter(29, "class", "mb-3");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<TALDALIORow>(31);
                card.AddAttribute(32, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(33);
                    row.AddComponentParameter(34, "Size", (int?)8);
                    // A method group is cast to RenderFragment so BuildEstado receives the nested
                    // builder.
                    row.AddAttribute(35, "ChildContent", (RenderFragment)BuildEstado);
                    row.CloseComponent();
                    row.OpenComponent<TALDALIOColumn>(70);
                    row.AddComponentParameter(71, "Size", (int?)4);
                    row.AddAttribute(72, "ChildContent", (RenderFragment)BuildAcciones);
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // This help box explains both request types and contains no data from the request.
            builder.OpenComponent<TALDALIOHelpBox>(141);
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(help =>
            {
                help.OpenElement(143, "div");
                help.AddAttribute(144, "class", "alert alert-info");
                help.OpenElement(145, "h3");
                help.AddContent(146, Loc["Convocatoria extraordinaria"].Value);
                help.CloseElement();
                help.AddContent(148, Loc["Solo podrán solicitar este trámite aquellos/as estudiantes que hayan agotado todas las convocatorias de una o varias asignaturas de acuerdo con lo establecido en la Normativa de Permanencia de la Universidad de Castilla-La Mancha."].Value);
                help.CloseElement();

                help.OpenElement(150, "div");
                help.AddAttribute(151, "class", "alert alert-info");
                help.OpenElement(152, "h3");
                help.AddContent(153, Loc["Convocatoria de permanencia"].Value);
                help.CloseElement();
                help.AddContent(155, Loc["Solo podrán realizar este trámite aquellos/as estudiantes que no hayan superado el número mínimo de créditos necesarios en primer curso o aquellos/as que hayan agotado el número máximo de años permitido para la finalización de sus estudios."].Value);
                help.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(157);
            builder.AddComponentParameter(158, "Variant", Variant.Flat);
            builder.AddComponentParameter(159, "class", "mb-2");
            builder.AddAttribute(160, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(161, "h3");
                card.AddContent(162, Loc["Datos Personales"].Value);
                card.CloseElement();
                card.OpenComponent<TALDALIORow>(164);
                card.AddAttribute(165, "ChildContent", (RenderFragment)(row =>
                {
                    // Sequences step by 5 because AddField can use up to four numbers. Here 166
                    // takes 166–169, leaving 171 free for the next field.
                    AddField(row, 166, Loc["Nombre"].Value, datos.nombre, size: 4);
                    // The "Apellidos" field shows only apellido1; the second surname has its own
                    // field.
                    AddField(row, 171, Loc["Apellidos"].Value, datos.apellido1, size: 4);
                    AddField(row, 176, Loc["2º Apellido"].Value, datos.apellido2, size: 4);
                }));
                card.CloseComponent();
                card.OpenComponent<TALDALIORow>(181);
                card.AddAttribute(182, "ChildContent", (RenderFragment)(row =>
                {
                    // The document type and number are joined with a space. A null part becomes an
                    // empty string in the concatenation.
                    AddField(row, 183, Loc["Documento"].Value, datos.tipo_documento + " " + datos.documento, size: 4);
                    AddField(row, 188, Loc["e-Mail"].Value, datos.email, size: 8);
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(193);
            builder.AddComponentParameter(194, "Variant", Variant.Flat);
            builder.AddComponentParameter(195, "class", "mb-2");
            builder.AddAttribute(196, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(197, "h3");
                card.AddContent(198, Loc["Datos de estudio"].Value);
                card.CloseElement();
                card.OpenComponent<TALDALIORow>(200);
                card.AddAttribute(201, "ChildContent", (RenderFragment)(row =>
                {
                    // No size is given, so AddField omits the Size parameter and the field keeps
                    // its own default.
                    AddField(row, 202, Loc["Campus"].Value, datos.des_campus);
                    AddField(row, 206, Loc["Centro"].Value, datos.des_centro);
                    AddField(row, 210, Loc["Plan"].Value, datos.des_plan);
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(214);
            builder.AddComponentParameter(215, "Variant", Variant.Flat);
            builder.AddComponentParameter(216, "class", "mb-2");
            builder.AddAttribute(217, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(218, "h3");
                card.AddContent(219, Loc["Solicitud"].Value);
                card.CloseElement();
                card.OpenComponent<TALDALIORow>(221);
                card.AddAttribute(222, "ChildContent", (RenderFragment)(row =>
                {
                    // A null convocation description is shown as an empty string.
                    AddField(row, 223, Loc["Convocatoria"].Value, datos.des_convocatoria ?? "");
                    // Type 1 shows the plan and a reason, and type 2 shows the subject and
                    // exhausted convocations. Any other type shows only the convocation.
                    if (datos.id_tipo == 1)
                    {
                        AddField(row, 226, Loc["Plan"].Value, "(" + datos.cod_plan + ") " + datos.des_plan);
                        // A non-empty curso selects the course message, otherwise the enrolment
                        // count is used. Example: curso empty and num_matriculas 6 gives "Supera
                        // el número de matrículas permitidas. 6 matrículas".
                        AddField(row, 230, Loc["Motivo"].Value, !string.IsNullOrEmpty(datos.curso) ? "No supera ninguna asignatura en el curso " + datos.curso : $"Supera el número de matrículas permitidas. {datos.num_matriculas} matrículas");
                    }
                    else if (datos.id_tipo == 2)
                    {
                        AddField(row, 233, Loc["Asignatura"].Value, $"({datos.id_asignatura}) {datos.des_asignatura}");
                        // T is inferred from num_convocatorias_agotadas, so the field component is
                        // typed to match that property.
                        AddField(row, 237, Loc["Convocatorias agotadas"].Value, datos.num_convocatorias_agotadas);
                    }
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(241);
            builder.AddComponentParameter(242, "Variant", Variant.Flat);
            builder.AddComponentParameter(243, "class", "mb-3");
            builder.AddAttribute(244, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(245, "h3");
                card.AddContent(246, Loc["Motivación/Evaluación"].Value);
                card.CloseElement();
                // The evaluator choice and target convocation inputs appear only for requests with
                // id_tipo 2.
                if (datos.id_tipo == 2)
                {
                    card.OpenComponent<TALDALIORow>(247);
                    card.AddAttribute(248, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<TALDALIOColumn>(249);
                        row.AddAttribute(250, "ChildContent", (RenderFragment)(column =>
                        {
                            column.OpenComponent<TALDALIORadioButtonList<bool, TipoBaseDTO<bool>>>(251);
                            column.AddComponentParameter(252, "Label", Loc["Evaluado/a por el/la profesor/a de la asignatura o por un tribunal."].Value);
                            column.AddComponentParameter(253, "Options", evaluadores);
                            column.AddComponentParameter(254, "TextProperty", "descripcion");
                            column.AddComponentParameter(255, "ValueProperty", "id");
                            column.AddComponentParameter(256, "LabelClass", "");
                            column.AddComponentParameter(257, "Value", context.tribunal);
                            column.AddComponentParameter(258, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { context.tribunal = value; }));
                            // ValueExpression lets the component identify the bound field in the
                            // form's EditContext, so validation messages attach to tribunal.
                            column.AddComponentParameter(259, "ValueExpression", (Expression<Func<bool>>)(() => context.tribunal));
                            column.CloseComponent();
                        }));
                        row.CloseComponent();
                    }));
                    card.CloseComponent();
                    card.OpenComponent<TALDALIORow>(260);
                    card.AddAttribute(261, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<TALDALIOColumn>(262);
                        row.AddAttribute(263, "ChildContent", (RenderFragment)(column =>
                        {
                            column.OpenComponent<TALDALIOSelect<string, TipoBaseDTO<string>>>(264);
                            column.AddComponentParameter(265, "Label", Loc["Convocatoria en la que desea ser evaluado"].Value);
                            column.AddComponentParameter(266, "LabelClass", "");
                            // Marked required, so the form validation expects a convocation to be
                            // chosen before a valid submit.
                            column.AddComponentParameter(267, "Required", true);
                            column.AddComponentParameter(268, "Options", convocatoriasEvaluar);
                            column.AddComponentParameter(269, "TextProperty", "descripcion");
                            column.AddComponentParameter(270, "ValueProperty", "id");
                            // This select reads and writes datos directly, not the context
                            // parameter used by the radio list above.
                            column.AddComponentParameter(271, "Value", datos.evalua_convocatoria);
                            column.AddComponentParameter(272, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { datos.evalua_convocatoria = value; }));
                            column.AddComponentParameter(273, "ValueExpression", (Expression<Func<string>>)(() => datos.evalua_convocatoria));
                            column.CloseComponent();
                        }));
                        row.CloseComponent();
                    }));
                    card.CloseComponent();
                }
                card.OpenComponent<TALDALIORow>(274);
                card.AddAttribute(275, "ChildContent", (RenderFragment)(row =>
                {
                    AddField(row, 276, Loc["Motivo"].Value, datos.des_motivo);
                }));
                card.CloseComponent();
                card.OpenComponent<TALDALIORow>(280);
                card.AddAttribute(281, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(282);
                    row.AddAttribute(283, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<ValidationMessage<List<FileDTO>>>(284);
                        // This shows any validation errors the form's EditContext holds for the
                        // Files property, above the uploader.
                        column.AddComponentParameter(285, "For", (Expression<Func<List<FileDTO>>>)(() => context.Files));
                        column.CloseComponent();
                        column.OpenComponent<TALDALIOFileUploader>(287);
                        // The upload URL embeds the loaded request's id. New files from
                        // FilesChanged are stored back on context.Files.
                        column.AddComponentParameter(288, "URL", $"api/solicitudesconvocatoriaextraordinaria/{datos.id}/file");
                        column.AddComponentParameter(289, "Editable", false);
                        column.AddComponentParameter(290, "Files", context.Files);
                        column.AddComponentParameter(291, "FilesChanged", EventCallback.Factory.Create<List<FileDTO>>(this, value => { context.Files = value; }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// It is only reached from inside the form, so datos is non-null here. Plain
        /// datos.id_estado below relies on that.
        /// </summary>
        private void BuildEstado(RenderTreeBuilder builder)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "alert alert-" + cssEstado);
            builder.OpenComponent<TALDALIORow>(38);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<TALDALIOColumn>(40);
                row.AddComponentParameter(41, "Size", (int?)6);
                // The cast to MarkupString renders estado as raw HTML, which is what makes the
                // badge spans from CargarDatos display.
                row.AddAttribute(42, "ChildContent", (RenderFragment)(column => column.AddContent(43, (MarkupString)estado)));
                row.CloseComponent();
                // If fecha is null, the current time is shown instead. Sequence 45 takes 45–48, so
                // the next block starts at 49.
                AddField(row, 45, Loc["Fecha de solicitud"].Value, datos?.fecha ?? DateTime.Now, size: 6);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The resolution date and resolver appear only beyond state 1 when idg_riu_valida is
            // positive, the same field that disables editing in CargarDatos.
            if (datos.id_estado > 1 && datos.idg_riu_valida > 0)
            {
                builder.OpenComponent<TALDALIORow>(49);
                builder.AddAttribute(50, "ChildContent", (RenderFragment)(row =>
                {
                    AddField(row, 51, Loc["Fecha resolución"].Value, datos.fecha_validada, size: 4);
                    AddField(row, 56, Loc["Resuelta por"].Value, datos.valida_nombre_completo, size: 8);
                }));
                builder.CloseComponent();
                builder.OpenComponent<TALDALIORow>(60);
                builder.AddAttribute(61, "ChildContent", (RenderFragment)(row =>
                {
                    // The denial text row is hidden for accepted requests through AddField's
                    // visible argument.
                    AddField(row, 62, Loc["Texto de denegación"].Value, datos.texto_rechazo, visible: !datos.aceptada);
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<TALDALIOHelpBox>(66);
            builder.AddAttribute(67, "ChildContent", (RenderFragment)(help =>
            {
                // This is a static legend whose colours and badges match the combinations
                // CargarDatos produces for estado and cssEstado.
                help.AddMarkupContent(68, "<div><h3>Leyenda estados</h3>\r\n"
                    + "<div class=\"alert alert-warning p-1 mt-1 mb-1\">Pendiente de revisión</div>\r\n"
                    + "<div class=\"alert alert-info p-1 mt-1 mb-1\">Enviada a firma - <span class=\"badge bg-success\">Estimada</span></div>\r\n"
                    + "<div class=\"alert alert-info p-1 mt-1 mb-1\">Enviada a firma - <span class=\"badge bg-danger\">Denegada</span></div>\r\n"
                    + "<div class=\"alert alert-success p-1 mt-1 mb-1\">Resuelta  - <span class=\"badge bg-success\">Estimada</span></div>\r\n"
                    + "<div class=\"alert alert-danger p-1 mt-1 mb-1\">Resuelta - <span class=\"badge bg-danger\">Denegada</span></div></div>");
            }));
            builder.CloseComponent();
        }

        private void BuildAcciones(RenderTreeBuilder builder)
        {
            // Estimate and deny need an existing request in state 2 or lower, with signature state
            // 0, 3 or 4 (null counts as 0). Example: id_estado 2 with firma_id_estado 3 shows
            // them, and firma_id_estado 1 hides them.
            bool puedeResolver = (datos?.id ?? 0) > 0 && (datos?.id_estado ?? 0) <= 2 && new[] { 0, 3, 4 }.Contains(datos?.firma_id_estado ?? 0);
            // Cancelling the sending needs state 2 with signature state 1. Since 1 is not in {0,
            // 3, 4}, this button and the resolve buttons are never shown together.
            bool puedeCancelarEnvio = (datos?.id ?? 0) > 0 && (datos?.id_estado ?? 0) == 2 && (datos?.firma_id_estado ?? 0) == 1;

            builder.OpenComponent<RadzenButton>(73);
            builder.AddComponentParameter(74, "Icon", "delete");
            builder.AddComponentParameter(75, "Text", Loc["Estimar solicitud"].Value);
            builder.AddComponentParameter(76, "ButtonStyle", ButtonStyle.Success);
            // The lambda reads datos when clicked, not when rendered, so the handler gets the
            // request loaded at that moment.
            builder.AddComponentParameter(77, "Click", CrearClick(() => aceptarSolicitud(datos)));
            builder.AddComponentParameter(78, "Visible", puedeResolver);
            builder.AddComponentParameter(79, "class", "w-100 mb-2 mr-2");
            builder.AddComponentParameter(80, "IsBusy", sending);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(82);
            builder.AddComponentParameter(83, "Icon", "delete");
            builder.AddComponentParameter(84, "Text", Loc["Denegar solicitud"].Value);
            builder.AddComponentParameter(85, "ButtonStyle", ButtonStyle.Danger);
            builder.AddComponentParameter(86, "Click", CrearClick(() => denegarSolicitud(datos)));
            builder.AddComponentParameter(87, "Visible", puedeResolver);
            builder.AddComponentParameter(88, "class", "w-100 mb-2 mr-2");
            builder.AddComponentParameter(89, "IsBusy", sending);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(91);
            builder.AddComponentParameter(92, "Icon", "refresh");
            builder.AddComponentParameter(93, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(94, "Click", CrearClick(() => refrescarSolicitudFirma(datos)));
            // The refresh button needs a signature request id and a signature state below 2 (0, 1
            // or null).
            builder.AddComponentParameter(95, "Visible", !string.IsNullOrWhiteSpace(datos?.firma_id_peticion_trabaja) && (datos?.firma_id_estado ?? 0) < 2);
            builder.AddComponentParameter(96, "class", "mb-2 mr-2");
            builder.AddComponentParameter(97, "IsBusy", sending);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(99);
            builder.AddComponentParameter(100, "Icon", "cancel");
            builder.AddComponentParameter(101, "Text", Loc["Cancelar envío"].Value);
            builder.AddComponentParameter(102, "ButtonStyle", ButtonStyle.Danger);
            builder.AddComponentParameter(103, "Click", CrearClick(() => cancelarEnvioSolicitud(datos)));
            builder.AddComponentParameter(104, "Visible", puedeCancelarEnvio);
            builder.AddComponentParameter(105, "class", "mb-2 mr-2");
            builder.AddComponentParameter(106, "IsBusy", sending);
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(108);
            // The signature card is hidden until the request has a signature request id.
            builder.AddComponentParameter(109, "Visible", !string.IsNullOrEmpty(datos?.firma_id_peticion_trabaja));
            builder.AddAttribute(110, "ChildContent", (RenderFragment)BuildFirma);
            builder.CloseComponent();
        }

        private void BuildFirma(RenderTreeBuilder builder)
        {
            // A null signature state is treated as 0 for the colour choice below.
            int estadoFirma = datos?.firma_id_estado ?? 0;

            builder.OpenElement(111, "h4");
            builder.AddContent(112, Loc["Firma resolución"].Value);
            builder.CloseElement();
            builder.OpenElement(114, "div");
            // Signature state 1 gives warning, 2 success and 3 danger. Anything else, such as 0 or
            // 4, falls back to secondary.
            builder.AddAttribute(115, "class", "alert alert-body alert-" + (estadoFirma == 1 ? "warning" : estadoFirma == 2 ? "success" : estadoFirma == 3 ? "danger" : "secondary"));
            AddField(builder, 116, Loc["Estado de firma"].Value, datos?.firma_des_estado);
            // The rejection reason appears only for signature state 3, the state shown in danger
            // colour.
            AddField(builder, 120, Loc["Motivo rechazo"].Value, datos?.firma_motivo_rechazo, visible: estadoFirma == 3);
            builder.CloseElement();

            // The download button is built only for signature state 2. It is visible only if the
            // request is also in state 3, so a signed request still in state 2 keeps it hidden.
            if (datos != null && datos.firma_id_estado == 2)
            {
                builder.OpenComponent<RadzenButton>(124);
                builder.AddComponentParameter(125, "Icon", "download");
                builder.AddComponentParameter(126, "Text", Loc["Descargar justificante"].Value);
                builder.AddComponentParameter(127, "Click", CrearClick(OnClickDownloadFirma));
                builder.AddComponentParameter(128, "ButtonStyle", ButtonStyle.Primary);
                builder.AddComponentParameter(129, "Visible", datos.id_estado == 3 && datos.firma_id_estado == 2);
                builder.AddComponentParameter(130, "class", "w-100 mb-2 mr-2");
                builder.CloseComponent();
            }

            // This legend matches the colours chosen for signature states 1, 2 and 3 above.
            builder.OpenComponent<TALDALIOHelpBox>(131);
            builder.AddAttribute(132, "ChildContent", (RenderFragment)(help =>
            {
                help.OpenElement(133, "div");
                help.OpenElement(134, "h3");
                help.AddContent(135, Loc["Leyenda estados de resolución"].Value);
                help.CloseElement();
                help.AddMarkupContent(137, "<div class=\"alert alert-warning p-1 mt-1 mb-1\">Pendiente de firma</div>\r\n");
                help.AddMarkupContent(138, "<div class=\"alert alert-success p-1 mt-1 mb-1\">Firmada</div>\r\n");
                help.AddMarkupContent(139, "<div class=\"alert alert-danger p-1 mt-1 mb-1\">Firma rechazada. Ver motivo de rechazo</div>");
                help.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// It adapts a parameterless Action to the EventCallback&lt;MouseEventArgs&gt; that
        /// RadzenButton.Click expects. Passing this as receiver re-renders the page after the call
        /// returns. For the async void handlers that return at their first await, their own closing
        /// StateHasChanged produces the later render.
        /// </summary>
        private EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> CrearClick(Action accion)
        {
            return EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, accion);
        }

        /// <summary>
        /// Emits a TALDALIOField using up to four sequence numbers starting at sequence, so callers
        /// space their sequence numbers apart.
        /// </summary>
        private static void AddField<T>(RenderTreeBuilder builder, int sequence, string label, T value, int? size = null, bool? visible = null)
        {
            // T is inferred from the value argument, so the field component is closed over that
            // type. For example, fecha_validada yields a field of the property's date type.
            builder.OpenComponent<TALDALIOField<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Value", value);
            // Size and visible are each optional. A parameter is only emitted when given, so the
            // field component's own defaults apply otherwise.
            if (size.HasValue) builder.AddComponentParameter(sequence + 3, "Size", size.Value);
            if (visible.HasValue) builder.AddComponentParameter(sequence + 3, "Visible", visible.Value);
            builder.CloseComponent();
        }
    }
}
