/*
 * Builds a form that undoes a plan adaptation or replica for one student. The user searches a
 * student by document, picks an origin plan from that student's plans, and picks a destination
 * plan from the ones the service returns for that origin. The lists fill in a cascade: LoadAlumnos
 * fills the student list and clears both plan lists; changeAlumno loads the origin plans,
 * preselects the first and calls changePlanOrigen; changePlanOrigen loads the destinations and
 * preselects the first. Each input is disabled by its loading flag while its list is rebuilt.
 * clickDeshacerReplica asks for confirmation in a dialog, calls the service, and writes the
 * outcome to an event console captured during rendering.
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
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Client.Pages.UGA.Adaptaciones
{
    public class DeshacerReplica : ComponentBase
    {
        /// <summary>
        /// Each loading flag feeds the Disabled attribute of one input, so an input cannot be used
        /// while its list is being rebuilt.
        /// </summary>
        bool loadingAlumnos = false;
        bool loadingOrigenes = false;
        bool loadingDestinos = false;
        /// <summary>
        /// True from the moment the button is clicked until the dialog and service call finish, and
        /// shown as the button's IsBusy state.
        /// </summary>
        bool accionIniciada = false;

        [Inject]
        private DialogService dialogService { get; set; } = null;

        [Inject]
        EstudiantesHttpService serviceEstudiantes { get; set; } = null;

        [Inject]
        ProcesosUGAHttpService service { get; set; } = null;

        [Inject]
        NotificationService notificationService { get; set; } = null;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;

        /// <summary>
        /// The selected plans are kept as Id strings, because the dropdowns bind through
        /// ValueProperty "Id", while the lists hold the whole PlanDTO items.
        /// </summary>
        List<AlumnoDTO> alumnos = null;
        AlumnoDTO selectedAlumno = null;
        List<PlanDTO> planesOrigen = null;
        string selectedIdPlanOrigen = null;
        List<PlanDTO> planesDestino = null;
        string selectedIdPlanDestino = null;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
        /// completes; every Log call therefore uses ?.
        /// </summary>
        TALDALIOEventConsole resultConsole = null;

        /// <summary>
        /// Lays out a card with one row of two columns of size 6: the form on the left and the
        /// result console on the right. Sequence numbers start again at 0 inside each nested
        /// RenderFragment, because each fragment has its own sequence space.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", "mt-3");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<TALDALIORow>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(0);
                    row.AddAttribute(1, "Size", (int?)6);
                    row.AddAttribute(2, "ChildContent", (RenderFragment)BuildFormulario);
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(3);
                    row.AddAttribute(4, "Size", (int?)6);
                    row.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<TALDALIOEventConsole>(0);
                        column.AddAttribute(1, "Id", "procesosuga_deshacerreplica");
                        column.AddAttribute(2, "Title", Loc["Procesado"].Value);
                        column.AddComponentReferenceCapture(3, value => resultConsole = (TALDALIOEventConsole)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the heading, an info box naming the chosen student and origin plan, the student
        /// autocomplete, the two plan dropdowns and the action button, in that order.
        /// </summary>
        void BuildFormulario(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenHeading>(0);
            builder.AddAttribute(1, "Size", "H3");
            builder.AddAttribute(2, "Text", Loc["Deshacer Adaptación/Réplica"].Value);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "alert alert-info");
            builder.AddContent(5, Loc["Selecciona el plan origen y destino que deseas deshacer la adaptación/replica."].Value);
            builder.OpenElement(6, "p");
            builder.AddAttribute(7, "class", "mb-4");
            // The text goes through MarkupString so the <b> tags in the localized string render as
            // HTML; the student name is HTML-encoded and the plan id is inserted as it is.
            builder.AddContent(8, (MarkupString)Loc["El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>", System.Net.WebUtility.HtmlEncode(selectedAlumno?.NombreCompleto), selectedIdPlanOrigen].ToString());
            builder.CloseElement();
            builder.CloseElement();

            // The autocomplete searches through LoadAlumnos and shows Documento as its text.
            // Choosing a row both sets selectedAlumno through ValueChanged and starts the plan
            // cascade through Change.
            builder.OpenComponent<TALDALIOAutocomplete<AlumnoDTO>>(9);
            builder.AddAttribute(10, "Data", alumnos);
            builder.AddAttribute(11, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadAlumnos));
            builder.AddAttribute(12, "Change", EventCallback.Factory.Create<object>(this, changeAlumno));
            builder.AddAttribute(13, "TextProperty", "Documento");
            builder.AddAttribute(14, "Disabled", loadingAlumnos);
            builder.AddAttribute(15, "Value", selectedAlumno);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<AlumnoDTO>(this, (AlumnoDTO value) => selectedAlumno = value));
            // The row template shows the row's own student name and email.
            builder.AddAttribute(17, "Template", (RenderFragment<AlumnoDTO>)(context => template =>
            {
                template.OpenElement(0, "strong");
                template.AddContent(1, context?.NombreCompleto);
                template.CloseElement();
                template.OpenElement(2, "span");
                template.AddAttribute(3, "class", "text-mutted p-2 mr-2 ml-2");
                template.AddContent(4, context?.Email);
                template.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(18);
            builder.AddAttribute(19, "Size", "H3");
            builder.AddAttribute(20, "Text", Loc["Plan Origen"].Value);
            builder.AddAttribute(21, "class", "mt-3");
            builder.CloseComponent();

            // Only the origin dropdown has a Change handler, so only a new origin plan reloads the
            // destinations. Changing the destination just stores its Id.
            builder.OpenComponent<RadzenDropDown<string>>(22);
            builder.AddAttribute(23, "Placeholder", Loc["Selecciona el plan origen"].Value);
            builder.AddAttribute(24, "Data", planesOrigen);
            builder.AddAttribute(25, "Change", EventCallback.Factory.Create<object>(this, new Func<Task>(changePlanOrigen)));
            builder.AddAttribute(26, "Disabled", loadingOrigenes);
            builder.AddAttribute(27, "TextProperty", "Descripcion");
            builder.AddAttribute(28, "ValueProperty", "Id");
            builder.AddAttribute(29, "Value", selectedIdPlanOrigen);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => selectedIdPlanOrigen = value));
            builder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanOrigen));
            // The Data items are PlanDTO objects, so each row casts its context back to PlanDTO
            // and shows "Id - Descripcion".
            builder.AddAttribute(32, "Template", (RenderFragment<object>)(context => template =>
            {
                template.AddContent(0, (context as PlanDTO).Id);
                template.AddContent(1, " - ");
                template.AddContent(2, (context as PlanDTO).Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(33);
            builder.AddAttribute(34, "Size", "H3");
            builder.AddAttribute(35, "Text", Loc["Plan Destino"].Value);
            builder.AddAttribute(36, "class", "mt-3");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDropDown<string>>(37);
            builder.AddAttribute(38, "Placeholder", Loc["Selecciona plan destino"].Value);
            builder.AddAttribute(39, "Data", planesDestino);
            builder.AddAttribute(40, "Disabled", loadingDestinos);
            builder.AddAttribute(41, "TextProperty", "Descripcion");
            builder.AddAttribute(42, "ValueProperty", "Id");
            builder.AddAttribute(43, "Value", selectedIdPlanDestino);
            builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => selectedIdPlanDestino = value));
            builder.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanDestino));
            builder.AddAttribute(46, "Template", (RenderFragment<object>)(context => template =>
            {
                template.AddContent(0, (context as PlanDTO).Id);
                template.AddContent(1, " - ");
                template.AddContent(2, (context as PlanDTO).Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "d-flex justify-content-end mt-3");
            builder.OpenComponent<RadzenButton>(49);
            builder.AddAttribute(50, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(clickDeshacerReplica)));
            builder.AddAttribute(51, "Text", Loc["Deshacer Adaptar/Replicar"].Value);
            builder.AddAttribute(52, "ButtonStyle", ButtonStyle.Primary);
            // The button stays disabled until both plan ids are non-empty, so the service is never
            // reached from here without both plans.
            builder.AddAttribute(53, "Disabled", string.IsNullOrEmpty(selectedIdPlanOrigen) || string.IsNullOrEmpty(selectedIdPlanDestino));
            builder.AddAttribute(54, "IsBusy", accionIniciada);
            builder.AddAttribute(55, "BusyText", "Deshacer Adaptar/Replicar");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs on each search keystroke. It clears the student list and both plan lists and
        /// selections, because an earlier choice may not match the new results. Only loadingAlumnos
        /// is cleared at the end, so the plan dropdowns stay disabled until changeAlumno and
        /// changePlanOrigen run.
        /// </summary>
        async Task LoadAlumnos(LoadDataArgs args)
        {
            loadingAlumnos = true; alumnos = null;
            loadingOrigenes = true; planesOrigen = null; selectedIdPlanOrigen = null;
            loadingDestinos = true; planesDestino = null; selectedIdPlanDestino = null;

            // Builds an OData-style filter, doubling single quotes so they stay inside the
            // literal. For example, O'Neil becomes contains(Documento, 'O''Neil'). A null filter
            // gives contains(Documento, '').
            string filter = $"contains(Documento, '{args.Filter?.Replace("'", "''")}')";
            // Asks for at most 5 students. An empty or null response leaves alumnos null, so the
            // autocomplete shows nothing.
            var response = await serviceEstudiantes.GetEstudiantesAsync(filter: filter, top: 5);
            if (response != null && response.Value != null && response.Value.Count() > 0)
            {
                alumnos = response.Value.ToList();
            }
            loadingAlumnos = false;
            // The InvokeAsync call is not awaited, so the method returns without waiting for the
            // re-render.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Starts the cascade for a newly chosen student. Both plan lists are reset first, so no
        /// plans from the previous student stay visible. A null selection leaves both lists empty.
        /// </summary>
        async Task changeAlumno(object selected)
        {
            loadingOrigenes = true; planesOrigen = null; selectedIdPlanOrigen = null;
            loadingDestinos = true; planesDestino = null; selectedIdPlanDestino = null;
            selectedAlumno = (AlumnoDTO)selected;
            if (selectedAlumno != null)
            {
                // Origin plans are looked up by the student's Numero_documento.
                var response = await service.GetAlumnoPlanesAsync(selectedAlumno.Numero_documento);
                if (response != null && response.Data != null)
                {
                    planesOrigen = response.Data;
                    if (planesOrigen != null && planesOrigen.Count() > 0)
                    {
                        // The first origin plan is preselected so that destinations can load at
                        // once. changePlanOrigen is not awaited, so loadingOrigenes is cleared and
                        // the page re-renders while destinations are still loading;
                        // changePlanOrigen re-renders on its own when it finishes.
                        selectedIdPlanOrigen = planesOrigen.First().Id;
                        changePlanOrigen();
                    }  
                }
            }
            loadingOrigenes = false;
            StateHasChanged();
        }

        /// <summary>
        /// Uses selectedAlumno and selectedIdPlanOrigen as they stand, so it expects a student to
        /// be selected. It is reached from changeAlumno and from the origin dropdown's Change,
        /// which fires after ValueChanged has stored the new Id.
        /// </summary>
        async Task changePlanOrigen()
        {
            loadingDestinos = true; planesDestino = null; selectedIdPlanDestino = null;
            // The destinations depend on both the student and the origin plan. For example, a
            // different origin for the same student can return a different list.
            var response = await service.GetPlanesTrasladablesAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen);
            if (response != null && response.Data != null)
            {
                planesDestino = response.Data;
                if (planesDestino != null && planesDestino.Count() > 0)
                    selectedIdPlanDestino = planesDestino.First().Id;
            }
            loadingDestinos = false;
            StateHasChanged();
        }


        /// <summary>
        /// Marks the action busy, then waits for the dialog. The service is called only when the
        /// dialog returns true, and the flag is cleared afterwards on every normal path, including
        /// when the user cancels.
        /// </summary>
        async Task clickDeshacerReplica()
        {
            accionIniciada = true;

            // The dialog's return value is whatever ds.Close receives: true from Continuar, false
            // from Cancelar. Closing it any other way gives another value and counts as not
            // confirmed.
            object confirma = await dialogService.OpenAsync("Adaptar/Replicar", ds => dialog =>
            {
                dialog.OpenElement(0, "div");
                dialog.OpenElement(1, "p");
                dialog.AddAttribute(2, "class", "mb-4");
                // Same markup approach as the info box, but it reads selectedAlumno without ?., so
                // a student must be selected at this point.
                dialog.AddContent(3, (MarkupString)Loc["Se va realizar el proceso de DESHACER adaptar/replicar. El/la estudiante <b>{0}</b> quedará asociado/a al plan <b>{1}</b>. ¿deseas continuar?", System.Net.WebUtility.HtmlEncode(selectedAlumno.NombreCompleto), selectedIdPlanOrigen].ToString());
                dialog.CloseElement();
                dialog.OpenElement(4, "div");
                dialog.AddAttribute(5, "class", "row");
                dialog.OpenElement(6, "div");
                dialog.AddAttribute(7, "class", "col");
                dialog.OpenComponent<RadzenButton>(8);
                dialog.AddAttribute(9, "Text", Loc["Continuar"].Value);
                dialog.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                dialog.AddAttribute(11, "Class", "mr-1");
                dialog.CloseComponent();
                dialog.OpenComponent<RadzenButton>(12);
                dialog.AddAttribute(13, "Text", Loc["Cancelar"].Value);
                dialog.AddAttribute(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                dialog.AddAttribute(15, "ButtonStyle", ButtonStyle.Secondary);
                dialog.AddAttribute(16, "Class", "mr-1");
                dialog.CloseComponent();
                dialog.CloseElement();
                dialog.CloseElement();
                dialog.CloseElement();
            });

            // "is true" accepts only a boxed true. A false, null or any other value from the
            // dialog skips the service call.
            if (confirma is true)
            {
                // The selections are checked again because they can change while the dialog is
                // open. If one is missing, a 3-second info notification is shown instead.
                if (selectedAlumno != null && !string.IsNullOrEmpty(selectedIdPlanOrigen) && !string.IsNullOrEmpty(selectedIdPlanDestino))
                {
                    var result = await service.DeshacerAdaptacionReplicaAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen, selectedIdPlanDestino);
                    // Success needs both a successful call (Ok) and a true Data result. Any other
                    // combination is logged as an error with the same three values.
                    if (result.Ok && result.Data)
                    {
                        resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success,
                            $@"Replica/Adaptación completada. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                    }
                    else
                    {
                        resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger,
                            $@"ERROR al procesar réplica / adaptación. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                    }
                }
                else
                {
                    notificationService.Notify(NotificationSeverity.Info,
                        "Debes seleccionar un/a estudiante, un plan origen y otro destino para procesar la réplica/adaptación", "", 3000);
                }
            }

            // Cleared after the whole flow, including a cancel, so the button leaves its busy
            // state and StateHasChanged shows it.
            accionIniciada = false;
            StateHasChanged();
        }
    }
}
