/*
 * Renders the body of a dialog for one subject (CVAsignaturaDTO). It builds the render tree by
 * hand with RenderTreeBuilder, with no Razor markup. It shows the subject's groups that are not
 * yet in a Campus Virtual course, and the courses that its other groups already belong to. If the
 * caller passes no Asignatura, OnInitializedAsync fetches it by CodigoAsignatura, and
 * LoadingComponent shows until the data arrives. The Virtualizar button opens
 * CVVirtualizarComponent and reloads the subject when that dialog returns one. Each course's
 * Solicitar Teams button asks for confirmation, then sends a request through
 * ProfesoresHttpService. Expanding a group row loads its managers, and the shared procesando flag
 * drives the busy state of both action buttons.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.CampuweldaFen;

namespace SV.Client.Pages.PDI.CVAsignaturas
{
    public class CVAsignaturaComponent : ComponentBase
    {
        private bool isLoading;
        /// <summary>
        /// Read only when Asignatura is null at initialization; it is the subject code passed to
        /// the service to fetch the subject.
        /// </summary>
        [Parameter]
        public string CodigoAsignatura { get; set; }
        /// <summary>
        /// When the caller supplies this, no fetch happens. When it is null, the component shows
        /// LoadingComponent until CargarAsignatura sets it. It is also the value Cerrar returns to
        /// whoever opened the dialog.
        /// </summary>
        [Parameter]
        public CVAsignaturaDTO Asignatura { get; set; }
        /// <summary>
        /// Sent with every service call and passed to the child components, so loading,
        /// virtualizing and Teams requests all use the same course value.
        /// </summary>
        [Parameter]
        public string CursoActivo { get; set; }

        /// <summary>
        /// Inserted raw through AddMarkupContent, so it must stay valid HTML. Unlike the headings,
        /// it is not passed through Loc.
        /// </summary>
        private const string AyudaVirtualizarGrupos =
            "<div class=\"alert alert-info\"><h3>Virtualizar grupos</h3>\r\n" +
            "            <p>Al virtualizar grupos se crea un curso en Campus Virtual. Este curso incluirá todos los grupos seleccionados.</p>\r\n" +
            "            <p>El botón <b>Virtualizar</b> se activa cuando hay grupos pendientes de virtualizar. Esta operación <b>NO se puede deshacer</b>, en caso de querer deshacerla tendrá que poner un CAU para solicitar dicha acción.</p>\r\n" +
            "            <p><b>Una vez haya virtualizado</b> uno o mas grupos de una asignatura podrá <b>solicitar la creación de un espacio Teams</b> para dicho curso. Excepto si se trata de un Curso Web.</p></div>";

        /// <summary>
        /// Sequence numbers are literal and rise within each builder, so Blazor's diff can match
        /// frames between renders. When adding or moving frames, keep one fixed number per source
        /// location instead of computing numbers at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex justify-content-between mt-2");
            builder.OpenComponent<RadzenButton>(4);
            builder.AddComponentParameter(5, "Text", Loc["Cerrar"].Value);
            builder.AddComponentParameter(6, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Cerrar));
            builder.CloseComponent();
            builder.OpenComponent<TALDALIOHelpBox>(9);
            builder.AddComponentParameter(10, "ShowSwitch", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<TALDALIOHelpBox>(11);
            builder.AddComponentParameter(12, "class", "mt-3");
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(ayuda => ayuda.AddMarkupContent(14, AyudaVirtualizarGrupos)));
            builder.CloseComponent();

            // A null Asignatura is the loading state. It holds during the first fetch and during
            // any reload, because CargarAsignatura clears the field before it awaits the service.
            if (Asignatura == null)
            {
                builder.OpenComponent<LoadingComponent>(15);
                builder.CloseComponent();
            }
            else
            {
                // The pending card appears only if at least one group has a null or empty
                // idNumberMoodle. For example, with three groups whose idNumberMoodle values are
                // null, "" and a filled value, the first two are pending and the card is rendered.
                if (Asignatura.Grupos != null && Asignatura.Grupos.Exists(g => string.IsNullOrEmpty(g.idNumberMoodle)))
                {
                    builder.OpenComponent<RadzenCard>(16);
                    builder.AddComponentParameter(17, "class", "mt-3");
                    builder.AddComponentParameter(18, "ChildContent", (RenderFragment)PintarGruposPendientes);
                    builder.CloseComponent();
                }
                // A null or empty Cursos list hides the whole section for courses already created.
                if (Asignatura.Cursos != null && Asignatura.Cursos.Count > 0)
                {
                    builder.OpenComponent<RadzenCard>(19);
                    builder.AddComponentParameter(20, "class", "mt-3");
                    // The method group is cast to RenderFragment, so the card calls
                    // PintarCursoweldaFenizados with its own builder each time it renders its
                    // child content.
                    builder.AddComponentParameter(21, "ChildContent", (RenderFragment)PintarCursoweldaFenizados);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Only reached from BuildRenderTree when Asignatura is non-null and has pending groups. It
        /// draws the title row with the Virtualizar button, a help box, and CVGruposComponent,
        /// which receives the same subject and active course.
        /// </summary>
        private void PintarGruposPendientes(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-between mb-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "h3");
            builder.AddContent(4, Loc["Grupos Disponibles para Virtualizar"].Value);
            builder.CloseElement();
            builder.OpenComponent<RadzenButton>(5);
            builder.AddComponentParameter(6, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(7, "Text", "Virtualizar");
            // Repeats the pending-group test from BuildRenderTree. It is re-evaluated on each
            // render, so the button hides once the reloaded subject has no group with an empty
            // idNumberMoodle.
            builder.AddComponentParameter(8, "Visible", Asignatura.Grupos != null && Asignatura.Grupos.Exists(g => string.IsNullOrEmpty(g.idNumberMoodle)));
            // The lambda reads the Asignatura field when the click fires, not when the tree is
            // built, so it passes whatever subject is loaded at that moment.
            builder.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => AbrirVirtualzar(Asignatura)));
            // Bound to the shared procesando flag. While a Teams request is running, this button
            // also shows as busy once a render picks up the flag, and the reverse holds too.
            builder.AddComponentParameter(10, "IsBusy", procesando);
            builder.AddComponentParameter(11, "BusyText", "procesando");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<TALDALIOHelpBox>(12);
            builder.AddComponentParameter(13, "class", "m-2");
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(ayuda =>
            {
                ayuda.OpenElement(15, "div");
                ayuda.AddAttribute(16, "class", "alert alert-info");
                ayuda.OpenElement(17, "p");
                ayuda.AddContent(18, "Los ");
                ayuda.OpenElement(19, "b");
                ayuda.AddContent(20, Loc["Grupos Disponibles para Virtualizar"].Value);
                ayuda.CloseElement();
                ayuda.AddMarkupContent(21, " son aquellos, de la asignatura seleccionada, que todavía no se han incluido en un curso de Campus Virtual.");
                ayuda.CloseElement();
                ayuda.OpenElement(22, "p");
                ayuda.AddMarkupContent(23, "Para seleccionar los grupos debe pulsar el botón ");
                ayuda.OpenElement(24, "b");
                ayuda.AddContent(25, Loc["Virtualizar"].Value);
                ayuda.CloseElement();
                ayuda.AddMarkupContent(26, ", para abrir la ventana de selección.");
                ayuda.CloseElement();
                ayuda.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<CVGruposComponent>(27);
            builder.AddComponentParameter(28, "Asignatura", Asignatura);
            builder.AddComponentParameter(29, "CursoActivo", CursoActivo);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws a heading, a help box, and a RadzenDataList with one entry per course. Each entry
        /// is drawn by PintarCurso. Cursos is non-empty here because BuildRenderTree checks it
        /// first.
        /// </summary>
        private void PintarCursoweldaFenizados(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, Loc["Grupos Virtualizados en Campus Virtual"].Value);
            builder.CloseElement();

            builder.OpenComponent<TALDALIOHelpBox>(2);
            builder.AddComponentParameter(3, "class", "m-2");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(ayuda =>
            {
                ayuda.OpenElement(5, "div");
                ayuda.AddAttribute(6, "class", "alert alert-info");
                ayuda.OpenElement(7, "p");
                ayuda.AddContent(8, "Los ");
                ayuda.OpenElement(9, "b");
                ayuda.AddContent(10, Loc["Grupos Virtualizados en Campus Virtual"].Value);
                ayuda.CloseElement();
                ayuda.AddContent(11, " son aquellos que ya se han incluido en un curso de Campus Virtual.");
                ayuda.CloseElement();
                ayuda.OpenElement(12, "p");
                ayuda.AddContent(13, "Los grupos se ven agrupados por el curso en el que se virtualizaron. Si el curso admite espacio ");
                ayuda.AddMarkupContent(14, "<b>TEAMS</b>, se habilitará un botón para solicitar dicho espacio. Si ya se ha solicitado, se mostraá el mensaje ");
                ayuda.OpenElement(15, "b");
                ayuda.AddContent(16, Loc["Teams Solicitado"].Value);
                ayuda.CloseElement();
                ayuda.CloseElement();
                ayuda.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataList<CVCursoDTO>>(17);
            builder.AddComponentParameter(18, "Data", (IEnumerable<CVCursoDTO>)Asignatura.Cursos);
            builder.AddComponentParameter(19, "WrapItems", false);
            builder.AddComponentParameter(20, "class", "m-1");
            // Template is a RenderFragment<CVCursoDTO>. For each course it returns a fragment that
            // hands that course and the item's builder to PintarCurso.
            builder.AddComponentParameter(21, "Template", (RenderFragment<CVCursoDTO>)(curso => panel => PintarCurso(panel, curso)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one collapsible RadzenPanel per course. The header shows the course name and
        /// link. The body holds a row with the link on the left and the Teams status or button on
        /// the right, then a grid of the groups in that course.
        /// </summary>
        private void PintarCurso(RenderTreeBuilder builder, CVCursoDTO curso)
        {
            builder.OpenComponent<RadzenPanel>(0);
            builder.AddComponentParameter(1, "AllowCollapse", true);
            builder.AddComponentParameter(2, "Collapsed", true);
            builder.AddComponentParameter(3, "class", "m-0 p-0");
            builder.AddComponentParameter(4, "HeaderTemplate", (RenderFragment)(cabecera =>
            {
                cabecera.OpenElement(5, "div");
                cabecera.OpenElement(6, "h5");
                cabecera.AddAttribute(7, "class", "mb-1");
                cabecera.AddContent(8, curso.nombreCursoMoodle);
                cabecera.CloseElement();
                cabecera.OpenElement(9, "a");
                // The course url is used both as the href and as the visible text. target _blank
                // opens it in a new browser tab.
                cabecera.AddAttribute(10, "href", curso.url);
                cabecera.AddAttribute(11, "class", "text-muted");
                cabecera.AddAttribute(12, "target", "_blank");
                cabecera.AddContent(13, curso.url);
                cabecera.CloseElement();
                cabecera.CloseElement();
            }));
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(contenido =>
            {
                contenido.OpenElement(15, "div");
                contenido.AddAttribute(16, "class", "mt-3");
                contenido.OpenComponent<TALDALIORow>(17);
                contenido.AddComponentParameter(18, "ChildContent", (RenderFragment)(fila =>
                {
                    fila.OpenComponent<TALDALIOColumn>(19);
                    fila.AddComponentParameter(20, "Size", (int?)8);
                    fila.AddComponentParameter(21, "ChildContent", (RenderFragment)(enlace =>
                    {
                        enlace.OpenElement(22, "div");
                        enlace.OpenElement(23, "strong");
                        enlace.AddAttribute(24, "class", "mr-3");
                        enlace.AddContent(25, Loc["Enlace a Campus Virtual"].Value);
                        enlace.AddContent(26, ": ");
                        enlace.CloseElement();
                        enlace.OpenElement(27, "a");
                        enlace.AddAttribute(28, "href", curso.url);
                        enlace.AddAttribute(29, "target", "_blank");
                        enlace.AddAttribute(30, "class", "text-muted");
                        enlace.AddContent(31, curso.url);
                        enlace.CloseElement();
                        enlace.CloseElement();
                    }));
                    fila.CloseComponent();

                    fila.OpenComponent<TALDALIOColumn>(32);
                    fila.AddComponentParameter(33, "Size", (int?)4);
                    fila.AddComponentParameter(34, "Class", "d-flex justify-content-end");
                    fila.AddComponentParameter(35, "ChildContent", (RenderFragment)(teams =>
                    {
                        // Together with the button's Visible value below, this decides what
                        // appears. If codigoCentro is not "CW", exactly one appears: the message
                        // when creadoTeams is true, or the button when it is false. If
                        // codigoCentro is "CW", neither appears.
                        if (curso.creadoTeams && Asignatura.codigoCentro != "CW")
                        {
                            teams.OpenElement(36, "div");
                            teams.AddAttribute(37, "class", "alert alert-success");
                            teams.AddContent(38, Loc["Teams Solicitado"].Value);
                            teams.CloseElement();
                        }
                        // The button is always added to the tree, and the Visible parameter
                        // decides whether it is shown.
                        teams.OpenComponent<RadzenButton>(39);
                        teams.AddComponentParameter(40, "ButtonStyle", ButtonStyle.Primary);
                        teams.AddComponentParameter(41, "Text", Loc["Solicitar Teams"].Value);
                        // The captured curso is the same object held in Asignatura.Cursos, so
                        // changes that SolicitarTeams makes to it show up on the next render.
                        teams.AddComponentParameter(42, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => SolicitarTeams(curso)));
                        teams.AddComponentParameter(43, "Visible", !curso.creadoTeams && Asignatura.codigoCentro != "CW");
                        teams.AddComponentParameter(44, "IsBusy", procesando);
                        teams.AddComponentParameter(45, "BusyText", "procesando ...");
                        teams.CloseComponent();
                    }));
                    fila.CloseComponent();
                }));
                contenido.CloseComponent();
                contenido.CloseElement();

                contenido.OpenElement(46, "h5");
                contenido.AddAttribute(47, "class", "mt-3");
                contenido.AddContent(48, Loc["Grupos"].Value);
                contenido.CloseElement();

                contenido.OpenComponent<RadzenDataGrid<CVGrupoDTO>>(49);
                contenido.AddComponentParameter(50, "Data", (IEnumerable<CVGrupoDTO>)curso.Grupos);
                // Expanding a row calls CargarResponsables with that row's group. The fetch only
                // happens while the group has no managers stored.
                contenido.AddComponentParameter(51, "RowExpand", EventCallback.Factory.Create<CVGrupoDTO>(this, CargarResponsables));
                contenido.AddComponentParameter(52, "AllowColumnResize", true);
                contenido.AddComponentParameter(53, "ColumnWidth", "150px");
                contenido.AddComponentParameter(54, "class", "bg-success");
                contenido.AddComponentParameter(55, "EmptyTemplate", (RenderFragment)(vacio =>
                {
                    vacio.OpenElement(56, "p");
                    vacio.AddAttribute(57, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    vacio.AddContent(58, Loc["No hay datos para mostrar."].Value);
                    vacio.CloseElement();
                }));
                // The detail view of an expanded row. grupo?.Responsables can still be null right
                // after expansion; CargarResponsables calls StateHasChanged once the list is
                // stored, so the detail renders again with it.
                contenido.AddComponentParameter(59, "Template", (RenderFragment<CVGrupoDTO>)(grupo => detalle =>
                {
                    detalle.OpenComponent<CVListaProfesoresComponent>(60);
                    detalle.AddComponentParameter(61, "Titulo", Loc["Responsables"].Value);
                    detalle.AddComponentParameter(62, "Profesores", grupo?.Responsables);
                    detalle.CloseComponent();
                }));
                contenido.AddComponentParameter(63, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<CVGrupoDTO>>(64);
                    // The Property strings must match property names on CVGrupoDTO, because the
                    // grid looks them up by name instead of through compiled references.
                    columnas.AddComponentParameter(65, "Property", "idGrupoActividad");
                    columnas.AddComponentParameter(66, "Title", Loc["ID"].Value);
                    columnas.AddComponentParameter(67, "Width", "10%");
                    columnas.CloseComponent();
                    columnas.OpenComponent<RadzenDataGridColumn<CVGrupoDTO>>(68);
                    columnas.AddComponentParameter(69, "Property", "nombreGrupoActividad");
                    columnas.AddComponentParameter(70, "Title", Loc["Grupo"].Value);
                    columnas.AddComponentParameter(71, "Width", "90%");
                    columnas.CloseComponent();
                }));
                contenido.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fetches only when the caller passed no Asignatura. CargarAsignatura is async void and is
        /// not awaited, so initialization ends right away, and the loading view stays until the
        /// fetch calls StateHasChanged.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (Asignatura == null)
                CargarAsignatura(CodigoAsignatura);
        }
        /// <summary>
        /// Closes the dialog with the current Asignatura as the result. The opener therefore
        /// receives the subject as loaded at that moment, including any reload done here.
        /// </summary>
        private void Cerrar()
        {
            dialogService.Close(Asignatura);            
        }

        /// <summary>
        /// Clears Asignatura so the next render shows LoadingComponent. It then requests the
        /// subject using CursoActivo, the user's idg_riu and the given code. If the result is not
        /// Ok or has no Data, Asignatura stays null and the loading view remains.
        /// </summary>
        private async void CargarAsignatura(string codigo)
        {
            Asignatura = null;
            var query = await service.GetCVAsignaturaAsync(CursoActivo, currentState.CurrentUsuario.idg_riu, codigo);
            if (query.Ok && query.Data != null)
                Asignatura = query.Data;
            StateHasChanged();
        }

        /// <summary>
        /// Stores the fetched managers on the group object itself, so later expansions of that row
        /// reuse them without another request. If the call fails or returns null, an empty list is
        /// stored. Because the check treats an empty list as missing, the next expansion tries
        /// again. For example, a first expansion that fails leaves Count at 0, and the second
        /// expansion fetches once more.
        /// </summary>
        private async void CargarResponsables(CVGrupoDTO grupo)
        {
            if (grupo.Responsables == null || grupo.Responsables.Count == 0)
            {
                // Managers are looked up per subject and group-activity code, so Asignatura must be
                // loaded before any row can be expanded.
                ServiceResult<List<ProfesorDTO>> resultResponsables = await service.GetCVAsignaturaGrupoResponsablesAsync(CursoActivo, currentState.CurrentUsuario.idg_riu, Asignatura.codigoAsignatura, grupo.codigoGrupoActividad);
                if (resultResponsables.Ok)
                    grupo.Responsables = resultResponsables.Data;
                if (grupo.Responsables == null)
                    grupo.Responsables = new List<ProfesorDTO>();
                StateHasChanged();
            }
        }
        /// <summary>
        /// Shared by AbrirVirtualzar and SolicitarTeams, and bound to the IsBusy parameter of both
        /// action buttons.
        /// </summary>
        private bool procesando = false;
        /// <summary>
        /// Opens CVVirtualizarComponent with the close button and Esc both disabled, so only that
        /// component's own code can end the dialog. A reload happens only if the result is a
        /// CVAsignaturaDTO. A null result or any other type leaves the current data unchanged.
        /// </summary>
        private async Task AbrirVirtualzar(CVAsignaturaDTO item)
        {
            procesando = true;
            var resultado = await dialogService.OpenAsync<CVVirtualizarComponent>("Virtualizar asignatura",
                                                                      new Dictionary<string, object>()
                                                                      {
                                                                          { "Asignatura", item },
                                                                          { "CursoActivo", CursoActivo }
                                                                      },
                                                                      new DialogOptions()
                                                                      {
                                                                          Width = "80%",
                                                                          ShowClose = false,
                                                                          CloseDialogOnEsc = false
                                                                      });
            CVAsignaturaDTO updated = resultado as CVAsignaturaDTO;
            if (updated != null)
            {
                // The reload uses the code from the returned subject and is not awaited.
                // procesando is therefore reset while the fetch may still be running, and
                // LoadingComponent shows until the fetch finishes.
                CargarAsignatura(updated.codigoAsignatura);
                StateHasChanged();
            }
            procesando = false;
        }

        /// <summary>
        /// Asks for confirmation before requesting a Teams space for one course. A confirmed
        /// request builds a CVNuevoCursoTeamsDTO from the course's idCursoMoodle and the current
        /// user's name, then sends it with CursoActivo and the user's idg_riu.
        /// </summary>
        private async Task SolicitarTeams(CVCursoDTO item)
        {
            procesando = true;
            dynamic result = await this.dialogService.OpenAsync<TALDALIOConfirm>("Creación de espacio TEAMS",
                                                              new Dictionary<string, object>() {
                                                                    { "OkText", "Solicitar" },
                                                                        { "CancelText", "Cancelar" },
                                                                        { "Text", "Te dispones a solicitar un <b>espacio TEAMS</b> para este curso. Una vez creado <b>no se puede eliminar</b>, ¿Deseas continuar?" },
                                                                        {"ShowConfirmText", false },
                                                                        {"ShowConfirmCheck", true},
                                                                        { "Title", $"Crear espacio TEAMS para el curso {item.nombreCursoMoodle}" }
                                                              },
                                                              new DialogOptions()
                                                              {
                                                                  Width = "720px",
                                                                  Height = "312px",
                                                                  Resizable = true,
                                                                  Draggable = true,
                                                              });

            // Goes ahead only when the dialog returns a boxed bool equal to true. A null result, a
            // non-bool result or false skips the request, but the method still re-renders and
            // clears procesando.
            if (result != null && result is bool && (bool)result)
            {
                CVNuevoCursoTeamsDTO solicitudTeams = new CVNuevoCursoTeamsDTO()
                {
                    idcurso = item.idCursoMoodle,
                    usuario = currentState.CurrentUsuario.usuario
                };

                ServiceResult resultCurso = await service.PutCursoTeamsCVAsync(CursoActivo, solicitudTeams, currentState.CurrentUsuario.idg_riu);
                if (resultCurso != null && resultCurso.Ok)
                {
                    notificationService.Notify(severity: Radzen.NotificationSeverity.Info, summary: "Crear espacio TEAMS", detail: "Has solicitado la creación de un espacio TEAMS", duration: 3000);
                    // Only changes the course object on the client. It is the same CVCursoDTO held
                    // in Asignatura.Cursos, so no reload is made on success.
                    item.teams = "S";
                }
                else
                {
                    notificationService.Notify(severity: Radzen.NotificationSeverity.Error, summary: "ERROR asl solicitar espacio TEAMS", detail: "Se ha producido un error y no se ha completado la solicitud", duration: 3000);
                    // On a failed or null result the whole subject is reloaded by the course's
                    // codigoAsignatura. The UI then shows the data as the service returns it, not
                    // the values held on the client.
                    CargarAsignatura(item.codigoAsignatura);
                }
            }
            StateHasChanged();
            procesando = false;

        }

        [Inject]
        IJSRuntime js { get; set; } = null;
        [Inject]
        ProfesoresHttpService service { get; set; } = null;
        [Inject]
        StateContainerService currentState { get; set; } = null;
        [Inject]
        DialogService dialogService { get; set; } = null;
        [Inject]
        NotificationService notificationService { get; set; } = null;
        [Inject]
        NavigationManager navigationManager { get; set; } = null;
        /// <summary>
        /// Supplies the UI strings. Each lookup uses the Spanish phrase as its key and takes .Value
        /// to get the resolved text.
        /// </summary>
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;

    }


}
