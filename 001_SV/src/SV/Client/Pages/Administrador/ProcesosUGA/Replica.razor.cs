/*
 * Page for the adaptation/replica process on a student's study plan, built by hand in
 * BuildRenderTree as a form column beside an event console. It works as a three-stage cascade:
 * typing in the autocomplete runs LoadAlumnos, choosing a student runs changeAlumno to load their
 * origin plans, and the chosen origin runs changePlanOrigen to load the destination plans that can
 * be transferred to. Each stage clears every stage below it and sets that stage's loading flag
 * before it calls the service, so dropdowns never show plans from an earlier choice.
 * clickAdaptarReplicar asks for confirmation in a dialog, calls the service with the three
 * selections and logs the outcome to the console.
 */
using System.Linq.Expressions;
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.SharedMain.Helpers;

namespace SV.Client.Pages.Administrador.ProcesosUGA
{
    public class Replica : ComponentBase
    {
        [Inject]
        private DialogService dialogService { get; set; } = default!;

        [Inject]
        private EstudiantesHttpService serviceEstudiantes { get; set; } = default!;

        [Inject]
        private ProcesosUGAHttpService service { get; set; } = default!;

        [Inject]
        private NotificationService notificationService { get; set; } = default!;

        /// <summary>
        /// Filled by the component reference capture in BuildConsola once the console has rendered,
        /// and null before that, so every Log call goes through ?. to do nothing in that case.
        /// </summary>
        Client.Shared.TALDALIOComponents.TALDALIOEventConsole? resultConsole;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;

        /// <summary>
        /// Stays null when a search finds nothing, which leaves the autocomplete without
        /// suggestions; loadingAlumnos feeds its IsLoading spinner.
        /// </summary>
        List<AlumnoDTO>? alumnos = null;
        AlumnoDTO? selectedAlumno = null;
        bool loadingAlumnos = false;

        /// <summary>
        /// The selection holds a plan Id, not a PlanDTO, because the dropdown's ValueProperty is
        /// "Id"; loadingOrigenes disables the dropdown while a request runs.
        /// </summary>
        List<PlanDTO>? planesOrigen = null;
        string? selectedIdPlanOrigen = null;
        bool loadingOrigenes = false;

        /// <summary>
        /// Filled only for the current origin plan; changing student or origin resets all three
        /// fields.
        /// </summary>
        List<PlanDTO>? planesDestino = null;
        string? selectedIdPlanDestino = null;
        bool loadingDestinos = false;

        /// <summary>
        /// True from the click on Adaptar/Replicar until the dialog and any service call have
        /// finished, and shown through the button's IsBusy.
        /// </summary>
        bool accionIniciada = false;

