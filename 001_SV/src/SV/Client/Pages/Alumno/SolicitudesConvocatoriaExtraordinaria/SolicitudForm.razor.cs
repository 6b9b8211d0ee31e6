/*
 * Builds by hand, in BuildRenderTree, a form where a student fills in a
 * SolicitudConvocatoriaExtraordinariaDTO. The student picks a call, then either a plan (call type
 * 1) or a subject and its plan (type 2), then a reason, evaluation choices and attached files. On
 * start it binds an edit context to Datos and fires loaders that fetch the calls, reasons and the
 * student's exhausted plans and subjects; each loader repaints when its list arrives. The Change
 * handlers copy fields from the chosen list entry straight into Datos, which is shared with the
 * parent and with every render fragment. Once a call plus a plan or subject is set, SaveDatos
 * inserts or updates the request and reports it through DatosChanged; submitting asks for
 * confirmation and then sends it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using SV.SharedMain.DTO.Models.Entidad.Matriculas;
using Microsoft.AspNetCore.Components.Forms;
using SV.SharedMain.DTO.Models.Entidad;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;

namespace SV.Client.Pages.Alumno.SolicitudesConvocatoriaExtraordinaria
{
    [Authorize]
    public class SolicitudForm : ComponentBase
    {
        /// <summary>
        /// The request being edited. OnInitializedAsync dereferences it with the null-forgiving
        /// operator, so it must be set before initialization. Every handler and render fragment
        /// writes into or reads from this same instance.
        /// </summary>
        [Parameter]
        public SolicitudConvocatoriaExtraordinariaDTO? Datos { get; set; }
        /// <summary>
        /// Raised by SaveDatos after each accepted insert or update, always passing the same Datos
        /// instance back to the parent.
        /// </summary>
        [Parameter]
        public EventCallback<SolicitudConvocatoriaExtraordinariaDTO> DatosChanged { get; set; }
        /// <summary>
        /// Replaced by CargarAsignaturasAgotadas on start: null while loading, empty when the
        /// service returns null. Rows may share a subject id under different plans, which is why
        /// the subject selector uses DistinctBy and a second plan selector can appear.
        /// </summary>
        [Parameter]
        public List<AsignaturaAgotadaDTO>? asignaturasAgotadas { get; set; }
        /// <summary>
        /// Replaced by CargarPlanesAgotados on start. In Plan, null renders a loading component and
        /// an empty list renders a warning instead of the selector.
        /// </summary>
        [Parameter]
        public List<PlanAgotadoDTO>? planesAgotados { get; set; }
        /// <summary>
        /// Reasons offered by the Causa selector, replaced by CargarMotivos. OnChangeMotivo looks
        /// up the chosen id here to copy its description.
        /// </summary>
        [Parameter]
        public List<TipoBaseDTO>? motivos { get; set; }
        /// <summary>
        /// Active calls, replaced by CargarConvocatorias. OnChangeConvocatoria and both SetDefault
        /// methods look the selected id up here to learn the call's type.
        /// </summary>
        [Parameter]
        public List<ConvocatoriaExtraordinariaDTO>? convocatorias{ get; set; }

        /// <summary>
        /// Options for the evaluation-call selector. CargarConvocatoriasEvaluar fills it with three
        /// fixed entries whose string ids are stored in evalua_convocatoria.
        /// </summary>
        [Parameter]
        public List<TipoBaseDTO<string>>? convocatoriasEvaluar { get; set; }
        /// <summary>
        /// Bound to Datos. Every field change it reports goes to EditContext_OnFieldChanged, which
        /// is the autosave trigger.
        /// </summary>
        private EditContext editContext;
        /// <summary>
        /// True from the start of SaveDatos until its awaited server call has finished and the
        /// results are copied. Field changes made during that time therefore don't start a second,
        /// overlapping save.
        /// </summary>
        private bool isSaving = false;
        /// <summary>
        /// Set for the whole of HandleValidSubmit, including the confirmation dialog, and passed as
        /// IsBusy to the submit button.
        /// </summary>
        private bool isSending = false;

        #region injected
        [Inject]
        IJSRuntime js { get; set; } = null!;
        [Inject]
        NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        DialogService dialogService { get; set; } = null!;
        [Inject]
        NotificationService notificationService { get; set; } = null!;
        [Inject]
        StateContainerService currentState { get; set; } = null!;
        [Inject]
        CommonHttpService commonService { get; set; } = null!;
        [Inject]
        ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;
        #endregion

       protected override async Task OnInitializedAsync()
        {
            // The edit context wraps Datos itself. The DataAnnotations validator, the autosave
            // handler and the Change handlers therefore all work on one object.
            editContext = new(Datos!);
            editContext.OnFieldChanged += EditContext_OnFieldChanged;
            // The loaders are async void on the renderer's context: each repaints once its list lands.
            CargarConvocatorias();
            CargarMotivos();
            CargarAsignaturasAgotadas();
            CargarPlanesAgotados();
            // Unlike the other loaders this one awaits nothing; it just installs a fixed list and
            // repaints.
            CargarConvocatoriasEvaluar();
        }

        /// <summary>
        /// Autosaves only when no save is running, a call is chosen, and either a subject id above
        /// zero or a non-empty plan code is present. A null id_asignatura compares as false with
        /// "&gt; 0". Example: id_convocatoria 3 with id_asignatura null and cod_plan null does
        /// nothing; once cod_plan becomes "P1" the next field change saves.
        /// </summary>
        protected void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            if (!isSaving && Datos!.id_convocatoria > 0 &&
                (Datos!.id_asignatura > 0 || !string.IsNullOrEmpty(Datos!.cod_plan)))
            {
                SaveDatos();
            }
        }

        /// <summary>
        /// Holds the plan entry last matched by OnChangePlan, or null when the code was empty or
        /// unknown; no other shown code assigns it.
        /// </summary>
        private SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias.PlanAgotadoDTO? plan { get; set; }

        /// <summary>
        /// Resets every subject, plan, campus, centre and counter field: ids go to null or 0, texts
        /// to null. The call, reason, evaluation choices and files are left untouched. Both
        /// SetDefault methods run it before prefilling.
        /// </summary>
        private void clearSolicitud()
        {
            Datos.id_asignatura = null;
            Datos.des_asignatura = null;
            Datos.id_campus = 0;
            Datos.des_campus = null;
            Datos.id_centro = 0;
            Datos.des_centro = null;
            Datos.cod_plan = null;
            Datos.des_plan = null;
            Datos.num_convocatorias_agotadas = null;
            Datos.num_matriculas = null;
            Datos.curso = null;
        }

        /// <summary>
        /// Copies the chosen call's description and type into Datos, then preselects the first
        /// exhausted plan when the type is 1. clearSolicitud has just set cod_plan to null, so the
        /// empty-plan test always passes here: whenever the list has entries, the first is taken.
        /// With a null or empty list no plan is set, and the autosave test in OnChangeConvocatoria
        /// fails.
        /// </summary>
        private void SetDefaultConvocatoriaPermanencia()
        {
            clearSolicitud();

            // If the id is not in the list, des_convocatoria, id_tipo and cod_tipo keep whatever
            // values they had before.
            ConvocatoriaExtraordinariaDTO? convocatoria = convocatorias!.FirstOrDefault(x => x.id == Datos!.id_convocatoria);
            if (convocatoria != null)
            {
                Datos.des_convocatoria = convocatoria.descripcion;
                Datos.id_tipo = convocatoria.id_tipo;
                Datos.cod_tipo = convocatoria.cod_tipo;
            }
            if (planesAgotados != null && planesAgotados.Count > 0 && Datos != null && Datos!.id_tipo == 1 && string.IsNullOrEmpty(Datos!.cod_plan))
            {
                // Only plan-level fields are copied. Campus and centre stay at 0, so SaveDatos
                // later takes them from the server's reply.
                Datos.cod_plan = planesAgotados.First().cod_plan;
                Datos.des_plan = planesAgotados.First().des_plan;
                Datos.curso = planesAgotados.First().curso;
                Datos.num_matriculas = planesAgotados.First().num_matriculas;
            }
        }

        /// <summary>
        /// Subject counterpart of SetDefaultConvocatoriaPermanencia. clearSolicitud leaves
        /// id_asignatura null, so for a type-2 call with a non-empty list the first subject row is
        /// always taken. That row's plan, campus, centre and counter are copied too, even when the
        /// same subject also appears under other plans.
        /// </summary>
        private void SetDefaultConvocatoriaGracia()
        {
            clearSolicitud();

            ConvocatoriaExtraordinariaDTO? convocatoria = convocatorias!.FirstOrDefault(x => x.id == Datos!.id_convocatoria);
            if (convocatoria != null)
            {
                Datos.des_convocatoria = convocatoria.descripcion;
                Datos.id_tipo = convocatoria.id_tipo;
                Datos.cod_tipo = convocatoria.cod_tipo;
            }
            if (asignaturasAgotadas != null && asignaturasAgotadas.Count > 0 && Datos != null && Datos!.id_tipo == 2 && (Datos!.id_asignatura == null || Datos!.id_asignatura.Value == 0))
            {
                Datos.id_asignatura = asignaturasAgotadas.First().id_asignatura;
                Datos.des_asignatura = asignaturasAgotadas.First().des_asignatura;
                Datos.cod_plan = asignaturasAgotadas.First().cod_plan;
                Datos.des_plan = asignaturasAgotadas.First().des_plan;
                Datos.id_campus = asignaturasAgotadas.First().id_campus;
                Datos.des_campus = asignaturasAgotadas.First().des_campus;
                Datos.id_centro = asignaturasAgotadas.First().id_centro;
                Datos.des_centro = asignaturasAgotadas.First().des_centro;
                Datos.num_convocatorias_agotadas = asignaturasAgotadas.First().num_convocatorias_agotadas;
            
            }
        }

        /// <summary>
        /// Sets the list to null before awaiting, so a render during the load sees no options. A
        /// null service result is turned into an empty list, so the later lookups written with "!"
        /// run against a real list.
        /// </summary>
        private async void CargarConvocatorias()
        {
            convocatorias = null;
            List<ConvocatoriaExtraordinariaDTO>? result = await service.GetActivasAsync();
            if (result != null)
            { convocatorias = result; }
            else
                convocatorias = new();
            StateHasChanged();
        }

        /// <summary>
        /// Same load pattern as CargarConvocatorias, for the reasons list.
        /// </summary>
        private async void CargarMotivos()
        {
            motivos = null;
            List<TipoBaseDTO>? result = await service.GetMotivosAsync();
            if (result != null)
            { motivos = result; }
            else
                motivos = new();
            StateHasChanged();
        }

        private async void CargarConvocatoriasEvaluar()
        {
            convocatoriasEvaluar = new()
            {
                new TipoBaseDTO<string>{ id = "ordinaria", descripcion = "Ordinaria" },
                new TipoBaseDTO<string>{ id = "extraordinaria", descripcion = "Extraordinaria" },
                new TipoBaseDTO<string>{ id = "especial", descripcion = "Especial de finalización" },
            };
            StateHasChanged();
        }

        /// <summary>
        /// Loads the exhausted plans. When editing a saved type-1 request (id above 0) whose plan
        /// code is not in the returned list, it rebuilds that plan from Datos and appends it, so
        /// the selector can still show the stored value. Example: a saved cod_plan "X" missing from
        /// the result adds an entry X, and its num_matriculas becomes 0 if Datos holds null.
        /// </summary>
        private async void CargarPlanesAgotados()
        {
            planesAgotados = null;
            List<PlanAgotadoDTO>? result = await service.GetMisPlanesAgotadosAsync();
            if (result != null)
            { planesAgotados = result; }
            else
                planesAgotados = new();
            if (Datos?.id > 0 && Datos.id_tipo == 1)
            {
                PlanAgotadoDTO current = new PlanAgotadoDTO() { cod_plan = Datos.cod_plan, curso = Datos.curso, des_plan = Datos.des_plan, num_matriculas = Datos.num_matriculas ?? 0 };
                if (!planesAgotados.Exists(x => x.cod_plan == current.cod_plan))
                    planesAgotados.Add(current);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Same idea for subjects, but the saved row only counts as present when both the subject
        /// id and the plan code match. The same subject stored under a different plan is therefore
        /// added as a separate row.
        /// </summary>
        private async void CargarAsignaturasAgotadas()
        {
            asignaturasAgotadas = null;
            List<AsignaturaAgotadaDTO> ? result = await service.GetMisAsignaturasAgotadasAsync();
            if (result != null)
            { asignaturasAgotadas = result; }
            else
                asignaturasAgotadas = new();
            if (Datos?.id > 0 && Datos.id_tipo == 2 && Datos.id_asignatura.HasValue)
            {
                AsignaturaAgotadaDTO current = new AsignaturaAgotadaDTO();
                current.id_asignatura = Datos.id_asignatura.Value;
                current.des_asignatura = Datos.des_asignatura;
                current.id_campus = Datos.id_campus;
                current.des_campus = Datos.des_campus;
                current.id_centro = Datos.id_centro;
                current.des_centro = Datos.des_centro;
                current.num_convocatorias_agotadas = Datos.num_convocatorias_agotadas ?? 0;
                current.cod_plan = Datos.cod_plan;
                current.des_plan = Datos.des_plan;
                if (!asignaturasAgotadas.Exists(x => x.id_asignatura == current.id_asignatura && x.cod_plan == current.cod_plan))
                    asignaturasAgotadas.Add(current);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Stores the new call id, then branches on the call's type: type 1 prefills a plan, and
        /// any other type goes to the subject path, which only prefills for type 2. It then applies
        /// the same autosave test as EditContext_OnFieldChanged, so picking a call whose list has
        /// entries saves at once. An id not found in the list changes only id_convocatoria and
        /// saves nothing.
        /// </summary>
        private async void OnChangeConvocatoria(int id_convocatoria)
        {
            Datos.id_convocatoria = id_convocatoria;
            ConvocatoriaExtraordinariaDTO? convocatoria = convocatorias!.FirstOrDefault(x => x.id == id_convocatoria);
            if (convocatoria != null)
            {
               
                if (convocatoria.id_tipo == 1)
                {
                    SetDefaultConvocatoriaPermanencia();
                }
                else
                {
                   
                    SetDefaultConvocatoriaGracia();
                }
                if (!isSaving && Datos.id_convocatoria > 0 &&
                    (Datos!.id_asignatura > 0 || !string.IsNullOrEmpty(Datos!.cod_plan)))
                {
                    SaveDatos();
                }
            }
            StateHasChanged();
        }

        /// <summary>
        /// Copies the chosen reason's description into des_motivo, which also fills the free-text
        /// field below it. An id with no match leaves des_motivo as it was.
        /// </summary>
        private async void OnChangeMotivo(int? id_motivo)
        {
            TipoBaseDTO<int>? motivo = motivos!.FirstOrDefault(x => x.id == id_motivo);
            if (motivo != null)
            {
                Datos.des_motivo = motivo.descripcion;
            }
        }

        /// <summary>
        /// The selector passes its value as object, and it is cast to string. An empty or unknown
        /// code clears the same fields clearSolicitud clears. That leaves neither plan nor subject,
        /// so autosave stays off until another plan is picked.
        /// </summary>
        private async void OnChangePlan(object value)
        {
            string cod_plan = (string)value;
            plan = planesAgotados!.FirstOrDefault(x => !string.IsNullOrEmpty(cod_plan) && x.cod_plan == cod_plan);
            if (plan != null)
            {
                Datos.cod_plan = plan.cod_plan;
                Datos.des_plan = plan.des_plan;
                Datos.num_matriculas = plan.num_matriculas;
                Datos.curso = plan.curso;
            }
            else
            {
                Datos.id_asignatura = null;
                Datos.des_asignatura = null;
                Datos.id_campus = 0;
                Datos.des_campus = null;
                Datos.id_centro = 0;
                Datos.des_centro = null;
                Datos.cod_plan = null;
                Datos.des_plan = null;
                Datos.num_convocatorias_agotadas = null;
                Datos.num_matriculas = null;
                Datos.curso = null;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Clears the subject and plan data first, then counts the rows for the chosen subject.
        /// Example: subject 7 listed under plans A and B gives num_planes 2, so only the id and
        /// name are set; plan, campus and centre stay empty until OnChangeAsignaturaPlan fills
        /// them. With a single row, everything is copied from it. A null value matches nothing and
        /// leaves all fields cleared; num_matriculas and curso are not touched here.
        /// </summary>
        private async void OnChangeAsignatura(int? value)
        {
            Datos.id_asignatura = null;
            Datos.des_asignatura = null;
            Datos.id_campus = 0;
            Datos.des_campus = null;
            Datos.id_centro = 0;
            Datos.des_centro = null;
            Datos.cod_plan = null;
            Datos.des_plan = null;
            Datos.num_convocatorias_agotadas = null;
            int? id_asignatura = value;
            int num_planes = asignaturasAgotadas!.Where(x => id_asignatura.HasValue && x.id_asignatura == id_asignatura.Value).Count();
            AsignaturaAgotadaDTO? asignatura = asignaturasAgotadas!.FirstOrDefault(x => id_asignatura.HasValue && x.id_asignatura == id_asignatura.Value);
            if (num_planes > 1 && asignatura != null)
            {
                Datos.id_asignatura = asignatura.id_asignatura;
                Datos.des_asignatura = asignatura.des_asignatura;
            }
            else
            if (asignatura != null)
            {
                Datos.id_asignatura = asignatura.id_asignatura;
                Datos.des_asignatura = asignatura.des_asignatura;
                Datos.id_campus = asignatura.id_campus;
                Datos.des_campus = asignatura.des_campus;
                Datos.id_centro = asignatura.id_centro;
                Datos.des_centro = asignatura.des_centro;
                Datos.cod_plan = asignatura.cod_plan;
                Datos.des_plan = asignatura.des_plan;
                Datos.num_convocatorias_agotadas = asignatura.num_convocatorias_agotadas;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Looks for the row with both the current subject and the chosen plan code. With no match
        /// it clears the plan-level fields but keeps the subject, so the count in Asignatura still
        /// shows the plan selector.
        /// </summary>
        private async void OnChangeAsignaturaPlan(object value)
        {
            string cod_plan = (string)value;
            AsignaturaAgotadaDTO? asignatura = asignaturasAgotadas!.FirstOrDefault(x => x.id_asignatura == Datos.id_asignatura && !string.IsNullOrEmpty(cod_plan) && x.cod_plan == cod_plan);
            if (asignatura != null)
            {
                Datos.id_campus = asignatura.id_campus;
                Datos.des_campus = asignatura.des_campus;
                Datos.id_centro = asignatura.id_centro;
                Datos.des_centro = asignatura.des_centro;
                Datos.cod_plan = asignatura.cod_plan;
                Datos.des_plan = asignatura.des_plan;
                Datos.num_convocatorias_agotadas = asignatura.num_convocatorias_agotadas;
            }
            else
            {
                Datos.id_campus = 0;
                Datos.des_campus = null;
                Datos.id_centro = 0;
                Datos.des_centro = null;
                Datos.cod_plan = null;
                Datos.des_plan = null;
                Datos.num_convocatorias_agotadas = null;
            }
            StateHasChanged();
        }

        /// <summary>
        /// A request in state 0 is stored as state 1 before the call. Id 0 means it is not on the
        /// server yet: it is inserted, and the server's id, state, date and personal data are
        /// copied back. Otherwise it is updated, and only state and date are copied. Campus and
        /// centre come from the reply only when Datos has no campus above 0, so a value taken from
        /// a subject row wins. A failed insert shows nothing and leaves id 0, so the next
        /// qualifying change inserts again. A failed update shows an error notification for 3000
        /// milliseconds.
        /// </summary>
        private async void SaveDatos()
        {
            isSaving = true;
            if (Datos!.id_estado == 0)
                Datos.id_estado = 1;
            if (Datos.id == 0)
            {             
                SolicitudConvocatoriaExtraordinariaDTO? inserted = await service.InsertSolicitudAsync(Datos);
                if (inserted != null && inserted.id > 0)
                {
                    Datos.id = inserted.id;
                    Datos.id_estado = inserted.id_estado;
                    Datos.fecha = inserted.fecha;
                    Datos.nombre = inserted.nombre;
                    Datos.apellido1 = inserted.apellido1;
                    Datos.apellido2 = inserted.apellido2;
                    Datos.documento = inserted.documento;
                    Datos.numero_documento = inserted.numero_documento;
                    Datos.tipo_documento = inserted.tipo_documento;
                    Datos.idg_riu = inserted.idg_riu;
                    Datos.email = inserted.email;
                    if (!(Datos.id_campus > 0))
                    {
                        Datos.id_campus = inserted.id_campus;
                        Datos.des_campus = inserted.des_campus;
                        Datos.id_centro = inserted.id_centro;
                        Datos.des_centro = inserted.des_centro;
                    }
                    Datos!.Load(Datos);
                    await DatosChanged.InvokeAsync(Datos);
                }
            }
            else
            {
                SolicitudConvocatoriaExtraordinariaDTO? updated = await service.UpdateSolicitudAsync(Datos);
                if (updated == null || updated.id != Datos.id)
                {
                    notificationService.Notify(NotificationSeverity.Error, "ERROR al guardar solicitud", "Se ha producido un error al guardar los datos de la solicitud", 3000);
                }
                else
                {
                    Datos.id_estado = updated.id_estado;
                    
                    Datos.fecha = updated.fecha;
                    if (!(Datos.id_campus > 0))
                    {
                        Datos.id_campus = updated.id_campus;
                        Datos.des_campus = updated.des_campus;
                        Datos.id_centro = updated.id_centro;
                        Datos.des_centro = updated.des_centro;
                    }
                    Datos!.Load(Datos);
                    await DatosChanged.InvokeAsync(Datos);
                }
            }
            isSaving = false;
        }

        /// <summary>
        /// Runs only after the EditForm's validation passes. Confirm yields null when the dialog is
        /// dismissed, so only an explicit yes sends. Success needs the reply to carry a positive id
        /// equal to Datos.id; the page then returns to the request list without a full reload. Any
        /// other reply shows an Info-level notification.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            isSending = true;
            bool? aceptado = await dialogService.Confirm("Te dispones a enviar esta solicitud. Una vez enviada no se podrán hacer cambios, ¿Deseas continuar?", "Confirmación de envío", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });
            if (aceptado != null && aceptado.Value)
            {
                SolicitudConvocatoriaExtraordinariaDTO? sended = await service.SendSolicitudAsync(Datos!);
                if (sended != null && sended.id > 0 && sended.id == Datos.id)
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Solicitud enviada" });
                    navigationManager.NavigateTo("alumno/solicitudesconvocatoriaextraordinaria", forceLoad: false);
                }
                else
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Info, Summary = "ERROR", Detail = "Error al enviar solicitud" });

                }
            }
            isSending = false;
        }

        /// <summary>
        /// Null Datos renders a loading component. A state above 1 hands Datos to
        /// SolicitudComponent instead of the form. Anything else renders the EditForm. The local
        /// functions below capture Datos and the lists, so each render shows whatever the handlers
        /// last wrote.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Datos == null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(2);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (Datos.id_estado > 1)
            {
                builder.OpenComponent<SolicitudComponent>(3);
                builder.AddComponentParameter(4, "Datos", Datos);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditForm>(5);
                builder.AddComponentParameter(6, "EditContext", editContext);
                builder.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                // ChildContent expects a RenderFragment<EditContext>. The context argument is
                // ignored, and the lambda returns the local Formulario method as the fragment.
                builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => Formulario));
                builder.CloseComponent();
            }

            void Formulario(RenderTreeBuilder b)
            {
                // Example: call 5 of type 1 with two exhausted plans gives true. The same call
                // with an empty plan list gives false, which hides the detail card, the
                // documentation card and the submit button. Only list contents are checked here,
                // not whether a plan or subject has been picked.
                bool mostrarDetalle = Datos.id_convocatoria > 0 &&
                    ((planesAgotados != null && planesAgotados.Count > 0 && Datos.id_tipo == 1) ||
                     (asignaturasAgotadas != null && asignaturasAgotadas.Count > 0 && Datos.id_tipo == 2));

                // Validates Datos against its data annotations through the EditContext that
                // EditForm cascades, feeding the ValidationSummary rendered below.
                b.OpenComponent<DataAnnotationsValidator>(0);
                b.CloseComponent();

                b.OpenComponent<RadzenCard>(1);
                b.AddComponentParameter(2, "class", "mb-3");
                b.AddAttribute(3, "ChildContent", (RenderFragment)Seleccion);
                b.CloseComponent();

                b.OpenComponent<RadzenCard>(4);
                b.AddComponentParameter(5, "class", "mb-3");
                b.AddComponentParameter(6, "Visible", mostrarDetalle);
                b.AddAttribute(7, "ChildContent", (RenderFragment)Detalle);
                b.CloseComponent();

                b.OpenComponent<RadzenCard>(8);
                b.AddComponentParameter(9, "class", "mb-3");
                b.AddComponentParameter(10, "Visible", mostrarDetalle);
                b.AddAttribute(11, "ChildContent", (RenderFragment)Documentacion);
                b.CloseComponent();

                b.OpenComponent<ValidationSummary>(12);
                b.CloseComponent();

                b.OpenElement(13, "div");
                b.AddAttribute(14, "class", "d-flex justify-content-center");
                b.OpenComponent<RadzenButton>(15);
                b.AddComponentParameter(16, "Icon", "send");
                b.AddComponentParameter(17, "Text", Loc["Validar y enviar"].Value);
                b.AddComponentParameter(18, "ButtonType", ButtonType.Submit);
                // Shown only together with the detail cards. IsBusy keeps the button busy while
                // the confirmation and the send are pending.
                b.AddComponentParameter(19, "Visible", (Datos?.id_estado ?? 0) <= 1 && mostrarDetalle);
                b.AddComponentParameter(20, "class", "mb-3 mt-3");
                b.AddComponentParameter(21, "IsBusy", isSending);
                b.CloseComponent();
                b.CloseElement();
            }

            // The call selector is always shown. Type 2 adds the subject area and type 1 adds a
            // help box and the plan area; other types show only the call. Fila takes seq to seq+2,
            // so the sequence numbers 0, 3, 4–6, 7, 10–11 and 12 never overlap.
            void Seleccion(RenderTreeBuilder b)
            {
                Fila(b, 0, null, col => Selector<int, ConvocatoriaExtraordinariaDTO>(col, 0, Loc["Seleccione convocatoria"], false, convocatorias,
                    "descripcion", "id", OnChangeConvocatoria, Datos.id_convocatoria, v => Datos.id_convocatoria = v, () => Datos.id_convocatoria));

                if (Datos.id_tipo == 2)
                {
                    if (asignaturasAgotadas == null)
                    {
                        b.OpenComponent<LoadingComponent>(3);
                        b.CloseComponent();
                    }
                    else if (asignaturasAgotadas.Count == 0)
                    {
                        b.OpenElement(4, "div");
                        b.AddAttribute(5, "class", "alert alert-warning");
                        b.AddContent(6, Loc["No hay asignaturas que cumplan los requisitos de esta solicitud."].Value);
                        b.CloseElement();
                    }
                    else
                    {
                        Fila(b, 7, null, Asignatura);
                    }
                }
                else if (Datos.id_tipo == 1)
                {
                    b.OpenComponent<TALDALIOHelpBox>(10);
                    b.AddAttribute(11, "ChildContent", (RenderFragment)(ayuda =>
                    {
                        ayuda.OpenElement(0, "div");
                        ayuda.AddAttribute(1, "class", "alert alert-info");
                        ayuda.OpenElement(2, "h3");
                        ayuda.AddContent(3, Loc["Convocatoria de permanencia"].Value);
                        ayuda.CloseElement();
                        ayuda.AddContent(4, Loc["Solo podrán realizar este trámite aquellos/as estudiantes que no hayan superado el número mínimo de créditos necesarios en primer curso o aquellos/as que hayan agotado el número máximo de años permitido para la finalización de sus estudios."].Value);
                        ayuda.CloseElement();
                    }));
                    b.CloseComponent();
                    Fila(b, 12, null, Plan);
                }
            }

            // DistinctBy lists each subject once. When the chosen subject has more than one row, a
            // plan selector limited to that subject's plans follows. Selector takes ten sequence
            // numbers, hence positions 0, 10 and 20. Each Campo takes three, hence 22, 25, 28, 31
            // and 34.
            void Asignatura(RenderTreeBuilder b)
            {
                Selector<int?, AsignaturaAgotadaDTO>(b, 0, Loc["Asignatura"], false, asignaturasAgotadas?.DistinctBy(x => x.id_asignatura),
                    "des_asignatura", "id_asignatura", OnChangeAsignatura, Datos.id_asignatura, v => Datos.id_asignatura = v, () => Datos.id_asignatura);

                if (Datos != null && Datos.id_asignatura.HasValue && asignaturasAgotadas!.Count(x => x.id_asignatura == Datos.id_asignatura.Value) > 1)
                {
                    Selector<string, AsignaturaAgotadaDTO>(b, 10, Loc["Plan"], false,
                        asignaturasAgotadas!.Where(a => a.id_asignatura == Datos.id_asignatura.Value).DistinctBy(x => x.cod_plan),
                        "des_plan", "cod_plan", OnChangeAsignaturaPlan, Datos.cod_plan, v => Datos.cod_plan = v, () => Datos.cod_plan);
                }

                b.OpenElement(20, "div");
                b.AddAttribute(21, "class", "mt-3");
                Campo(b, 22, Loc["Asignatura"], Datos.des_asignatura);
                Campo(b, 25, Loc["Plan"], Datos.des_plan);
                Campo(b, 28, Loc["Centro"], Datos.des_centro);
                Campo(b, 31, Loc["Campus"], Datos.des_campus);
                Campo(b, 34, Loc["Convocatorias cursadas"], Datos.num_convocatorias_agotadas);
                b.CloseElement();
            }

            // Loading, warning or selector, depending on the plan list. The selector at 4 occupies
            // 4 to 13, so the summary block starts at 14.
            void Plan(RenderTreeBuilder b)
            {
                if (planesAgotados == null)
                {
                    b.OpenComponent<LoadingComponent>(0);
                    b.CloseComponent();
                }
                else if (planesAgotados.Count == 0)
                {
                    b.OpenElement(1, "div");
                    b.AddAttribute(2, "class", "alert alert-warning");
                    b.AddContent(3, Loc["No hay planes que cumplan los requisitos de esta solicitud."].Value);
                    b.CloseElement();
                }
                else
                {
                    Selector<string, PlanAgotadoDTO>(b, 4, Loc["Plan"], false, planesAgotados,
                        "des_plan", "cod_plan", OnChangePlan, Datos.cod_plan, v => Datos.cod_plan = v, () => Datos.cod_plan);

                    b.OpenElement(14, "div");
                    b.AddAttribute(15, "class", "mt-3");
                    Campo(b, 16, Loc["Cod. Plan"], Datos.cod_plan);
                    Campo(b, 19, Loc["Plan"], Datos.des_plan);
                    // A non-empty curso gives the course text: curso "1" ends in "en el curso 1".
                    // Otherwise the enrolment count is shown: num_matriculas 6 ends in "6
                    // matrículas", and a null count prints nothing before the word.
                    Campo(b, 22, Loc["Motivo"], !string.IsNullOrEmpty(Datos.curso)
                        ? "No supera ninguna asignatura en el curso " + Datos.curso
                        : $"Supera el número de matrículas permitidas. {Datos.num_matriculas} matrículas");
                    b.CloseElement();
                }
            }

            // Type 2 adds the evaluator choice and the evaluation-call selector. The reason
            // selector and the free-text reason appear for every type.
            void Detalle(RenderTreeBuilder b)
            {
                if (Datos.id_tipo == 2)
                {
                    Fila(b, 0, null, col =>
                    {
                        col.OpenElement(0, "div");
                        col.AddContent(1, Loc["Indica si deseas ser evaluado/a por el/la profesor/a de la asignatura o por un tribunal."].Value);
                        col.CloseElement();
                        col.OpenComponent<RadzenRadioButtonList<bool>>(2);
                        col.AddComponentParameter(3, "class", "mb-3");
                        // Two-way binding on tribunal: Profesor maps to false and Tribunal to
                        // true.
                        col.AddComponentParameter(4, "Value", Datos.tribunal);
                        col.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { Datos.tribunal = v; }));
                        col.AddComponentParameter(6, "ValueExpression", (Expression<Func<bool>>)(() => Datos.tribunal));
                        col.AddAttribute(7, "Items", (RenderFragment)(items =>
                        {
                            Opcion(items, 0, Loc["Profesor"], false);
                            Opcion(items, 3, Loc["Tribunal"], true);
                        }));
                        col.CloseComponent();
                    });

                    // Marked required and given no Change callback, so only the ValueChanged
                    // setter writes evalua_convocatoria.
                    Fila(b, 3, null, col => Selector<string, TipoBaseDTO<string>>(col, 0, Loc["Convocatoria en la que desea ser evaluado"], true, convocatoriasEvaluar,
                        "descripcion", "id", null, Datos.evalua_convocatoria, v => Datos.evalua_convocatoria = v, () => Datos.evalua_convocatoria));
                }

                Fila(b, 6, null, col =>
                {
                    col.OpenElement(0, "div");
                    col.AddContent(1, Loc["Seleccione una de las causas justificadas, o indique brevemente dicha causa si no se ajusta a las disponibles."].Value);
                    col.CloseElement();

                    // Required is passed as null, so Selector omits the parameter and the select's
                    // own default applies.
                    Selector<int?, TipoBaseDTO>(col, 2, Loc["Causa"], null, motivos,
                        "descripcion", "id", OnChangeMotivo, Datos.id_motivo, v => Datos.id_motivo = v, () => Datos.id_motivo);

                    col.OpenComponent<TALDALIOFormField<string>>(12);
                    col.AddComponentParameter(13, "Id", "txt_des_motivo");
                    col.AddComponentParameter(14, "Label", Loc["Otra causa justificada"].Value);
                    // The free text is required only while no reason id above 0 is chosen. Picking
                    // a reason makes it optional and, through OnChangeMotivo, fills it with that
                    // reason's description.
                    col.AddComponentParameter(15, "Required", !Datos.id_motivo.HasValue || !(Datos.id_motivo.Value > 0));
                    col.AddComponentParameter(16, "Value", Datos.des_motivo);
                    col.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { Datos.des_motivo = v; }));
                    col.AddComponentParameter(18, "ValueExpression", (Expression<Func<string>>)(() => Datos.des_motivo));
                    col.CloseComponent();
                });
            }

            // The upload URL embeds Datos.id, so files go to the request stored under that id.
            // FilesChanged writes the uploader's new list back into Datos.Files.
            void Documentacion(RenderTreeBuilder b)
            {
                Fila(b, 0, "mb-3", col => col.AddContent(0, Loc["Adjunta la documentación necesaria para justificar esta solicitud. Debe adjuntar un documento PDF."].Value));

                Fila(b, 3, null, col =>
                {
                    col.OpenComponent<TALDALIOFileUploader>(0);
                    col.AddComponentParameter(1, "URL", $"api/convocatoriasextraordinarias/missolicitudes/{Datos.id}/file");
                    col.AddComponentParameter(2, "Editable", true);
                    col.AddComponentParameter(3, "Files", Datos.Files);
                    col.AddComponentParameter(4, "FilesChanged", EventCallback.Factory.Create<List<FileDTO>>(this, v => { Datos.Files = v; }));
                    col.CloseComponent();
                });
            }

            // Wraps the content in a row holding one column. Position seq+1 is skipped when there
            // is no class but stays reserved, so callers step by three.
            void Fila(RenderTreeBuilder b, int seq, string? cssClass, RenderFragment contenido)
            {
                b.OpenComponent<TALDALIORow>(seq);
                if (cssClass != null)
                    b.AddComponentParameter(seq + 1, "Class", cssClass);
                b.AddAttribute(seq + 2, "ChildContent", (RenderFragment)(fila =>
                {
                    fila.OpenComponent<TALDALIOColumn>(0);
                    fila.AddAttribute(1, "ChildContent", contenido);
                    fila.CloseComponent();
                }));
                b.CloseComponent();
            }

            // Generic select wrapper that reserves seq to seq+9 whether or not the optional
            // Required and Change parameters are added, so callers step by ten. Value,
            // ValueChanged and ValueExpression form the two-way binding; the expression names the
            // Datos field that validation messages attach to. Change, when given, runs in addition
            // to the setter.
            void Selector<TValue, TItem>(RenderTreeBuilder b, int seq, string label, bool? required, IEnumerable<TItem>? options,
                string textProperty, string valueProperty, Action<TValue>? change, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
            {
                b.OpenComponent<TALDALIOSelect<TValue, TItem>>(seq);
                b.AddComponentParameter(seq + 1, "Label", label);
                if (required.HasValue)
                    b.AddComponentParameter(seq + 2, "Required", required.Value);
                b.AddComponentParameter(seq + 3, "Options", options);
                b.AddComponentParameter(seq + 4, "TextProperty", textProperty);
                b.AddComponentParameter(seq + 5, "ValueProperty", valueProperty);
                if (change != null)
                    b.AddComponentParameter(seq + 6, "Change", EventCallback.Factory.Create<TValue>(this, change));
                b.AddComponentParameter(seq + 7, "Value", value);
                b.AddComponentParameter(seq + 8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
                b.AddComponentParameter(seq + 9, "ValueExpression", expression);
                b.CloseComponent();
            }

            // Read-only label and value pair using seq to seq+2.
            void Campo<T>(RenderTreeBuilder b, int seq, string label, T value)
            {
                b.OpenComponent<TALDALIOField<T>>(seq);
                b.AddComponentParameter(seq + 1, "Label", label);
                b.AddComponentParameter(seq + 2, "Value", value);
                b.CloseComponent();
            }

            // One radio option with a bool value, using seq to seq+2, so the two options sit at 0
            // and 3.
            void Opcion(RenderTreeBuilder b, int seq, string text, bool value)
            {
                b.OpenComponent<RadzenRadioButtonListItem<bool>>(seq);
                b.AddComponentParameter(seq + 1, "Text", text);
                b.AddComponentParameter(seq + 2, "Value", value);
                b.CloseComponent();
            }
        }

    }
}
