/*
 * A Blazor component, with its render tree built by hand, that lets an administrator pick a
 * student, a source plan and a destination plan and then asks the server to undo an
 * adaptation/replica between them. Results go to an event console. Typing in the autocomplete runs
 * LoadAlumnos, which searches students and clears both plan lists. Picking a student runs
 * changeAlumno, which loads that student's plans, preselects the first one and loads its
 * destinations through changePlanOrigen. The button confirms in a dialog, then calls
 * DeshacerAdaptacionReplicaAsync. Each step resets the selections below it, so a destination never
 * stays paired with an older origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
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

namespace SV.Client.Pages.Administrador.ProcesosUGA;

public class DeshacerReplica : ComponentBase {
    [Inject] DialogService dialogService { get; set; }
    [Inject] EstudiantesHttpService serviceEstudiantes { get; set; }
    [Inject] ProcesosUGAHttpService service { get; set; }
    [Inject] NotificationService notificationService { get; set; }
    [Inject] IStringLocalizer<App> Loc { get; set; }

    /// <summary>
    /// Stays null until a search returns at least one student, so an empty search leaves the
    /// autocomplete with no data.
    /// </summary>
    List<AlumnoDTO> alumnos = null;
    AlumnoDTO selectedAlumno = null;
    bool loadingAlumnos = false;

    /// <summary>
    /// Holds the student's plans from GetAlumnoPlanesAsync, and selectedIdPlanOrigen holds a
    /// PlanDTO Id because the dropdown uses "Id" as its ValueProperty.
    /// </summary>
    List<PlanDTO> planesOrigen = null;
    string selectedIdPlanOrigen = null;
    bool loadingOrigenes = false;

    /// <summary>
    /// Holds the plans from GetPlanesTrasladablesAsync for the current student and origin, and is
    /// rebuilt whenever the origin changes.
    /// </summary>
    List<PlanDTO> planesDestino = null;
    string selectedIdPlanDestino = null;
    bool loadingDestinos = false;

    /// <summary>
    /// Drives the button's IsBusy state from the moment it is clicked until the confirmation and
    /// the request are finished.
    /// </summary>
    bool accionIniciada = false;

    /// <summary>
    /// Set by the reference capture in BuildConsoleColumn once the console renders, and null before
    /// that, which is why the log calls use ?.
    /// </summary>
    Shared.TALDALIOComponents.TALDALIOEventConsole resultConsole;

    /// <summary>
    /// Lays out a card with one row of two columns of Size 6: the form on the left and the result
    /// console on the right. Sequence numbers restart at 0 inside each nested fragment because
    /// every RenderFragment has its own builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<RadzenCard>(0);
        builder.AddAttribute(1, "class", "mt-3");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card => {
            card.OpenComponent<TALDALIORow>(0);
            card.AddAttribute(1, "ChildContent", (RenderFragment)(row => {
                row.OpenComponent<TALDALIOColumn>(0);
                row.AddAttribute(1, "Size", (int?)6);
                // The method group runs on every render, so the form always reads the current
                // field values.
                row.AddAttribute(2, "ChildContent", (RenderFragment)BuildFormColumn);
                row.CloseComponent();

                row.OpenComponent<TALDALIOColumn>(3);
                row.AddAttribute(4, "Size", (int?)6);
                row.AddAttribute(5, "ChildContent", (RenderFragment)BuildConsoleColumn);
                row.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void BuildFormColumn(RenderTreeBuilder form) {
        form.OpenComponent<RadzenHeading>(0);
        form.AddAttribute(1, "Size", "H3");
        form.AddAttribute(2, "Text", Loc["Deshacer Adaptación/Réplica"].Value);
        form.CloseComponent();

        form.OpenElement(3, "div");
        form.AddAttribute(4, "class", "alert alert-info");
        form.AddContent(5, Loc["Selecciona el plan origen y destino que deseas deshacer la adaptación/replica."].Value);
        form.OpenElement(6, "p");
        form.AddAttribute(7, "class", "mb-4");
        // The names are HTML-encoded before being placed in the localized text, because the
        // MarkupString cast renders the result as raw HTML. Only the <b> tags from the resource
        // string stay as markup. The plan shown is the origin plan, which is the one the student
        // will stay in.
        form.AddContent(8, (MarkupString)Loc["El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>", System.Net.WebUtility.HtmlEncode(selectedAlumno?.NombreCompleto), System.Net.WebUtility.HtmlEncode(selectedIdPlanOrigen)].ToString());
        form.CloseElement();
        form.CloseElement();

        form.OpenComponent<TALDALIOAutocomplete<AlumnoDTO>>(9);
        form.AddAttribute(10, "Data", alumnos);
        // LoadData fires as the user types and refreshes the suggestions. Change fires when a
        // suggestion is picked and reloads the plans.
        form.AddAttribute(11, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadAlumnos));
        form.AddAttribute(12, "Change", EventCallback.Factory.Create<object>(this, changeAlumno));
        form.AddAttribute(13, "TextProperty", "Documento");
        form.AddAttribute(14, "Loading", loadingAlumnos);
        form.AddAttribute(15, "Value", selectedAlumno);
        form.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<AlumnoDTO>(this, value => { selectedAlumno = value; }));
        form.AddAttribute(17, "Template", (RenderFragment<AlumnoDTO>)(item => alumno => {
            alumno.OpenElement(0, "strong");
            alumno.AddContent(1, item?.NombreCompleto);
            alumno.CloseElement();
            alumno.OpenElement(2, "span");
            alumno.AddAttribute(3, "class", "text-mutted p-2 mr-2 ml-2");
            alumno.AddContent(4, item?.Email);
            alumno.CloseElement();
        }));
        form.CloseComponent();

        form.OpenComponent<RadzenHeading>(18);
        form.AddAttribute(19, "Size", "H3");
        form.AddAttribute(20, "Text", Loc["Plan Origen"].Value);
        form.AddAttribute(21, "class", "mt-3");
        form.CloseComponent();

        // The bound value is the plan Id string. Each option is drawn by PlanTemplate as "Id -
        // Descripcion".
        form.OpenComponent<RadzenDropDown<string>>(22);
        form.AddAttribute(23, "Placeholder", Loc["Selecciona el plan origen"].Value);
        form.AddAttribute(24, "Data", planesOrigen);
        // Only the origin dropdown has a Change handler, because a new origin needs a new
        // destination list. Changing the destination just stores the value.
        form.AddAttribute(25, "Change", EventCallback.Factory.Create<object>(this, changePlanOrigen));
        // loadingOrigenes is set in LoadAlumnos and cleared only in changeAlumno, so after a
        // search the origin dropdown stays disabled until a student is chosen.
        form.AddAttribute(26, "Disabled", loadingOrigenes);
        form.AddAttribute(27, "TextProperty", "Descripcion");
        form.AddAttribute(28, "ValueProperty", "Id");
        form.AddAttribute(29, "Value", selectedIdPlanOrigen);
        form.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedIdPlanOrigen = value; }));
        form.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanOrigen));
        form.AddAttribute(32, "Template", (RenderFragment<object>)PlanTemplate);
        form.CloseComponent();

        form.OpenComponent<RadzenHeading>(33);
        form.AddAttribute(34, "Size", "H3");
        form.AddAttribute(35, "Text", Loc["Plan Destino"].Value);
        form.AddAttribute(36, "class", "mt-3");
        form.CloseComponent();

        form.OpenComponent<RadzenDropDown<string>>(37);
        form.AddAttribute(38, "Placeholder", Loc["Selecciona plan destino"].Value);
        form.AddAttribute(39, "Data", planesDestino);
        // loadingDestinos is cleared only in changePlanOrigen, so a student with no plans leaves
        // the destination dropdown disabled.
        form.AddAttribute(40, "Disabled", loadingDestinos);
        form.AddAttribute(41, "TextProperty", "Descripcion");
        form.AddAttribute(42, "ValueProperty", "Id");
        form.AddAttribute(43, "Value", selectedIdPlanDestino);
        form.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedIdPlanDestino = value; }));
        form.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanDestino));
        form.AddAttribute(46, "Template", (RenderFragment<object>)PlanTemplate);
        form.CloseComponent();

        form.OpenElement(47, "div");
        form.AddAttribute(48, "class", "d-flex justify-content-end mt-3");
        form.OpenComponent<RadzenButton>(49);
        form.AddAttribute(50, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickDeshacerReplica));
        form.AddAttribute(51, "Text", Loc["Deshacer Adaptar/Replicar"].Value);
        form.AddAttribute(52, "ButtonStyle", ButtonStyle.Primary);
        // Only the two plan Ids are checked here. The student is checked again in
        // clickDeshacerReplica.
        form.AddAttribute(53, "Disabled", string.IsNullOrEmpty(selectedIdPlanOrigen) || string.IsNullOrEmpty(selectedIdPlanDestino));
        form.AddAttribute(54, "IsBusy", accionIniciada);
        form.AddAttribute(55, "BusyText", "Deshacer Adaptar/Replicar");
        form.CloseComponent();
        form.CloseElement();
    }

    /// <summary>
    /// Casts each dropdown item to PlanDTO and writes Id, a dash and Descripcion, for example Id
    /// "P1" and Descripcion "Grado" give "P1 - Grado".
    /// </summary>
    RenderFragment PlanTemplate(object item) => planBuilder => {
        var plan = item as PlanDTO;
        planBuilder.AddContent(0, plan.Id);
        planBuilder.AddContent(1, " - ");
        planBuilder.AddContent(2, plan.Descripcion);
    };

    void BuildConsoleColumn(RenderTreeBuilder column) {
        column.OpenComponent<TALDALIOEventConsole>(0);
        column.AddAttribute(1, "Id", "procesosuga_deshacerreplica");
        column.AddAttribute(2, "Title", Loc["Procesado"].Value);
        column.AddComponentReferenceCapture(3, value => { resultConsole = (TALDALIOEventConsole)value; });
        column.CloseComponent();
    }

    /// <summary>
    /// Clears the student list and both plan selections before searching, so nothing from an
    /// earlier student survives a new search. The filter doubles single quotes, so typing O'Neil
    /// sends contains(Documento, 'O''Neil'), and top: 5 caps the suggestions at five.
    /// </summary>
    async Task LoadAlumnos(LoadDataArgs args) {
        loadingAlumnos = true;
        alumnos = null;

        loadingOrigenes = true;
        planesOrigen = null;
        selectedIdPlanOrigen = null;

        loadingDestinos = true;
        planesDestino = null;
        selectedIdPlanDestino = null;

        var alItems = await serviceEstudiantes.GetEstudiantesAsync(filter: $"contains(Documento, '{args.Filter?.Replace("'", "''")}')", top: 5);

        // With no matches, alumnos keeps the null set above.
        if (alItems != null && alItems.Value != null && alItems.Value.Count() > 0) {
            alumnos = alItems.Value.ToList();
        }

        loadingAlumnos = false;
        // Schedules the re-render through the component's dispatcher so the cleared loading flag
        // shows up.
        InvokeAsync(() => { StateHasChanged(); });
    }

    /// <summary>
    /// A cleared autocomplete passes null, which leaves the origin list empty but enabled and the
    /// destination list disabled.
    /// </summary>
    async Task changeAlumno(object selected) {
        loadingOrigenes = true;
        planesOrigen = null;
        selectedIdPlanOrigen = null;

        loadingDestinos = true;
        planesDestino = null;
        selectedIdPlanDestino = null;

        selectedAlumno = (AlumnoDTO)selected;
        if (selectedAlumno != null) {
            // Plans are looked up by Numero_documento, not by the Documento text the autocomplete
            // searches on.
            var response = await service.GetAlumnoPlanesAsync(selectedAlumno.Numero_documento);
            if (response != null && response.Data != null) {
                planesOrigen = response.Data;
                if (planesOrigen != null && planesOrigen.Count > 0) {
                    // Preselects the first plan and loads the destinations for it, so the user has
                    // a usable pair without touching the dropdowns.
                    selectedIdPlanOrigen = planesOrigen.First().Id;
                    changePlanOrigen();
                }
            }
        }

        loadingOrigenes = false;
        StateHasChanged();
    }

    /// <summary>
    /// Reads selectedAlumno.Numero_documento, so a student must already be selected. It is reached
    /// only from changeAlumno or from the origin dropdown, which has data only after a student is
    /// chosen. The first destination returned is preselected.
    /// </summary>
    async Task changePlanOrigen() {
        loadingDestinos = true;
        planesDestino = null;
        selectedIdPlanDestino = null;
        var response = await service.GetPlanesTrasladablesAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen);
        if (response != null && response.Data != null) {
            planesDestino = response.Data;
            if (planesDestino != null && planesDestino.Count > 0) {
                selectedIdPlanDestino = planesDestino.First().Id;
            }
        }
        loadingDestinos = false;
        StateHasChanged();
    }

    /// <summary>
    /// Sets the busy flag before the dialog opens, so the button stays busy through both the
    /// confirmation and the server call.
    /// </summary>
    async Task clickDeshacerReplica() {
        accionIniciada = true;
        // The dialog result is the value passed to ds.Close. The test below treats any result
        // other than a bool true as a cancel.
        object confirm = await dialogService.OpenAsync("Adaptar/Replicar", ds => dialog => {
            dialog.OpenElement(0, "div");
            dialog.OpenElement(1, "p");
            dialog.AddAttribute(2, "class", "mb-4");
            // The confirmation text is encoded the same way as the form's message, because it is
            // also rendered as raw markup.
            dialog.AddContent(3, (MarkupString)Loc["Se va realizar el proceso de DESHACER adaptar/replicar. El/la estudiante <b>{0}</b> quedará asociado/a al plan <b>{1}</b>. ¿deseas continuar?", System.Net.WebUtility.HtmlEncode(selectedAlumno.NombreCompleto), System.Net.WebUtility.HtmlEncode(selectedIdPlanOrigen)].ToString());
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
        if (confirm is bool ok && ok) {
            // Checks the student again because the button's Disabled rule only checks the two plan
            // Ids. If anything is missing, the user gets an info notification and no request is
            // sent.
            if (selectedAlumno != null && !String.IsNullOrEmpty(selectedIdPlanOrigen) && !String.IsNullOrEmpty(selectedIdPlanDestino)) {
                var response = await service.DeshacerAdaptacionReplicaAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen, selectedIdPlanDestino);
                // Counts as success only when the call succeeded and its Data is true. Any other
                // response logs a danger entry with the same document and plan details.
                if (response.Ok && response.Data) {
                    resultConsole?.Log(Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, $"Replica/Adaptación completada. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                }
                else {
                    resultConsole?.Log(Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al procesar réplica / adaptación. <ul><li>Numero documento: {selectedAlumno.Numero_documento}</li><li>Plan origen: {selectedIdPlanOrigen}</li><li>Plan destino: {selectedIdPlanDestino}</li></ul>");
                }
            }
            else {
                notificationService.Notify(NotificationSeverity.Info, $"Debes seleccionar un/a estudiante, un plan origen y otro destino para procesar la réplica/adaptación");
            }
        }
        // Runs whether the user confirmed or cancelled, so the button always leaves its busy state
        // and the form re-renders.
        accionIniciada = false;
        StateHasChanged(); 
    }
}