        /// <summary>
        /// Lays out a card holding one row with two columns of size 6: the form on the left and the
        /// console on the right. Sequence numbers are fixed literals, one per call site, so the
        /// renderer can match frames between renders; the form uses 8 to 83 and the console 88 to
        /// 91, ranges that do not overlap with these.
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
                    // The method group is cast to RenderFragment, so BuildFormulario runs again on
                    // every render of the column and reads the fields as they are at that moment.
                    rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)BuildFormulario);
                    rowBuilder.CloseComponent();

                    rowBuilder.OpenComponent<TALDALIOColumn>(85);
                    rowBuilder.AddAttribute(86, "Size", (int?)6);
                    rowBuilder.AddAttribute(87, "ChildContent", (RenderFragment)BuildConsola);
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void BuildFormulario(RenderTreeBuilder builder)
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
            // The localized format string carries <b> markup and is rendered as MarkupString, so
            // the student name and plan id are HTML-encoded before they are inserted. A null name
            // or id encodes to null, and that placeholder comes out empty.
            builder.AddContent(18, (MarkupString)Loc["El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>. ¿deseas continuar?",
                WebUtility.HtmlEncode(selectedAlumno?.NombreCompleto), WebUtility.HtmlEncode(selectedIdPlanDestino)].ToString());
            builder.CloseElement();
            builder.CloseElement();

            // LoadData fires as the user types and runs LoadAlumnos, Change runs changeAlumno, and
            // TextProperty makes the input show the student's Documento.
            builder.OpenComponent<TALDALIOAutocomplete<AlumnoDTO>>(20);
            builder.AddAttribute(21, "Data", alumnos);
            builder.AddAttribute(22, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadAlumnos));
            builder.AddAttribute(23, "Change", EventCallback.Factory.Create<object>(this, changeAlumno));
            builder.AddAttribute(24, "TextProperty", "Documento");
            builder.AddAttribute(25, "IsLoading", loadingAlumnos);
            builder.AddAttribute(26, "Value", selectedAlumno);
            // Keeps selectedAlumno in step with the control; changeAlumno sets the same field
            // again from the Change argument.
            builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<AlumnoDTO>(this, value => { selectedAlumno = value; }));
            // The template shows the item passed in as context.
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

            // The origin dropdown has a Change handler that reloads destinations, unlike the
            // destination dropdown, since nothing else depends on the destination.
            builder.OpenComponent<RadzenDropDown<string>>(41);
            builder.AddAttribute(42, "Placeholder", (string)Loc["Selecciona el plan origen"]);
            builder.AddAttribute(43, "Data", planesOrigen);
            builder.AddAttribute(44, "Change", EventCallback.Factory.Create<object>(this, changePlanOrigen));
            builder.AddAttribute(45, "Disabled", loadingOrigenes);
            builder.AddAttribute(46, "TextProperty", "Descripcion");
            builder.AddAttribute(47, "ValueProperty", "Id");
            builder.AddAttribute(48, "Value", (object?)selectedIdPlanOrigen);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedIdPlanOrigen = value; }));
            // Gives the component the bound field as an expression, alongside the Value and
            // ValueChanged pair.
            builder.AddAttribute(50, "ValueExpression", (Expression<Func<string?>>)(() => selectedIdPlanOrigen));
            // Items reach the template as object and are cast to PlanDTO, so each shows "Id -
            // Descripcion"; an item that is not a PlanDTO shows only " - ".
            builder.AddAttribute(51, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                templateBuilder.AddContent(52, (context as PlanDTO)?.Id);
                templateBuilder.AddContent(53, " - ");
                templateBuilder.AddContent(54, (context as PlanDTO)?.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenHeading>(56);
            builder.AddAttribute(57, "Size", "H3");
            builder.AddAttribute(58, "Text", (string)Loc["Plan Destino"]);
            builder.AddAttribute(59, "class", "mt-3");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDropDown<string>>(61);
            builder.AddAttribute(62, "Placeholder", (string)Loc["Selecciona plan destino"]);
            builder.AddAttribute(63, "Data", planesDestino);
            builder.AddAttribute(64, "Disabled", loadingDestinos);
            builder.AddAttribute(65, "TextProperty", "Descripcion");
            builder.AddAttribute(66, "ValueProperty", "Id");
            builder.AddAttribute(67, "Value", (object?)selectedIdPlanDestino);
            builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedIdPlanDestino = value; }));
            builder.AddAttribute(69, "ValueExpression", (Expression<Func<string?>>)(() => selectedIdPlanDestino));
            builder.AddAttribute(70, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                templateBuilder.AddContent(71, (context as PlanDTO)?.Id);
                templateBuilder.AddContent(72, " - ");
                templateBuilder.AddContent(73, (context as PlanDTO)?.Descripcion);
            }));
            builder.CloseComponent();

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "d-flex justify-content-end mt-3");
            builder.OpenComponent<RadzenButton>(77);
            builder.AddAttribute(78, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickAdaptarReplicar));
            builder.AddAttribute(79, "Text", (string)Loc["Adaptar/Replicar"]);
            builder.AddAttribute(80, "ButtonStyle", ButtonStyle.Primary);
            // Enabled only when both plan ids are non-empty; the student is not checked here but
            // is checked again in clickAdaptarReplicar after confirmation.
            builder.AddAttribute(81, "Disabled", string.IsNullOrEmpty(selectedIdPlanOrigen) || string.IsNullOrEmpty(selectedIdPlanDestino));
            builder.AddAttribute(82, "IsBusy", accionIniciada);
            builder.AddAttribute(83, "BusyText", "Adaptar/Replicar");
            builder.CloseComponent();
            builder.CloseElement();
        }

        void BuildConsola(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TALDALIOEventConsole>(88);
            builder.AddAttribute(89, "Id", "procesosuga_replica");
            builder.AddAttribute(90, "Title", (string)Loc["Procesado"]);
            // Captures the rendered console instance so clickAdaptarReplicar can write log entries
            // into it.
            builder.AddComponentReferenceCapture(91, value => resultConsole = (TALDALIOEventConsole)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// A new search makes every earlier choice stale, so students, origin plans and destination
        /// plans are all cleared and marked loading before the request.
        /// </summary>
        async Task LoadAlumnos(LoadDataArgs args)
        {
            loadingAlumnos = true;
            alumnos = null;

            loadingOrigenes = true;
            planesOrigen = null;
            selectedIdPlanOrigen = null;

            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            // Builds a contains filter on Documento with single quotes doubled, so typing O'Neil
            // gives contains(Documento,'O''Neil') and the quote cannot end the literal early.
            string filtro = "contains(Documento,'" + args.Filter?.Replace("'", "''") + "')";

            var res = await serviceEstudiantes.GetEstudiantesAsync(filtro, 5);

            // alumnos is set only when the response has at least one student; otherwise it stays
            // null from the reset above.
            if (res != null)
            {
                if (res?.Value != null && res.Value.Count() > 0)
                {
                    alumnos = res.Value.ToList();
                }
            }
            loadingAlumnos = false;
            // Schedules the re-render through the component's dispatcher without awaiting it.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears the origin and destination stages first, so both dropdowns are empty and disabled
        /// while the student's plans load.
        /// </summary>
        async Task changeAlumno(object selected)
        {
            loadingOrigenes = true;
            planesOrigen = null;
            selectedIdPlanOrigen = null;

            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            // A null selection casts to null and skips the lookup, leaving both plan lists empty;
            // any object that is not an AlumnoDTO throws InvalidCastException.
            selectedAlumno = (AlumnoDTO)selected;

            if (selectedAlumno != null)
            {
                // Plans are looked up by the student's Numero_documento, not by the Documento
                // shown in the autocomplete.
                var res = await service.GetAlumnoPlanesAsync(selectedAlumno.Numero_documento);
                if (res != null && res.Data != null)
                {
                    planesOrigen = res.Data;
                    if (planesOrigen != null && planesOrigen.Count > 0)
                    {
                        // Preselects the first origin plan and starts loading its destinations.
                        // changePlanOrigen is not awaited, so this method goes on to re-render the
                        // origin stage while destinations may still be loading; changePlanOrigen
                        // re-renders its own stage when done.
                        selectedIdPlanOrigen = planesOrigen.First().Id;
                        changePlanOrigen();
                    }
                }
            }
            loadingOrigenes = false;
            StateHasChanged();
        }

        /// <summary>
        /// Asks the service for the destination plans of the current student and origin plan id,
        /// then preselects the first one so the button can be enabled at once.
        /// </summary>
        async Task changePlanOrigen()
        {
            loadingDestinos = true;
            planesDestino = null;
            selectedIdPlanDestino = null;

            var res = await service.GetPlanesTrasladablesAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen);
            if (res != null && res.Data != null)
            {
                planesDestino = res.Data;
                if (planesDestino != null && planesDestino.Count > 0)
                {
                    selectedIdPlanDestino = planesDestino.First().Id;
                }
            }

            // The flag is cleared even when the response has no data, which leaves the destination
            // dropdown enabled but empty.
            loadingDestinos = false;
            StateHasChanged();
        }

        /// <summary>
        /// Marks the action busy, then opens a modal whose two buttons close it with true or false.
        /// The result comes back as dynamic, and only a boolean true goes on to the service call.
        /// </summary>
        async Task clickAdaptarReplicar()
        {
            accionIniciada = true;

            // The dialog content has its own sequence numbers, 92 to 110, and repeats the
            // HTML-encoded student name and destination plan inside a localized markup string.
            dynamic resultado = await dialogService.OpenAsync("Adaptar/Replicar", ds => dialogBuilder =>
            {
                dialogBuilder.OpenElement(92, "div");
                dialogBuilder.OpenElement(93, "p");
                dialogBuilder.AddAttribute(94, "class", "mb-4");
                dialogBuilder.AddContent(95, (MarkupString)Loc["Se va realizar el proceso adaptar/replicar. El/la estudiante <b>{0}</b> quedará asociado al plan <b>{1}</b>.",
                    WebUtility.HtmlEncode(selectedAlumno.NombreCompleto), WebUtility.HtmlEncode(selectedIdPlanDestino)].ToString());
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
            });

            // A result that is not a bool, such as null from a dialog closed another way, fails
            // the pattern and counts as a cancel.
            if (resultado is bool confirmado && confirmado)
            {
                // All three selections are checked again after confirmation, because the button
                // itself only requires the two plan ids.
                if (selectedAlumno != null && !string.IsNullOrEmpty(selectedIdPlanOrigen) && !string.IsNullOrEmpty(selectedIdPlanDestino))
                {
                    var res = await service.AdaptacionReplicaAsync(selectedAlumno.Numero_documento, selectedIdPlanOrigen, selectedIdPlanDestino);
                    resultConsole?.Log("Iniciando réplica ...");

                    // Success needs both the response's Ok flag and a true Data value; any other
                    // combination logs the danger entry. Values are HTML-encoded because the
                    // message holds a <ul> list rendered as markup.
                    if (res.Ok && res.Data)
                        resultConsole?.Log(Client.Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, $"Replica/Adaptación completada. <ul><li>Numero documento: {WebUtility.HtmlEncode(selectedAlumno.Numero_documento)}</li><li>Plan origen: {WebUtility.HtmlEncode(selectedIdPlanOrigen)}</li><li>Plan destino: {WebUtility.HtmlEncode(selectedIdPlanDestino)}</li></ul>");
                    else
                        resultConsole?.Log(Client.Shared.TALDALIOComponents.TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al procesar réplica / adaptación. <ul><li>Numero documento: {WebUtility.HtmlEncode(selectedAlumno.Numero_documento)}</li><li>Plan origen: {WebUtility.HtmlEncode(selectedIdPlanOrigen)}</li><li>Plan destino: {WebUtility.HtmlEncode(selectedIdPlanDestino)}</li></ul>");
                }
                else
                {
                    // Shown for 3000 milliseconds when the user confirmed without a complete
                    // selection.
                    notificationService.Notify(NotificationSeverity.Info, "Debes seleccionar un/a estudiante, un plan origen y otro destino para procesar la réplica/adaptación", "", 3000);
                }
            }
            // Runs after a cancel as well as after a completed call, so the button always leaves
            // the busy state once the method finishes normally.
            accionIniciada = false;
            StateHasChanged();
        }
    }
}
