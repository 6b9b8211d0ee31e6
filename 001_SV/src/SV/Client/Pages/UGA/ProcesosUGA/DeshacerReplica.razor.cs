/*
 * Blazor component, with its render tree built by hand, that lets the user pick a student, an
 * origin plan and a destination plan, and then asks the server to undo an adaptation/replica
 * between those plans. Choices cascade. Typing in the autocomplete loads students, choosing a
 * student loads origin plans, and the chosen origin loads destination plans. Each step clears the
 * later choices and preselects the first item. The button asks for confirmation, calls the
 * processes service and logs the outcome to an event console reached through a captured component
 * reference. Loading flags and accionIniciada drive the disabled and busy states of the controls
 * on each render.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Client.Pages.UGA.ProcesosUGA
{
    public class DeshacerReplica : ComponentBase
    {
        [Inject]
        private DialogService dialogService { get; set; } = null!;

        [Inject]
        private EstudiantesHttpService serviceEstudiantes { get; set; } = null!;

        [Inject]
        private ProcesosUGAHttpService service { get; set; } = null!;
        
        [Inject]
        private NotificationService notificationService { get; set; } = null!;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        // Estudiantes y planes seleccionables
        private List<AlumnoDTO>? alumnos;
        /// <summary>
        /// Set both by the autocomplete's SelectedItemChanged and by changeAlumno, and read by
        /// every later step through its Numero_documento.
        /// </summary>
        private AlumnoDTO? selectedAlumno;
        private List<PlanDTO>? planesOrigen;
        /// <summary>
        /// Id of the chosen origin plan, preselected as the first loaded plan. The info text and
        /// the confirmation dialog show it as the plan the student will end up on.
        /// </summary>
        private String? selectedIdPlanOrigen;
        private List<PlanDTO>? planesDestino;
        private String? selectedIdPlanDestino;
        /// <summary>
        /// While true, the matching control is disabled or shown as loading. LoadAlumnos sets the
        /// two plan flags to true and does not reset them, so both dropdowns stay disabled until a
        /// student is picked.
        /// </summary>
        private bool loadingAlumnos = false;
        private bool loadingOrigenes = false;
        private bool loadingDestinos= false;

        // Consola de eventos
        private Shared.TALDALIOComponents.TALDALIOEventConsole? resultConsole;

        /// <summary>
        /// True from the button click until the dialog and any server call finish, and bound to the
        /// button's IsBusy.
        /// </summary>
        private bool accionIniciada = false;

        /// <summary>
        /// Lays out a card with one row of two columns of size 6: the form on the left and the
        /// event console on the right. Each RenderFragment lambda gets its own builder, which is
        /// why sequence numbers start again inside them. They must stay fixed literals so the
        /// renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "class", "mt-3");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<TALDALIORow>(3);
                card.AddComponentParameter(4, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(5);
                    row.AddComponentParameter(6, "Size", (int?)6);
                    row.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildFormulario);
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(8);
                    row.AddComponentParameter(9, "Size", (int?)6);
                    row.AddComponentParameter(10, "ChildContent", (RenderFragment)(col =>
                    {
                        col.OpenComponent<TALDALIOEventConsole>(11);
                        col.AddComponentParameter(12, "Id", "procesosuga_deshacerreplica");
                        col.AddComponentParameter(13, "Title", (string)Loc["Procesado"]);
                        // Stores the rendered console in resultConsole for clickDeshacerReplica.
                        // The field stays null until the first render, which is why the log calls
                        // use ?.
                        col.AddComponentReferenceCapture(14, value => resultConsole = (TALDALIOEventConsole)value);
                        col.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Formulario de selección de estudiante y planes
        private void BuildFormulario(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenHeading>(0);
            builder.AddComponentParameter(1, "Size", "H3");
            builder.AddComponentParameter(2, "Text", (string)Loc["Deshacer Adaptación/Réplica"]);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "alert alert-info");
            builder.AddContent(5, (string)Loc["Selecciona el plan origen y destino que deseas deshacer la adaptación/replica."]);
            builder.OpenElement(6, "p");
            builder.AddAttribute(7, "class", "mb-4");
            // The localized template is filled with the student's full name and the origin plan
            // id, then cast to MarkupString so the <b> tags render as HTML. Before any choice both
            // arguments are null and the placeholders come out empty.
            builder.AddContent(8, (MarkupString)Loc["El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>", selectedAlumno?.NombreCompleto!, selectedIdPlanOrigen!].ToString());
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<TALDALIOAutocomplete<AlumnoDTO>>(9);
            builder.AddComponentParameter(10, "Data", alumnos);
            // Typing calls LoadAlumnos to refresh the list, and picking an item calls changeAlumno
            // to load that student's plans.
            builder.AddComponentParameter(11, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadAlumnos));
            builder.AddComponentParameter(12, "Change", EventCallback.Factory.Create<object>(this, changeAlumno));
            builder.AddComponentParameter(13, "TextProperty", "Documento");
            builder.AddComponentParameter(14, "Loading", loadingAlumnos);
            builder.AddComponentParameter(15, "SelectedItem", selectedAlumno);
            builder.AddComponentParameter(16, "SelectedItemChanged", EventCallback.Factory.Create<AlumnoDTO>(this, value => selectedAlumno = value));
            // Each suggestion shows the full name in bold followed by the email, while
            // TextProperty makes the input show the document.
            builder.AddComponentParameter(17, "Template", (RenderFragment<AlumnoDTO>)(context => item =>
            {
                item.OpenElement(18, "strong");
                item.AddContent(19, context?.NombreCompleto);
                item.CloseElement();
                item.OpenElement(20, "span");
                item.AddAttribute(21, "class", "text-mutted p-2 mr-2 ml-2");
                item.AddContent(22, context?.Email);
                item.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(23);
            builder.AddComponentParameter(24, "Size", "H3");
            builder.AddComponentParameter(25, "Text", (string)Loc["Plan Origen"]);
            builder.AddComponentParameter(26, "class", "mt-3");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDropDown<string>>(27);
            builder.AddComponentParameter(28, "Placeholder", (string)Loc["Selecciona el plan origen"]);
            builder.AddComponentParameter(29, "Data", planesOrigen);
            // Change calls changePlanOrigen, which reads selectedIdPlanOrigen, so the destination
            // list follows the chosen origin.
            builder.AddComponentParameter(30, "Change", EventCallback.Factory.Create<object>(this, changePlanOrigen));
            builder.AddComponentParameter(31, "Disabled", loadingOrigenes);
            builder.AddComponentParameter(32, "TextProperty", "Descripcion");
            builder.AddComponentParameter(33, "ValueProperty", "Id");
            builder.AddComponentParameter(34, "Value", selectedIdPlanOrigen);
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdPlanOrigen = value));
            builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanOrigen!));
            builder.AddComponentParameter(37, "Template", (RenderFragment<object>)(context => item =>
            {
                // Items arrive as object and are cast back to PlanDTO to render "Id -
                // Descripcion".
                item.AddContent(38, (context as PlanDTO)!.Id);
                item.AddContent(39, " - ");
                item.AddContent(40, (context as PlanDTO)!.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(41);
            builder.AddComponentParameter(42, "Size", "H3");
            builder.AddComponentParameter(43, "Text", (string)Loc["Plan Destino"]);
            builder.AddComponentParameter(44, "class", "mt-3");
            builder.CloseComponent();

            // This dropdown has no Change handler, so choosing a destination only updates
            // selectedIdPlanDestino through ValueChanged.
            builder.OpenComponent<RadzenDropDown<string>>(45);
            builder.AddComponentParameter(46, "Placeholder", (string)Loc["Selecciona plan destino"]);
            builder.AddComponentParameter(47, "Data", planesDestino);
            builder.AddComponentParameter(48, "Disabled", loadingDestinos);
            builder.AddComponentParameter(49, "TextProperty", "Descripcion");
            builder.AddComponentParameter(50, "ValueProperty", "Id");
            builder.AddComponentParameter(51, "Value", selectedIdPlanDestino);
            builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdPlanDestino = value));
            builder.AddComponentParameter(53, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanDestino!));
            builder.AddComponentParameter(54, "Template", (RenderFragment<object>)(context => item =>
            {
                item.AddContent(55, (context as PlanDTO)!.Id);
                item.AddContent(56, " - ");
                item.AddContent(57, (context as PlanDTO)!.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "d-flex justify-content-end mt-3");
            builder.OpenComponent<RadzenButton>(60);
            builder.AddComponentParameter(61, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickDeshacerReplica));
            builder.AddComponentParameter(62, "Text", (string)Loc["Deshacer Adaptar/Replicar"]);
            builder.AddComponentParameter(63, "ButtonStyle", ButtonStyle.Primary);
            // The button is enabled only when both plan ids are non-empty. For example, an origin
            // set with a null destination leaves it disabled.
            builder.AddComponentParameter(64, "Disabled", String.IsNullOrEmpty(selectedIdPlanOrigen) || String.IsNullOrEmpty(selectedIdPlanDestino));
            builder.AddComponentParameter(65, "IsBusy", accionIniciada);
            builder.AddComponentParameter(66, "BusyText", "Deshacer Adaptar/Replicar");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Carga el listado de estudiantes filtrando por documento
        private async Task LoadAlumnos(LoadDataArgs args)
        {   
            loadingAlumnos = true;
            alumnos = null;

            loadingOrigenes = true;
            planesOrigen = null;
            selectedIdPlanOrigen = null;
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            // Single quotes are doubled so the typed text stays inside the quoted literal. For
            // example, O'Neil becomes contains(Documento, 'O''Neil'), and a null filter gives
            // contains(Documento, '').
            String filter = $"contains(Documento, '{args.Filter?.Replace("'", "''")}')";
            var response = await serviceEstudiantes.GetEstudiantesAsync(filter, 5, null, null, null, null, false);

            // Only a non-empty result replaces the list; otherwise alumnos stays null from the
            // reset above.
            if (response != null && response!.Value != null && response!.Value.Count() > 0)
            {
                alumnos = response.Value.ToList();
            }

            loadingAlumnos = false;
            // InvokeAsync schedules the re-render on the renderer's dispatcher after the awaited
            // request.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles picking a student. It clears both plan lists, fetches the student's plans by
        /// document number, preselects the first as origin and loads its destinations through
        /// changePlanOrigen. With a null selection or no plans, only loadingOrigenes is reset here,
        /// so the destination dropdown stays disabled.
        /// </summary>
        private async Task changeAlumno(Object selected)
        {
            
            loadingOrigenes = true;
            planesOrigen = null;
            selectedIdPlanOrigen = null;
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            // A null selection casts to null and skips the request below.
            selectedAlumno = (AlumnoDTO)selected;

            if (selectedAlumno != null)
            {
                // Plans are looked up by the student's Numero_documento, not by the document text
                // shown in the autocomplete.
                var response = await service.GetAlumnoPlanesAsync(selectedAlumno.Numero_documento);
                if (response != null && response.Data != null)
                {
                    planesOrigen = response.Data;
                    if (planesOrigen != null && planesOrigen.Count > 0)
                    {
                        selectedIdPlanOrigen = planesOrigen.First().Id;
                        changePlanOrigen();
                    }
                        
                }
            }

            loadingOrigenes = false;
            StateHasChanged();
        }

        /// <summary>
        /// Reloads destination plans for the current student and origin, and preselects the first
        /// one returned. It requires selectedAlumno to be set, which both callers ensure. For
        /// example, choosing origin B for a student clears the destinations, requests the plans
        /// transferable from B and selects the first.
        /// </summary>
        private async Task changePlanOrigen()
        {
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            var response = await service.GetPlanesTrasladablesAsync( selectedAlumno!.Numero_documento, selectedIdPlanOrigen);

            if (response != null && response.Data != null)
            {
                planesDestino = response.Data;
                if(planesDestino !=null && planesDestino.Count > 0)
                    selectedIdPlanDestino = planesDestino.First().Id;
            }

            // Reset even when the response has no data, so the dropdown is re-enabled with an
            // empty list.
            loadingDestinos = false;
            StateHasChanged();
        }

        // botón Deshacer Replica
        private async Task clickDeshacerReplica()
        {
            // pedimos una confirmación de la acción
            accionIniciada = true;
            // OpenAsync completes with whatever value the dialog's buttons pass to ds.Close, which
            // gives confirma below.
            var confirma = await dialogService.OpenAsync("Adaptar/Replicar", ds => dialog =>
            {
                dialog.OpenElement(0, "div");
                dialog.OpenElement(1, "p");
                dialog.AddAttribute(2, "class", "mb-4");
                // Like the info text, the dialog names the origin plan as the one the student will
                // keep. The ! assumes a student is chosen, which the enabled button implies.
                dialog.AddContent(3, (MarkupString)Loc["Se va realizar el proceso de DESHACER adaptar/replicar. El/la estudiante <b>{0}</b> quedará asociado/a al plan <b>{1}</b>. ¿deseas continuar?", selectedAlumno!.NombreCompleto, selectedIdPlanOrigen!].ToString());
                dialog.CloseElement();
                dialog.OpenElement(4, "div");
                dialog.AddAttribute(5, "class", "row");
                dialog.OpenElement(6, "div");
                dialog.AddAttribute(7, "class", "col");
                dialog.OpenComponent<RadzenButton>(8);
                dialog.AddComponentParameter(9, "Text", (string)Loc["Continuar"]);
                dialog.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                dialog.AddComponentParameter(11, "Class", "mr-1");
                dialog.CloseComponent();
                dialog.OpenComponent<RadzenButton>(12);
                dialog.AddComponentParameter(13, "Text", (string)Loc["Cancelar"]);
                dialog.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                dialog.AddComponentParameter(15, "ButtonStyle", ButtonStyle.Secondary);
                dialog.AddComponentParameter(16, "Class", "mr-1");
                dialog.CloseComponent();
                dialog.CloseElement();
                dialog.CloseElement();
                dialog.CloseElement();
            });

            // Only a result of true, from Continuar, goes ahead. Cancelar closes with false, and
            // any non-bool result also skips the action.
            if (confirma is bool confirmado && confirmado)
            {
                // Checked again after the dialog, because the button only guarantees the two plan
                // ids, not a selected student.
                if (selectedAlumno != null 
                    && !String.IsNullOrEmpty(selectedIdPlanOrigen)
                    && !String.IsNullOrEmpty(selectedIdPlanDestino)
                    )
                {
                    // procedemos a cambiar el plan
                    var result = await service.DeshacerAdaptacionReplicaAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen, selectedIdPlanDestino);
                    // Success needs both a successful call (Ok) and a true Data; if either is
                    // false, an error entry is logged instead.
                    if (result!.Ok && result.Data)
                    {
                        // The message is HTML with a list of the student document and both plan
                        // ids, so each outcome can be traced in the console.
                        resultConsole?.Log(Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, $"Replica/Adaptación completada. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                    }
                    else
                    {
                        resultConsole?.Log(Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al procesar réplica / adaptación. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                    }
                }
                else
                {
                    // The last argument sets the notification's display time to 3000 ms.
                    notificationService.Notify(NotificationSeverity.Info, "Debes seleccionar un/a estudiante, un plan origen y otro destino para procesar la réplica/adaptación", "", 3000);
                }
            }

            // Reached after confirm, cancel or a failed check alike, so the button always leaves
            // the busy state.
            accionIniciada = false;
            StateHasChanged();
        }
    }
}
