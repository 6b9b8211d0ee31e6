/*
 * Renders a dialog form where the user picks a subject's pending groups and turns them into one
 * Campus Virtual course. OnInitializedAsync seeds the form model from the Asignatura parameter and
 * the current user. BuildRenderTree binds a checkbox list over Asignatura.Grupos to the model's
 * group-code list, and shows the course-name fields once at least one group is ticked. Expanding a
 * group lazily loads its responsible teachers through CargarResponsables. Submitting runs
 * OnSaveAsync, which asks for confirmation, posts the model, and on success moves the chosen
 * groups out of Asignatura.Grupos into a new entry in Asignatura.Cursos before closing the dialog
 * with that same mutated Asignatura.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.CampuweldaFen;
using System.Linq.Expressions;
using System.Text.Json;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.PDI.CVAsignaturas
{
    /// <summary>
    /// Builds its render tree by hand; its state is the datos model, the guardando flag, the
    /// captured form reference and the Asignatura parameter, which is changed in place rather than
    /// copied.
    /// </summary>
    public class CVVirtualizarComponent : ComponentBase
    {
        /// <summary>
        /// Passed as the first argument to all three service calls below (responsables, post and
        /// re-query).
        /// </summary>
        [Parameter] public string CursoActivo { get; set; }
        /// <summary>
        /// Must be set before initialization, since OnInitializedAsync reads it directly. A
        /// successful save removes groups from its Grupos and appends to its Cursos. A failed save
        /// may replace it with a freshly fetched copy.
        /// </summary>
        [Parameter] public CVAsignaturaDTO Asignatura { get; set; }

        [Inject] private IStringLocalizer<App> Loc { get; set; }
        /// <summary>
        /// CurrentUsuario supplies usuario, lower-cased into the model, and idg_riu, sent with
        /// every service request.
        /// </summary>
        [Inject] private StateContainerService currentState { get; set; }
        [Inject] private ProfesoresHttpService service { get; set; }
        [Inject] private DialogService dialogService { get; set; }
        [Inject] private NotificationService notificationService { get; set; }

        List<CVGrupoDTO> gruposSeleccionados;
        IEnumerable<string> selected;

        /// <summary>
        /// Form model created once at initialization. At submit, OnSaveAsync reads the selected
        /// group codes and the course name from the model it receives.
        /// </summary>
        CVNuevoCursoDTO datos;
        /// <summary>
        /// Runs once per component instance, so a later replacement of Asignatura does not reseed
        /// datos. The course name defaults to the subject name, so the name field shows it
        /// prefilled when it first appears. Nothing here is awaited, so the method completes
        /// synchronously.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            datos = new()
            {
                codigoasignatura = Asignatura.codigoAsignatura,
                nombreasignatura = Asignatura.nombreAsignatura,
                nombrecurso = Asignatura.nombreAsignatura,
                codigocentro = Asignatura.codigoCentro,
                usuario = currentState.CurrentUsuario.usuario.ToLower()
            };
        }

        /// <summary>
        /// Called from each group's OnExpand. It fetches only while Responsables is null or empty,
        /// so a loaded list is reused on later expands. A failed call leaves an empty list, which
        /// is fetched again on the next expand. The OnExpand lambda returns void, so the event
        /// callback cannot wait for this work to finish.
        /// </summary>
        private async void CargarResponsables(CVGrupoDTO grupo)
        {
            if (grupo.Responsables == null || grupo.Responsables.Count == 0)
            {
                var resultResponsables = await service.GetCVAsignaturaGrupoResponsablesAsync(CursoActivo, currentState.CurrentUsuario.idg_riu, Asignatura.codigoAsignatura, grupo.codigoGrupoActividad);
                if (resultResponsables.Ok)
                    grupo.Responsables = resultResponsables.Data;
                // Guarantees a non-null list for CVListaProfesoresComponent, even when the request
                // fails or returns no data.
                if (grupo.Responsables == null)
                    grupo.Responsables = new List<ProfesorDTO>();
                // Needed because the render triggered by the event callback happens before the
                // awaited request completes; without this the loaded teachers would not appear
                // until some other render.
                StateHasChanged();
            }
        }

        /// <summary>
        /// True while a save is in progress. It is bound to the form's Disabled parameter and the
        /// submit button's IsBusy, so the user cannot resubmit during the request.
        /// </summary>
        private bool guardando = false;

        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree, so it is null before the
        /// first render. Its only use is RefreshModel after Asignatura is replaced.
        /// </summary>
        private GAPForm<CVNuevoCursoDTO> form;
        /// <summary>
        /// Submit handler: builds a confirmation text, waits for the dialog, posts the model if
        /// confirmed, then either moves the groups locally or reports an error and re-checks the
        /// server state. Cancelling the dialog skips straight to clearing guardando.
        /// </summary>
        private async Task OnSaveAsync(CVNuevoCursoDTO item)
        {
            guardando = true;
            // Filters Asignatura.Grupos by the selected codes, so the list follows the order of
            // Grupos, not the order of selection. For example, with groups A (id 1) and B (id 2)
            // and selection ["B"], the result is one item "(2) " followed by B's name.
            string lisGrupos = string.Join("", Asignatura.Grupos
                .Where(g => item.listagruposavirtualizar.Contains(g.codigoGrupoActividad))
                .Select(g => $"<li>({g.idGrupoActividad}) {g.nombreGrupoActividad}</li>"));
            // Raw interpolated string; the subject name, course name and group list are inserted
            // into the HTML shown by the confirmation dialog.
            string texto = $"""
                <p>Te dispones a virtualizar los grupos de la asignatura <b>{item.nombreasignatura}</b>, en un curso con el nombre <b>{item.nombrecurso}</b>:</p>
                <ul>{lisGrupos}</ul> 
                <p>Este proceso <b>no se puede deshacer</b>.</p>
                """;

            // Parameters are matched to the confirm component by name as strings. The awaited
            // result decides whether anything is sent.
            var aceptado = await dialogService.OpenAsync<TALDALIOConfirm>($"Virtualizar grupos",
                new Dictionary<string, object>(){
                { "OkText", "Aceptar" },
                { "CancelText", "Cancelar" },
                { "Text", texto},
                { "ShowConfirmText", false },
                { "ShowConfirmCheck", true},
                { "Title",  $"Virtualizar Grupos de la asignatura {item.nombreasignatura}"}
                },
                new DialogOptions() { Width = "720px", Height = "500px", Resizable = true, Draggable = true });

            // Only a boolean true result with at least one selected code leads to the request. Any
            // other result, or an empty selection, falls through to resetting guardando.
            if (aceptado != null && aceptado is bool && (bool)aceptado && item != null && item.listagruposavirtualizar != null && item.listagruposavirtualizar.Count > 0)
            {
                // On a successful response, the result data describe the created course and are
                // copied below.
                var result = await service.PostCursoCVAsync(CursoActivo, item, currentState.CurrentUsuario.idg_riu);
                if (result != null && result.Ok)
                {
                    //Movemos los grupos del visual al curso creado
                    CVCursoDTO nuevoCurso = new()
                    {
                        codigoAsignatura = result.Data.codigoAsignatura,
                        cursoAcademico = result.Data.cursoAcademico,
                        idCursoMoodle = result.Data.idCursoMoodle,
                        usuario = result.Data.usuario,
                        nombreCursoMoodle = result.Data.nombreCursoMoodle,
                        idNumberMoodle = result.Data.idNumberMoodle,
                        teams = result.Data.teams,
                        url = result.Data.url,
                        Grupos = new()
                    };
                    
                    // FindIndex is recomputed for every code, so removing inside the loop never
                    // uses a stale index. A code with no matching group (index -1) is skipped. A
                    // repeated code finds nothing the second time because its group was already
                    // removed. Example: pending [A, B, C] with selection [C, A] moves C, then A,
                    // leaving [B].
                    item.listagruposavirtualizar.ForEach(cod =>
                    {
                        var index = Asignatura.Grupos.FindIndex(g => g.codigoGrupoActividad == cod);
                        if (index > -1)
                        {
                            var grupo = Asignatura.Grupos[index];                            
                            // The moved group carries the new course's Moodle identifiers, name
                            // and url, so it shows the same course data as its parent entry.
                            grupo.idNumberMoodle = nuevoCurso.idNumberMoodle;
                            grupo.idCursoMoodle = nuevoCurso.idCursoMoodle;
                            grupo.nombreCursoMoodle = nuevoCurso.nombreCursoMoodle;
                            grupo.urlCursoMoodle = nuevoCurso.url;

                            if (nuevoCurso.Grupos == null) nuevoCurso.Grupos = new();
                            nuevoCurso.Grupos.Add(grupo);
                            Asignatura.Grupos.RemoveAt(index);
                        }
                    });
                    // The caller sees the new course in Cursos and the groups gone from Grupos
                    // without reloading.
                    Asignatura.Cursos.Add(nuevoCurso);

                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
                    // Closes the dialog and returns the mutated Asignatura as its result.
                    dialogService.Close(Asignatura);
                }
                else
                {
                    // The error notice is shown first; the re-query below may still find that the
                    // course was created.
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = $"Error al guardar datos" });

                    //Comprobar que ha tenido exito la peticion, comparandolo con la realizada por el componente padre y, si es asi, actualizarlo
                    var queryAsignatura = await service.GetCVAsignaturaAsync(CursoActivo, currentState.CurrentUsuario.idg_riu, Asignatura.codigoAsignatura);

                    // A difference in course count between the server copy and the local copy is
                    // taken as the sign that the post did create a course. For example, 1 local
                    // course against 2 on the server replaces Asignatura; equal counts leave
                    // everything as it was.
                    if (queryAsignatura != null && queryAsignatura.Ok && queryAsignatura.Data != null && queryAsignatura.Data.Cursos.Count != Asignatura.Cursos.Count)
                    {
                        Asignatura = queryAsignatura.Data;
                        // Asks the form to pick up the new data; the null-conditional covers the
                        // case where no render has captured the reference yet.
                        form?.RefreshModel();
                    }
                }
               
            }
            // Runs after every outcome of the confirmation, accepted or not, re-enabling the form
            // and the button. The explicit render refreshes the Disabled and IsBusy bindings.
            guardando = false;
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match frames between
        /// renders. They must stay constant and must not be generated inside loops or conditions.
        /// Nested RenderFragment lambdas each receive their own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPForm<CVNuevoCursoDTO>>(0);
            builder.AddComponentParameter(1, "Model", datos);
            // Form submission is routed to OnSaveAsync with the form's model as the item.
            builder.AddComponentParameter(2, "OnValidSubmitClick", EventCallback.Factory.Create<CVNuevoCursoDTO>(this, new Func<CVNuevoCursoDTO, Task>(OnSaveAsync)));
            // The built-in save button is hidden; the Submit-type button added in
            // ExtraButtonsPanel takes its place.
            builder.AddComponentParameter(3, "ShowSaveButton", false);
            // Closing without saving still returns Asignatura as the dialog result, in whatever
            // state it is in.
            builder.AddComponentParameter(4, "OnCloseClick", EventCallback.Factory.Create(this, () => dialogService.Close(Asignatura)));
            builder.AddComponentParameter(5, "ShowEditButton", false);
            builder.AddComponentParameter(6, "ShowDeleteButton", false);
            builder.AddComponentParameter(7, "Mode", FormMode.Insert);
            builder.AddComponentParameter(8, "ButtonsPosition", FormPosition.Top);
            builder.AddComponentParameter(9, "ShowWrapper", false);
            builder.AddComponentParameter(10, "ButtonsPanelTopClass", "sticky-top");
            builder.AddComponentParameter(11, "Disabled", guardando);
            // Single submit button; while guardando is true it shows the localized busy text.
            builder.AddAttribute(12, "ExtraButtonsPanel", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(13);
                buttons.AddComponentParameter(14, "ButtonType", ButtonType.Submit);
                buttons.AddComponentParameter(15, "ButtonStyle", ButtonStyle.Primary);
                buttons.AddComponentParameter(16, "Text", (string)Loc["Virtualizar"]);
                buttons.AddComponentParameter(17, "BusyText", (string)Loc["... procesando"]);
                buttons.AddComponentParameter(18, "IsBusy", guardando);
                buttons.CloseComponent();
            }));
            // The template's context is the form's model; all bindings below read from and write
            // into it.
            builder.AddAttribute(19, "ChildContent", (RenderFragment<CVNuevoCursoDTO>)(context => content =>
            {
                content.OpenElement(20, "div");
                content.AddAttribute(21, "class", "container-fluid p-3");

                content.OpenComponent<TALDALIOHelpBox>(22);
                content.AddComponentParameter(23, "ShowSwitch", true);
                content.AddAttribute(24, "ChildContent", (RenderFragment)(help =>
                {
                    help.AddMarkupContent(25, "<div class=\"alert alert-info\"><h3>Virtualizar Grupos</h3>\r\n                    <p>Seleccione todos los grupos que quiera virtualizar dentro de un curso de Campus Virtual. Una vez seleccionados, se mostrará un campo para indicar el nombre del curso, revíselo y modfíque si lo considera necesario.</p>\r\n                    <p><b>Una vez haya virtualizado</b> uno o mas grupos de una asignatura, no se podrá modificar ni el nombre del curso ni los grupos incluidos.</p>\r\n                    <p>Esta operación <b>no se puede deshacer</b>, una vez hayas virtualizado los grupos, cualquier cambio se debe <b>solicitar por CAU</b></p></div>");
                }));
                content.CloseComponent();

                content.OpenElement(27, "h3");
                content.AddContent(28, (string)Loc["Grupos pendientes de virtualizar"]);
                content.CloseElement();

                content.OpenComponent<RadzenCard>(30);
                content.AddComponentParameter(31, "class", "mb-3");
                content.AddAttribute(32, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<TALDALIOHelpBox>(33);
                    card.AddAttribute(34, "ChildContent", (RenderFragment)(help =>
                    {
                        help.AddMarkupContent(35, "<div class=\"alert alert-info\">\r\n                        Los <b>grupos pendientes de virtualizar</b> son aquellos, de la asignatura seleccionada, que todavía no se han incluido en un curso.\r\n                    </div>");
                    }));
                    card.CloseComponent();

                    // The checkbox list only renders when pending groups remain; after a
                    // successful save, moved groups drop out of Grupos and out of this list.
                    if (Asignatura?.Grupos != null && Asignatura.Grupos.Count > 0)
                    {
                        card.OpenComponent<TALDALIORow>(36);
                        card.AddAttribute(37, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<TALDALIOColumn>(38);
                            row.AddAttribute(39, "ChildContent", (RenderFragment)(column =>
                            {
                                // Options come from Asignatura.Grupos; text and value are picked
                                // by property name as strings, so the value is a list of
                                // codigoGrupoActividad codes. ValueChanged replaces the model's
                                // list, which triggers the re-render that shows the course-name
                                // section.
                                column.OpenComponent<TALDALIOCheckboxList<string, CVGrupoDTO>>(40);
                                column.AddComponentParameter(41, "Options", (IEnumerable<CVGrupoDTO>)Asignatura.Grupos);
                                column.AddComponentParameter(42, "Switch", false);
                                column.AddComponentParameter(43, "TextProperty", "nombreGrupoActividad");
                                column.AddComponentParameter(44, "ValueProperty", "codigoGrupoActividad");
                                column.AddComponentParameter(45, "Label", "");
                                column.AddComponentParameter(46, "LabelClass", "");
                                column.AddComponentParameter(47, "Value", context.listagruposavirtualizar);
                                column.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => context.listagruposavirtualizar = value));
                                column.AddComponentParameter(49, "ValueExpression", (Expression<Func<List<string>>>)(() => context.listagruposavirtualizar));
                                // Each option renders as a collapsed section titled "(id) name".
                                // Expanding it triggers CargarResponsables for that group. The
                                // child list receives grp.Responsables, which stays null until the
                                // first load completes.
                                column.AddAttribute(50, "TextTemplate", (RenderFragment<CVGrupoDTO>)(grp => template =>
                                {
                                    template.OpenComponent<TALDALIOCollapse>(51);
                                    template.AddComponentParameter(52, "Title", "(" + grp.idGrupoActividad + ") " + grp.nombreGrupoActividad);
                                    template.AddComponentParameter(53, "TitleClass", "font-weight-bold");
                                    template.AddComponentParameter(54, "Collapsed", true);
                                    template.AddComponentParameter(55, "ContentClass", "p-2");
                                    template.AddComponentParameter(56, "OnExpand", EventCallback.Factory.Create(this, () => CargarResponsables(grp)));
                                    template.AddAttribute(57, "ChildContent", (RenderFragment)(collapse =>
                                    {
                                        collapse.OpenComponent<CVListaProfesoresComponent>(58);
                                        collapse.AddComponentParameter(59, "Titulo", (string)Loc["Responsables"]);
                                        collapse.AddComponentParameter(60, "Profesores", grp?.Responsables);
                                        collapse.CloseComponent();
                                    }));
                                    template.CloseComponent();
                                }));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        card.CloseComponent();
                    }
                }));
                content.CloseComponent();

                // The course-name and read-only subject and centre fields appear only when at
                // least one code is selected; an empty or null selection hides the whole section.
                if (context.listagruposavirtualizar != null && context.listagruposavirtualizar.Count > 0)
                {
                    content.OpenElement(61, "h3");
                    content.AddContent(62, (string)Loc["Nombre del curso en Campus Virtual"]);
                    content.CloseElement();

                    content.OpenComponent<RadzenCard>(64);
                    content.AddComponentParameter(65, "class", "mb-3");
                    content.AddAttribute(66, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<TALDALIORow>(67);
                        card.AddAttribute(68, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<TALDALIOColumn>(69);
                            row.AddAttribute(70, "ChildContent", (RenderFragment)(column =>
                            {
                                // The only editable field in this section; it writes the course
                                // name sent by OnSaveAsync.
                                column.OpenComponent<TALDALIOFormField<string>>(71);
                                column.AddComponentParameter(72, "Id", "txt_asignatura");
                                column.AddComponentParameter(73, "Label", (string)Loc["Nombre del curso"]);
                                column.AddComponentParameter(74, "LabelClass", "");
                                column.AddComponentParameter(75, "Value", context.nombrecurso);
                                column.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.nombrecurso = value));
                                column.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => context.nombrecurso));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        card.CloseComponent();

                        card.OpenComponent<TALDALIORow>(79);
                        card.AddAttribute(80, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<TALDALIOColumn>(81);
                            row.AddComponentParameter(82, "Size", (int?)3);
                            row.AddAttribute(83, "ChildContent", (RenderFragment)(column =>
                            {
                                // Displayed in read-only mode; the value, callback and expression
                                // are supplied so the element is bound like the other form fields.
                                column.OpenComponent<GAPFormElement<string>>(84);
                                column.AddComponentParameter(85, "Id", "txt_codasignatura");
                                column.AddComponentParameter(86, "Label", (string)Loc["Cod. Asignatura"]);
                                column.AddComponentParameter(87, "Mode", FormMode.ReadOnly);
                                column.AddComponentParameter(88, "Value", context.codigoasignatura);
                                column.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.codigoasignatura = value));
                                column.AddComponentParameter(90, "ValueExpression", (Expression<Func<string>>)(() => context.codigoasignatura));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();

                            row.OpenComponent<TALDALIOColumn>(92);
                            row.AddComponentParameter(93, "Size", (int?)9);
                            row.AddAttribute(94, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<GAPFormElement<string>>(95);
                                column.AddComponentParameter(96, "Id", "txt_asignatura");
                                column.AddComponentParameter(97, "Label", (string)Loc["Asignatura"]);
                                column.AddComponentParameter(98, "Mode", FormMode.ReadOnly);
                                column.AddComponentParameter(99, "Value", context.nombreasignatura);
                                column.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.nombreasignatura = value));
                                column.AddComponentParameter(101, "ValueExpression", (Expression<Func<string>>)(() => context.nombreasignatura));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        card.CloseComponent();

                        card.OpenComponent<TALDALIORow>(103);
                        card.AddAttribute(104, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<TALDALIOColumn>(105);
                            row.AddComponentParameter(106, "Size", (int?)3);
                            row.AddAttribute(107, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<GAPFormElement<string>>(108);
                                column.AddComponentParameter(109, "Id", "txt_codcentro");
                                column.AddComponentParameter(110, "Label", (string)Loc["Cod. Centro"]);
                                column.AddComponentParameter(111, "Mode", FormMode.ReadOnly);
                                column.AddComponentParameter(112, "Value", context.codigocentro);
                                column.AddComponentParameter(113, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.codigocentro = value));
                                column.AddComponentParameter(114, "ValueExpression", (Expression<Func<string>>)(() => context.codigocentro));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();

                            row.OpenComponent<TALDALIOColumn>(116);
                            row.AddComponentParameter(117, "Size", (int?)9);
                            row.AddAttribute(118, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<GAPFormElement<string>>(119);
                                column.AddComponentParameter(120, "Id", "txt_nombrecentro");
                                column.AddComponentParameter(121, "Label", (string)Loc["Centro"]);
                                column.AddComponentParameter(122, "Mode", FormMode.ReadOnly);
                                // The centre name is read from Asignatura rather than the model,
                                // and its callback writes back to Asignatura.
                                column.AddComponentParameter(123, "Value", Asignatura.nombreCentro);
                                column.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Asignatura.nombreCentro = value));
                                column.AddComponentParameter(125, "ValueExpression", (Expression<Func<string>>)(() => Asignatura.nombreCentro));
                                column.CloseComponent();
                            }));
                            row.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    content.CloseComponent();
                }

                content.CloseElement();
            }));
            // Stores the GAPForm instance after it renders, for the RefreshModel call in
            // OnSaveAsync's failure path.
            builder.AddComponentReferenceCapture(126, value => form = (GAPForm<CVNuevoCursoDTO>)value);
            builder.CloseComponent();
        }
    }
}
