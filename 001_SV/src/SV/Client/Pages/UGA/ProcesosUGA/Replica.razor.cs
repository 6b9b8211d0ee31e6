/*
 * A Blazor page that lets the user pick a student, one of that student's plans as origin and a
 * destination plan, then runs an adaptation/replica on the server and logs the outcome. The render
 * tree is built by hand: a card with two columns, the selection form on the left and an event
 * console on the right. Choices cascade down the page. Typing in the autocomplete loads students,
 * choosing a student loads the student's plans, and choosing an origin plan loads the plans it can
 * be moved to. Each step clears every selection below it, and the first origin and destination are
 * preselected. The confirm dialog guards the final server call.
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

namespace SV.Client.Pages.UGA.ProcesosUGA
{
    public class Replica : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until the first
        /// render; every Log call therefore uses the null-conditional operator.
        /// </summary>
        private TALDALIOEventConsole? resultConsole;
        /// <summary>
        /// Null means the autocomplete has no suggestions; it is also reset to null at the start of
        /// every search.
        /// </summary>
        private List<AlumnoDTO>? alumnos;
        private AlumnoDTO? selectedAlumno;
        private List<PlanDTO>? planesOrigen;
        /// <summary>
        /// Holds a PlanDTO.Id, because the dropdowns bind through ValueProperty "Id" and not the
        /// whole object.
        /// </summary>
        private string? selectedIdPlanOrigen;
        private List<PlanDTO>? planesDestino;
        private string? selectedIdPlanDestino;

        /// <summary>
        /// The origin and destination flags feed the dropdowns' Disabled attribute; they are set
        /// before each load and cleared after it.
        /// </summary>
        private bool loadingAlumnos = false;
        private bool loadingOrigenes = false;
        private bool loadingDestinos = false;
        /// <summary>
        /// Drives the button's IsBusy state while the dialog and the server call are in progress.
        /// </summary>
        private bool accionIniciada = false;

        [Inject]
        private DialogService dialogService { get; set; } = null!;

        [Inject]
        EstudiantesHttpService serviceEstudiantes { get; set; } = null!;

        [Inject]
        private ProcesosUGAHttpService service { get; set; } = null!;

        [Inject]
        private NotificationService notificationService { get; set; } = null!;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// Sequence numbers are fixed constants for each position so the renderer can match frames
        /// between renders; the form fragment uses 8 to 83 and the console column uses 85 to 91.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", "mt-3");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<TALDALIORow>(3);
                cardBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<TALDALIOColumn>(5);
                    rowBuilder.AddAttribute(6, "Size", (int?)6);
                    // The form is passed as a method group converted to a RenderFragment, so it
                    // re-runs with the current field values on every render.
                    rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)BuildFormulario);
                    rowBuilder.CloseComponent();

                    rowBuilder.OpenComponent<TALDALIOColumn>(85);
                    rowBuilder.AddAttribute(86, "Size", (int?)6);
                    rowBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(columnBuilder =>
                    {
                        columnBuilder.OpenComponent<TALDALIOEventConsole>(88);
                        columnBuilder.AddAttribute(89, "Id", "procesosuga_replica");
                        columnBuilder.AddAttribute(90, "Title", (string)Loc["Procesado"]);
                        // Gives the click handler a handle to the console so it can append log
                        // entries to it later.
                        columnBuilder.AddComponentReferenceCapture(91, value => resultConsole = (TALDALIOEventConsole)value);
                        columnBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Pinta el formulario de selección de estudiante, plan origen y plan destino
        /// </summary>
        private void BuildFormulario(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenHeading>(8);
            builder.AddAttribute(9, "Size", "H3");
            builder.AddAttribute(10, "Text", (string)Loc["Adaptación/Réplica"]);
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "alert alert-info");
            builder.AddContent(14, (string)Loc["Selecciona el plan origen y destino que deseas adaptar/replicar."]);
            builder.OpenElement(16, "p");
            builder.AddAttribute(17, "class", "mb-4");
            // The localized text is rendered as raw markup so the <b> tags take effect; the student
            // name is HTML-encoded before insertion and the destination id is inserted as is.
            builder.AddContent(18, (MarkupString)Loc["El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>. ¿deseas continuar?",
                                                     System.Net.WebUtility.HtmlEncode(selectedAlumno?.NombreCompleto), selectedIdPlanDestino].ToString());
            builder.CloseElement();
            builder.CloseElement();

            // LoadData fires as the user types and runs LoadAlumnos; Change fires on a pick and
            // runs changeAlumno, which starts the plan cascade.
            builder.OpenComponent<TALDALIOAutocomplete<AlumnoDTO>>(20);
            builder.AddAttribute(21, "Data", alumnos);
            builder.AddAttribute(22, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadAlumnos));
            builder.AddAttribute(23, "Change", EventCallback.Factory.Create<object>(this, changeAlumno));
            // Shows Documento for the chosen student, the same field the search filter matches on.
            builder.AddAttribute(24, "TextProperty", "Documento");
            builder.AddAttribute(25, "IsLoading", loadingAlumnos);
            builder.AddAttribute(26, "Value", selectedAlumno);
            builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<AlumnoDTO>(this, value => selectedAlumno = value));
            // The template shows the row in context, so each suggestion shows its own name and
            // email.
            builder.AddAttribute(28, "Template", (RenderFragment<AlumnoDTO>)(context => templateBuilder =>
            {
                templateBuilder.OpenElement(29, "strong");
                templateBuilder.AddContent(30, context?.NombreCompleto);
                templateBuilder.CloseElement();
                templateBuilder.OpenElement(32, "span");
                templateBuilder.AddAttribute(33, "class", "text-mutted p-2 mr-2 ml-2");
                templateBuilder.AddContent(34, context?.Email);
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(36);
            builder.AddAttribute(37, "Size", "H3");
            builder.AddAttribute(38, "Text", (string)Loc["Plan Origen"]);
            builder.AddAttribute(39, "class", "mt-3");
            builder.CloseComponent();

            // The Change handler takes no argument and reads selectedIdPlanOrigen, which the
            // ValueChanged binding below keeps up to date.
            builder.OpenComponent<RadzenDropDown<string>>(41);
            builder.AddAttribute(42, "Placeholder", (string)Loc["Selecciona el plan origen"]);
            builder.AddAttribute(43, "Data", planesOrigen);
            builder.AddAttribute(44, "Change", EventCallback.Factory.Create<object>(this, changePlanOrigen));
            builder.AddAttribute(45, "Disabled", loadingOrigenes);
            builder.AddAttribute(46, "TextProperty", "Descripcion");
            builder.AddAttribute(47, "ValueProperty", "Id");
            builder.AddAttribute(48, "Value", (object?)selectedIdPlanOrigen);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdPlanOrigen = value));
            // The ValueExpression pairs with Value and ValueChanged to form a two-way binding; the
            // null-forgiving operator only satisfies the string return type.
            builder.AddAttribute(50, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanOrigen!));
            builder.AddAttribute(51, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                // Each item arrives as object and is cast to PlanDTO; for example, a plan with Id
                // "P1" and Descripcion "Grado" renders as "P1 - Grado".
                templateBuilder.AddContent(52, (context as PlanDTO)!.Id);
                templateBuilder.AddContent(53, " - ");
                templateBuilder.AddContent(54, (context as PlanDTO)!.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(56);
            builder.AddAttribute(57, "Size", "H3");
            builder.AddAttribute(58, "Text", (string)Loc["Plan Destino"]);
            builder.AddAttribute(59, "class", "mt-3");
            builder.CloseComponent();

            // This dropdown has no Change handler; picking a destination only updates
            // selectedIdPlanDestino and loads nothing.
            builder.OpenComponent<RadzenDropDown<string>>(61);
            builder.AddAttribute(62, "Placeholder", (string)Loc["Selecciona plan destino"]);
            builder.AddAttribute(63, "Data", planesDestino);
            builder.AddAttribute(64, "Disabled", loadingDestinos);
            builder.AddAttribute(65, "TextProperty", "Descripcion");
            builder.AddAttribute(66, "ValueProperty", "Id");
            builder.AddAttribute(67, "Value", (object?)selectedIdPlanDestino);
            builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdPlanDestino = value));
            builder.AddAttribute(69, "ValueExpression", (Expression<Func<string>>)(() => selectedIdPlanDestino!));
            builder.AddAttribute(70, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                templateBuilder.AddContent(71, (context as PlanDTO)!.Id);
                templateBuilder.AddContent(72, " - ");
                templateBuilder.AddContent(73, (context as PlanDTO)!.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "d-flex justify-content-end mt-3");
            builder.OpenComponent<RadzenButton>(77);
            builder.AddAttribute(78, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickAdaptarReplicar));
            builder.AddAttribute(79, "Text", (string)Loc["Adaptar/Replicar"]);
            builder.AddAttribute(80, "ButtonStyle", ButtonStyle.Primary);
            // Both ids must be non-empty. For example, a student with no plans leaves the origin
            // id null, so the button stays disabled.
            builder.AddAttribute(81, "Disabled", string.IsNullOrEmpty(selectedIdPlanOrigen) || string.IsNullOrEmpty(selectedIdPlanDestino));
            builder.AddAttribute(82, "IsBusy", accionIniciada);
            builder.AddAttribute(83, "BusyText", "Adaptar/Replicar");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Before searching, clears the student list and every plan list and selection, so a new
        /// search never leaves plans from an earlier student on screen.
        /// </summary>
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

            // Single quotes are doubled so the typed text stays inside the string literal. For
            // example, O'Neil becomes contains(Documento,'O''Neil'), and a null filter gives
            // contains(Documento,'').
            var filter = $"contains(Documento,'{args.Filter?.Replace("'", "''")}')";
            // Requests at most five matching students.
            var response = await serviceEstudiantes.GetEstudiantesAsync(top: 5, filter: filter);
            // With a null or empty result, alumnos stays null and no suggestions appear.
            if (response != null && response.Value != null && response.Value.Count() > 0)
            {
                alumnos = response.Value.ToList();
            }

            loadingAlumnos = false;
            // Queues a re-render through the component's dispatcher so the new suggestions and the
            // loading flag show up.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Resets the plan lists before loading. When the selection is null or the student has no
        /// plans, loadingDestinos is left true, so the destination dropdown stays disabled until an
        /// origin plan is loaded.
        /// </summary>
        private async Task changeAlumno(object selected)
        {
            loadingOrigenes = true;
            planesOrigen = null;
            selectedIdPlanOrigen = null;
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            // A cast and not an "as" conversion, so any value that is not an AlumnoDTO throws
            // here.
            selectedAlumno = (AlumnoDTO)selected;
            if (selectedAlumno != null)
            {
                // Origin plans are looked up by the student's document number.
                var response = await service.GetAlumnoPlanesAsync(selectedAlumno.Numero_documento);
                if (response != null && response.Data != null)
                {
                    planesOrigen = response.Data;
                    if (planesOrigen != null && planesOrigen.Count > 0)
                    {
                        // Preselects the first origin plan and starts loading its destinations, so
                        // the user usually gets a complete selection after picking only a student.
                        selectedIdPlanOrigen = planesOrigen.First().Id;
                        changePlanOrigen();
                    }
                }
            }
            loadingOrigenes = false;

            StateHasChanged();
        }

        /// <summary>
        /// Reads the current student and origin id from the fields and fills the destination list
        /// from the plans the server reports as transferable.
        /// </summary>
        private async Task changePlanOrigen()
        {
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            var response = await service.GetPlanesTrasladablesAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen);
            if (response != null && response.Data != null)
            {
                planesDestino = response.Data;
                if (planesDestino != null && planesDestino.Count > 0)
                    selectedIdPlanDestino = planesDestino.First().Id;
            }
            loadingDestinos = false;

            StateHasChanged();
        }

        /// <summary>
        /// Dispara adaptación/réplica
        /// </summary>
        private async Task clickAdaptarReplicar()
        {
            accionIniciada = true;
            var confirma = await dialogService!.OpenAsync("Adaptar/Replicar",
                ds => dialogBuilder =>
                {
                    dialogBuilder.OpenElement(92, "div");
                    dialogBuilder.OpenElement(93, "p");
                    dialogBuilder.AddAttribute(94, "class", "mb-4");
                    // As in the form, the student name is HTML-encoded before it goes into the
                    // markup string.
                    dialogBuilder.AddContent(95, (MarkupString)Loc["Se va realizar el proceso adaptar/replicar. El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>.",
                                                                   System.Net.WebUtility.HtmlEncode(selectedAlumno!.NombreCompleto), selectedIdPlanDestino].ToString());
                    dialogBuilder.CloseElement();
                    dialogBuilder.OpenElement(97, "div");
                    dialogBuilder.AddAttribute(98, "class", "row");
                    dialogBuilder.OpenElement(99, "div");
                    dialogBuilder.AddAttribute(100, "class", "col");
                    dialogBuilder.OpenComponent<RadzenButton>(101);
                    dialogBuilder.AddAttribute(102, "Text", (string)Loc["Continuar"]);
                    dialogBuilder.AddAttribute(103, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                    dialogBuilder.AddAttribute(104, "Class", "mr-1");
                    dialogBuilder.CloseComponent();
                    dialogBuilder.OpenComponent<RadzenButton>(106);
                    dialogBuilder.AddAttribute(107, "Text", (string)Loc["Cancelar"]);
                    dialogBuilder.AddAttribute(108, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                    dialogBuilder.AddAttribute(109, "ButtonStyle", ButtonStyle.Secondary);
                    dialogBuilder.AddAttribute(110, "Class", "mr-1");
                    dialogBuilder.CloseComponent();
                    dialogBuilder.CloseElement();
                    dialogBuilder.CloseElement();
                    dialogBuilder.CloseElement();
                }
            );
            if (confirma is not null && (bool)confirma)
            {
                // The selection is checked again before the call; if anything is missing, only an
                // info notification is shown and no request is sent.
                if (selectedAlumno != null && !string.IsNullOrEmpty(selectedIdPlanOrigen) && !string.IsNullOrEmpty(selectedIdPlanDestino))
                {
                    var result = await service.AdaptacionReplicaAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen, selectedIdPlanDestino);
                    resultConsole?.Log("Iniciando réplica ...");

                    // Success needs both a successful response and a true Data value. In every
                    // other case a danger entry is logged with the same document number and plan
                    // ids, so the two outcomes can be compared in the console.
                    if (result.Ok && result.Data)
                    {
                        resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success,
                                                     $"Replica/Adaptación completada. " +
                                                     $"<ul>" +
                                                     $"<li>Numero documento: {selectedAlumno.Numero_documento}</li>" +
                                                     $"<li>Plan origen: {selectedIdPlanOrigen}</li>" +
                                                     $"<li>Plan destino: {selectedIdPlanDestino}</li>" +
                                                     $"</ul>");
                    }
                    else
                    {
                        resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al procesar réplica / adaptación. " +
                                                        $"<ul>" +
                                                        $"<li>Numero documento: {selectedAlumno.Numero_documento}</li>" +
                                                        $"<li>Plan origen: {selectedIdPlanOrigen}</li>" +
                                                        $"<li>Plan destino: {selectedIdPlanDestino}</li>" +
                                                        $"</ul>");
                    }
                }
                else
                {
                    notificationService.Notify(NotificationSeverity.Info,
                                                        $"Debes seleccionar un/a estudiante, un plan origen y otro destino para procesar la réplica/adaptación");
                }
            }

            // Runs on every path after the dialog, including a cancel, so the button always leaves
            // its busy state.
            accionIniciada = false;
            StateHasChanged();
        }
    }
}
