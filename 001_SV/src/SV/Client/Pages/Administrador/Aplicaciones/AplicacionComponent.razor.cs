/*
 * Edits one application record inside a Radzen dialog, building the whole UI in code with
 * RenderTreeBuilder rather than Razor markup. On init it loads the catalogs of courses and clauses
 * from ClausulasLegalesHttpService. BuildRenderTree wraps Item in a GAPForm whose child content
 * renders four tabs. The clauses tab lets the user attach catalog courses to the application and,
 * for each course, copies of catalog clauses whose flags and order are edited in place on the DTO
 * graph. Save and delete go through the same service, and the dialog closes with a ServiceResult
 * telling the caller whether anything changed.
 */
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Radzen.Blazor;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.Administrador.Aplicaciones
{
    /// <summary>
    /// Works on the Item object it is given: every edit made in the tabs writes straight into Item
    /// and its nested course and clause lists. It does not work on a copy, so the caller's object
    /// is changed even if the dialog is later cancelled.
    /// </summary>
    public class AplicacionComponent : ComponentBase
    {
        

        /// <summary>
        /// Localizer for labels and headers. Keys are the Spanish display texts themselves, passed
        /// as they appear.
        /// </summary>
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

        [Inject] private ILogger<AplicacionComponent> _logger { get; set; }

        /// <summary>
        /// One HTTP service used for every resource this component touches. The first argument
        /// names the resource ("cursos", "clausulas", "aplicaciones").
        /// </summary>
        [Inject]
        private ClausulasLegalesHttpService service { get; set; }

        /// <summary>
        /// Shows the toast messages for save, delete and missing-selection outcomes.
        /// </summary>
        [Inject]
        private NotificationService notificationService { get; set; }

        /// <summary>
        /// Opens the delete confirmation, and Close hands the result back to whoever opened this
        /// component as a dialog.
        /// </summary>
        [Inject]
        private DialogService dialogService { get; set; }

        /// <summary>
        /// The record being edited. It must be set before the first render: BuildRenderTree reads
        /// Item.cod_aplicacion with no null check.
        /// </summary>
        [Parameter]
        public AplicacionDTO Item { get; set; }
        /// <summary>
        /// Catalog of every course, loaded once in OnInitializedAsync. The dropdown shows only the
        /// courses not yet attached to the application.
        /// </summary>
        List<CursoDTO> cursos = new List<CursoDTO>();
        /// <summary>
        /// Catalog of every clause. Entries are never added to a course directly; AddClausula adds
        /// a serialized copy.
        /// </summary>
        List<ClausulaDTO> clausulas = new List<ClausulaDTO>();

        /// <summary>
        /// Captured by reference in RenderCursos so the add-course button can read the currently
        /// selected item.
        /// </summary>
        private RadzenDropDown<int> ddlCursos { get; set; }
        /// <summary>
        /// One clause dropdown per course, because the grid allows several detail rows open at
        /// once. Each course's button must read its own dropdown, not the last one rendered.
        /// </summary>
        private Dictionary<CursoDTO, RadzenDropDown<int>> ddlClausulasPorCurso = new Dictionary<CursoDTO, RadzenDropDown<int>>();

        private RadzenButton btnAddCurso { get; set; }
        private RadzenButton btnAddClausula { get; set; }
        /// <summary>
        /// Captured grid reference. AddCurso and DeleteCurso call Reload on it after changing the
        /// course list.
        /// </summary>
        private RadzenDataGrid<CursoDTO> dgCursos { get; set; }

        List<CursoDTO> cursosDisponibles
        {
            get
            {
                return cursos.Except(Item?.Cursos).ToList();
            }
        }

        /// <summary>
        /// Bound to the form's Disabled parameter. It is set before the service call and cleared
        /// after. EventCallback re-renders after the synchronous part of the handler, so the form
        /// stays disabled while the request is pending.
        /// </summary>
        bool disableForm = false;
        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once when this first await yields, so the dropdowns can start empty
            // and fill in on the re-render that follows completion.
            var result = await service.GetAllAsync<CursoDTO>("cursos");
            // If the service returns no data, the list becomes empty.
            cursos = result.Data?.ToList() ?? new List<CursoDTO>();

            var resultClausulas = await service.GetAllAsync<ClausulaDTO>("clausulas");
            clausulas = resultClausulas.Data?.ToList() ?? new List<ClausulaDTO>();



        }

        /// <summary>
        /// A positive cod_aplicacion means the record already exists and is updated; zero or
        /// negative means it is created. For example, key 7 goes to UpdateAsync("aplicaciones", 7,
        /// item).
        /// </summary>
        private async Task OnSumitAsync(AplicacionDTO item)
        {
            disableForm = true;

            ServiceResult<AplicacionDTO> resultado;
            if (item.cod_aplicacion > 0)
                resultado = await service.UpdateAsync<AplicacionDTO>("aplicaciones", item.cod_aplicacion, item);
            else
                resultado = await service.CreateAsync<AplicacionDTO>("aplicaciones", item);

            // On failure the dialog stays open with the data intact, so the user can retry.
            if (resultado is not null && resultado.Ok)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });

                // The dialog returns the item that was submitted, not resultado.Data. The caller
                // gets the values as edited, with Ok = true to signal a change.
                dialogService.Close(new ServiceResult<AplicacionDTO>() { Ok = true, Data = item });
            }
            else
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
            }
            disableForm = false;
        }

        /// <summary>
        /// Deleting a record that was never saved makes no service call. The result then keeps
        /// whatever Ok value a new ServiceResult starts with, and that value decides which
        /// notification is shown.
        /// </summary>
        private async Task OnDeleteAsync(AplicacionDTO item)
        {
            disableForm = true;
            var resultado = new ServiceResult<AplicacionDTO>() { Data = item };
            if (item.cod_aplicacion > 0)
            {
                var resultService = await service.DeleteAsync<AplicacionDTO>("aplicaciones", item.cod_aplicacion, item);
                resultado.Ok = resultService.Ok;
            }

            if (resultado is not null && resultado.Ok)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
                // The closing result carries a Message, so the caller can tell a deletion apart
                // from a save, which closes without one.
                dialogService.Close(new ServiceResult<AplicacionDTO>() { Ok = true, Data = item, Message = "Registro eliminado" });
            }
            else
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al eliminar registro" });
            }
            disableForm = false;

        }

        /// <summary>
        /// Closing with Ok = false tells the caller nothing was saved. Edits already written into
        /// Item are not rolled back here.
        /// </summary>
        private async Task OnCancelAsync()
        {
            var resultado = new ServiceResult<AplicacionDTO>() { Ok = false };
            dialogService.Close(resultado);

        }

        /// <summary>
        /// Called from the add-course button with the dropdown's selected item. The item is null
        /// when nothing is selected, and that case produces the warning toast instead.
        /// </summary>
        private async Task AddCurso(AplicacionDTO aplicacion, CursoDTO? curso)
        {
            if(curso != null)
            {
                // An empty clause list is created up front so the detail row and AddClausula can
                // add to it without null checks.
                if(curso.Clausulas == null)
                    curso.Clausulas = new List<ClausulaDTO>();

                if (aplicacion.Cursos == null)
                    aplicacion.Cursos = new List<CursoDTO>();

                // The catalog course is added as given, not copied as AddClausula does with
                // clauses. Its Clausulas list is the one later edited.
                aplicacion.Cursos.Add(curso);
                // Reload makes the grid pick up the changed list. StateHasChanged then rebuilds
                // the course dropdown, whose data excludes the course just added.
                await dgCursos.Reload();
                StateHasChanged();

            }
            else
            {
                notificationService.Notify(NotificationSeverity.Warning, "Selecciona un curso", "Debes seleccionar un curso para añadirlo a la lista de cursos de esta aplicación", 3000);
            }
        }


        /// <summary>
        /// curso.Clausulas is non-null here, because RenderCursoDetail, which renders this button,
        /// creates the list before the button exists. A null selection is silently ignored, unlike
        /// AddCurso.
        /// </summary>
        private async Task AddClausula(CursoDTO curso, ClausulaDTO clausula)
        {
            if (curso != null && clausula != null)
            {
                // A JSON round-trip gives the course its own clause object. Setting activo or
                // toggling switches then does not alter the shared catalog entry or the same
                // clause under another course.
                clausula = JsonSerializer.Deserialize<ClausulaDTO>(JsonSerializer.Serialize(clausula));
                // Every newly attached clause starts active, whatever the catalog entry holds.
                clausula.activo = true;
                curso.Clausulas.Add(clausula);
                StateHasChanged();

            }
        }

        /// <summary>
        /// Confirm returns a nullable bool. The comparison with true treats a dismissed dialog
        /// (null) the same as "No".
        /// </summary>
        private async Task DeleteCurso(AplicacionDTO aplicacion, CursoDTO? curso)
        {
            var aceptado = await dialogService.Confirm("Te dispones a eliminar este registro, ¿Deseas continuar?", "Confirmación de aliminación", new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" });
            if (aceptado == true)
            {
                // Removes the course object from the application's list. The next render of the
                // course dropdown offers it again, because that filter compares by cod_curso.
                aplicacion.Cursos.Remove(curso);
                await dgCursos.Reload();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Highlights courses with no clauses, the same condition that shows the info alert in the
        /// course's detail row.
        /// </summary>
        private void CursoRowRender(RowRenderEventArgs<CursoDTO> args)
        {
            if (args.Data.Clausulas == null || args.Data.Clausulas.Count == 0)
                args.Attributes.Add("class", "table-warning");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0 to 9 are fixed literals, so Blazor's diff matches each parameter
            // to the same frame on every render.
            builder.OpenComponent<GAPForm<AplicacionDTO>>(0);
            builder.AddComponentParameter(1, "Model", Item);
            builder.AddComponentParameter(2, "OnValidSubmitClick", EventCallback.Factory.Create<AplicacionDTO>(this, OnSumitAsync));
            builder.AddComponentParameter(3, "OnDeleteClick", EventCallback.Factory.Create<AplicacionDTO>(this, OnDeleteAsync));
            builder.AddComponentParameter(4, "OnCancelClick", EventCallback.Factory.Create(this, OnCancelAsync));
            builder.AddComponentParameter(5, "ShowDeleteButton", true);
            // The same key rule as OnSumitAsync picks the form mode: a positive key is Edit,
            // anything else is New.
            builder.AddComponentParameter(6, "Mode", Item.cod_aplicacion > 0 ? FormMode.Edit : FormMode.New);
            builder.AddComponentParameter(7, "ButtonsPosition", FormPosition.Top);
            builder.AddComponentParameter(8, "Disabled", disableForm);
            // GAPForm passes its model back as the context argument. The tabs therefore render
            // against that context rather than reading Item directly.
            builder.AddAttribute(9, "ChildContent", (RenderFragment<AplicacionDTO>)(context => content => RenderTabs(content, context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Client render mode outputs all four tabs at once and switches between them in the
        /// browser. Fields on hidden tabs stay rendered and bound while another tab is shown.
        /// </summary>
        private void RenderTabs(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenComponent<RadzenTabs>(0);
            builder.AddComponentParameter(1, "RenderMode", TabRenderMode.Client);
            builder.AddAttribute(2, "Tabs", (RenderFragment)(tabs =>
            {
                // The sequence passed to AddTab orders the tab items inside the Tabs fragment.
                // Each call gets a distinct number.
                AddTab(tabs, 0, "General", tab => RenderGeneralTab(tab, context));
                AddTab(tabs, 1, "Clausulas", tab => RenderClausulasTab(tab, context));
                AddTab(tabs, 2, "HTML", tab => RenderHtmlTab(tab, context));
                AddTab(tabs, 3, "Menú", tab => RenderMenuTab(tab, context));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared by every tab: wraps a content fragment in a RadzenTabsItem titled with the given
        /// text.
        /// </summary>
        private static void AddTab(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenComponent<RadzenTabsItem>(sequence);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the general fields in a bootstrap grid. A null mode (roles, peso, activa)
        /// leaves Mode unset, so GAPFormElement uses its own default for those fields.
        /// </summary>
        private void RenderGeneralTab(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-lg-4");
            // Each AddFormElement call binds one DTO property through a getter expression and a
            // setter lambda. Changes in the input write straight into context.
            AddFormElement(builder, 4, Loc["ID"], FormMode.Edit, "txt_id", context.id_aplicacion, value => context.id_aplicacion = value, () => context.id_aplicacion);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-12 col-lg-4");
            AddFormElement(builder, 7, Loc["Roles"], null, "roles", context.roles, value => context.roles = value, () => context.roles);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-12 col-lg-2");
            AddFormElement(builder, 10, Loc["Peso"], null, "peso", context.peso, value => context.peso = value, () => context.peso);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-12 col-lg-2");
            AddFormElement(builder, 13, Loc["Activa"], null, "chk_activa", context.activo, value => context.activo = value, () => context.activo);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-12");
            AddFormElement(builder, 16, Loc["Aplicación"], FormMode.Edit, "txt_des1", context.des1_aplicacion, value => context.des1_aplicacion = value, () => context.des1_aplicacion);
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-12");
            AddFormElement(builder, 19, Loc["URL"], FormMode.Edit, "txt_url", context.url_aplicacion, value => context.url_aplicacion = value, () => context.url_aplicacion);
            builder.CloseElement();

            builder.CloseElement();

            // Each later row uses sequence numbers that continue upward from the previous block,
            // so every frame in this method has a unique number.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-12");
            AddFormElement(builder, 24, Loc["Ver en portada"], FormMode.Edit, "bool_pordata", context.portada, value => context.portada = value, () => context.portada);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "row");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-12");
            AddFormElement(builder, 29, Loc["Resumen"], FormMode.Edit, "txt_resumen", context.resumen, value => context.resumen = value, () => context.resumen);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Courses and clauses can only be attached to a saved application, one with a positive
        /// key. For a new record this tab renders empty.
        /// </summary>
        private void RenderClausulasTab(RenderTreeBuilder builder, AplicacionDTO context)
        {
            if (context.cod_aplicacion > 0)
            {
                builder.OpenComponent<RadzenCard>(0);
                builder.AddComponentParameter(1, "Style", "margin-top: 1rem");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(card => RenderCursos(card, context)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders a header with a course picker above a grid of the application's courses. Each
        /// grid row expands into a detail section that manages that course's clauses.
        /// </summary>
        private void RenderCursos(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-between");
            builder.OpenElement(2, "h3");
            builder.AddContent(3, Loc["Clausulas legales"].Value);
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex justify-content-end mb-2 form-group");
            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", "m-2");
            builder.AddContent(8, Loc["Curso"].Value);
            builder.CloseElement();

            builder.OpenComponent<RadzenDropDown<int>>(9);
            builder.AddComponentParameter(10, "AllowFiltering", true);
            builder.AddComponentParameter(11, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            // Offers only catalog courses whose cod_curso is not yet in the application. With
            // catalog codes 1, 2, 3 and an application holding course 2, the dropdown lists 1 and
            // 3. A null Cursos list shows the whole catalog.
            builder.AddComponentParameter(12, "Data", cursos.Where(c => context.Cursos == null || !context.Cursos.Exists(ic => c.cod_curso == ic.cod_curso)).ToList());
            builder.AddComponentParameter(13, "TextProperty", "des1_curso");
            builder.AddComponentParameter(14, "ValueProperty", "cod_curso");
            builder.AddComponentParameter(15, "class", "mr-2");
            builder.AddComponentReferenceCapture(16, value => ddlCursos = (RadzenDropDown<int>)value);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(17);
            builder.AddComponentParameter(18, "Icon", "done_outline");
            // Reads the captured dropdown at click time rather than at render time. SelectedItem
            // is cast to CursoDTO and may be null, which AddCurso turns into a warning.
            builder.AddComponentParameter(19, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => AddCurso(context, (CursoDTO)ddlCursos.SelectedItem)));
            builder.AddComponentReferenceCapture(20, value => btnAddCurso = (RadzenButton)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<RadzenDataGrid<CursoDTO>>(21);
            // Multiple expand mode allows several courses' detail rows to be open together. This
            // is why clause dropdowns are tracked per course.
            builder.AddComponentParameter(22, "ExpandMode", DataGridExpandMode.Multiple);
            // The grid shows the application's own list. AddCurso and DeleteCurso change that
            // list, then call Reload.
            builder.AddComponentParameter(23, "Data", context.Cursos);
            builder.AddComponentParameter(24, "RowRender", new Action<RowRenderEventArgs<CursoDTO>>(CursoRowRender));
            builder.AddAttribute(25, "Template", (RenderFragment<CursoDTO>)(curso => detail => RenderCursoDetail(detail, curso)));
            builder.AddAttribute(26, "Columns", (RenderFragment)(columns => RenderCursoColumns(columns, context)));
            builder.AddComponentReferenceCapture(27, value => dgCursos = (RadzenDataGrid<CursoDTO>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the expanded content for one course: a warning when it has no clauses, a picker
        /// for catalog clauses, and a sortable table of the attached ones.
        /// </summary>
        private void RenderCursoDetail(RenderTreeBuilder builder, CursoDTO curso)
        {
            // Courses added through AddCurso always have a list, but courses loaded with the
            // record depend on what the service returned, so a missing list is created here.
            if (curso.Clausulas == null)
                curso.Clausulas = new List<ClausulaDTO>();
            if (curso.Clausulas.Count == 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "alert alert-info");
                builder.AddContent(2, Loc["No has añadido ninguna cláusula. Necesitas al menos una cláusula por curso, un curso sin cláusulas no se guardará."].Value);
                builder.CloseElement();
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex justify-content-end mb-2 form-group");
            builder.OpenElement(5, "label");
            builder.AddAttribute(6, "class", "m-2");
            builder.AddContent(7, Loc["Cláusula"].Value);
            builder.CloseElement();

            builder.OpenComponent<RadzenDropDown<int>>(8);
            builder.AddComponentParameter(9, "AllowFiltering", true);
            builder.AddComponentParameter(10, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            // Hides clauses already attached to this course, matched by cod_clausula. With catalog
            // clauses 10, 11, 12 and clause 11 attached, the picker offers 10 and 12.
            builder.AddComponentParameter(11, "Data", clausulas.Where(c => !curso.Clausulas.Exists(cc => c.cod_clausula == cc.cod_clausula)).ToList());
            builder.AddComponentParameter(12, "TextProperty", "des1_clausula");
            builder.AddComponentParameter(13, "ValueProperty", "cod_clausula");
            builder.AddComponentParameter(14, "class", "mr-2");
            // Each render replaces this course's entry in the dictionary with the dropdown just
            // created.
            builder.AddComponentReferenceCapture(15, value => ddlClausulasPorCurso[curso] = (RadzenDropDown<int>)value);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(16);
            builder.AddComponentParameter(17, "Icon", "done_outline");
            // Every expanded course renders its own dropdown, and each one is kept per course.
            // The selection read here comes from this course's own dropdown.
            builder.AddComponentParameter(18, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => AddClausula(curso, (ClausulaDTO)ddlClausulasPorCurso[curso].SelectedItem)));
            builder.AddComponentReferenceCapture(19, value => btnAddClausula = (RadzenButton)value);
            builder.CloseComponent();

            builder.CloseElement();

            // The sortable list gets this course's clause list. ItemsChanged replaces
            // curso.Clausulas with the list it reports, so a new order is kept on the DTO.
            builder.OpenComponent<GAPSortableList<ClausulaDTO>>(20);
            builder.AddComponentParameter(21, "Key", "cod_clausula");
            builder.AddComponentParameter(22, "Text", "des1_clausula");
            builder.AddComponentParameter(23, "Items", curso.Clausulas);
            builder.AddComponentParameter(24, "ItemsChanged", EventCallback.Factory.Create<List<ClausulaDTO>>(this, value => curso.Clausulas = value));
            // Header and row fragments must produce matching columns: five cells each, in the same
            // order.
            builder.AddAttribute(25, "THead", (RenderFragment)RenderClausulaHeader);
            builder.AddAttribute(26, "TRow", (RenderFragment<ClausulaDTO>)(clausula => row => RenderClausulaRow(row, clausula)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Column headers for the clause table: ID, name, and the three editable flags.
        /// </summary>
        private void RenderClausulaHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "th");
            builder.AddContent(1, Loc["ID"].Value);
            builder.CloseElement();

            builder.OpenElement(2, "th");
            builder.AddContent(3, Loc["Cláusula"].Value);
            builder.CloseElement();

            builder.OpenElement(4, "th");
            builder.AddContent(5, Loc["Activa"].Value);
            builder.CloseElement();

            builder.OpenElement(6, "th");
            builder.AddContent(7, Loc["Obligatoria"].Value);
            builder.CloseElement();

            builder.OpenElement(8, "th");
            builder.AddContent(9, Loc["No revocable"].Value);
            builder.CloseElement();
        }

        /// <summary>
        /// One table row for an attached clause. ID and name are read-only; the three switches
        /// write straight into the clause copy that belongs to this course.
        /// </summary>
        private void RenderClausulaRow(RenderTreeBuilder builder, ClausulaDTO clausula)
        {
            builder.OpenElement(0, "td");
            builder.AddContent(1, clausula.id_clausula);
            builder.CloseElement();

            builder.OpenElement(2, "td");
            builder.AddContent(3, clausula.des1_clausula);
            builder.CloseElement();

            builder.OpenElement(4, "td");
            // The setter lambda and expression capture this row's clause, so each switch edits
            // only its own row.
            AddSwitch(builder, 5, clausula.activo, value => clausula.activo = value, () => clausula.activo);
            builder.CloseElement();

            builder.OpenElement(6, "td");
            AddSwitch(builder, 7, clausula.obligatoria, value => clausula.obligatoria = value, () => clausula.obligatoria);
            builder.CloseElement();

            builder.OpenElement(8, "td");
            AddSwitch(builder, 9, clausula.irevocable, value => clausula.irevocable = value, () => clausula.irevocable);
            builder.CloseElement();
        }

        /// <summary>
        /// Columns for the courses grid: ID, name, read-only active flag, and a delete button. The
        /// last two are not sortable or filterable because they have no bound property.
        /// </summary>
        private void RenderCursoColumns(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(0);
            builder.AddComponentParameter(1, "Property", "id_curso");
            builder.AddComponentParameter(2, "Title", Loc["ID"].Value);
            builder.AddComponentParameter(3, "Width", "20%");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(4);
            builder.AddComponentParameter(5, "Property", "des1_curso");
            builder.AddComponentParameter(6, "Title", Loc["Curso"].Value);
            builder.AddComponentParameter(7, "Width", "60%");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(8);
            builder.AddComponentParameter(9, "Title", Loc["Activo"].Value);
            builder.AddComponentParameter(10, "Sortable", false);
            builder.AddComponentParameter(11, "Filterable", false);
            builder.AddComponentParameter(12, "Width", "10%");
            // BooleanComponent only displays the course's activo value; courses are not edited
            // from this grid.
            builder.AddAttribute(13, "Template", (RenderFragment<CursoDTO>)(data => cell =>
            {
                cell.OpenComponent<BooleanComponent>(0);
                cell.AddComponentParameter(1, "Value", data.activo);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<CursoDTO>>(14);
            builder.AddComponentParameter(15, "Sortable", false);
            builder.AddComponentParameter(16, "Filterable", false);
            builder.AddComponentParameter(17, "Width", "10%");
            builder.AddComponentParameter(18, "TextAlign", TextAlign.Right);
            builder.AddAttribute(19, "Template", (RenderFragment<CursoDTO>)(curso => cell =>
            {
                cell.OpenComponent<RadzenButton>(0);
                cell.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Danger);
                cell.AddComponentParameter(2, "Icon", "delete");
                // The lambda captures this row's course and the form context, so DeleteCurso asks
                // for confirmation and removes exactly that course.
                cell.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteCurso(context, curso)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHtmlTab(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenComponent<GAPHtmlEditor>(0);
            builder.AddComponentParameter(1, "Id", "txt_cuerpo");
            builder.AddComponentParameter(2, "Height", "475px");
            builder.AddComponentParameter(3, "Value", context.cuerpo);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.cuerpo = value));
            builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => context.cuerpo));
            builder.CloseComponent();
        }

        /// <summary>
        /// Menu settings for the application. Roles again omits Mode, as on the General tab, so its
        /// editor uses the element's default.
        /// </summary>
        private void RenderMenuTab(RenderTreeBuilder builder, AplicacionDTO context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-md-12");
            AddFormElement(builder, 4, Loc["Menu"], FormMode.Edit, "txt_des", context.menuitem, value => context.menuitem = value, () => context.menuitem);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-12 col-md-4");
            AddFormElement(builder, 7, Loc["Menu Path"], FormMode.Edit, "txt_path", context.menuitem_path, value => context.menuitem_path = value, () => context.menuitem_path);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-12 col-lg-4");
            AddFormElement(builder, 10, Loc["Roles"], null, "menuroles", context.menuitem_roles, value => context.menuitem_roles = value, () => context.menuitem_roles);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-6 col-md-2");
            AddFormElement(builder, 13, Loc["Menú Peso"], FormMode.Edit, "txt_peso", context.menuitem_peso, value => context.menuitem_peso = value, () => context.menuitem_peso);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-6 col-md-2");
            AddFormElement(builder, 16, Loc["Menú Activo"], FormMode.Edit, "txt_activo", context.menuitem_activo, value => context.menuitem_activo = value, () => context.menuitem_activo);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-12 col-md-6");
            // The hint text is shown both as an alert above the field and as the field's
            // placeholder.
            builder.AddMarkupContent(21, "<div class=\"alert alert-info\">Nombre del icono, puedes encontar iconos en el enlace de abajo</div>");
            AddFormElement(builder, 22, Loc["Menú Icono"], FormMode.Edit, "txt_ico", context.menuitem_icono, value => context.menuitem_icono = value, () => context.menuitem_icono, "Nombre del icono, puedes encontar iconos en el enlace de abajo");
            builder.AddMarkupContent(23, "<a href=\"https://fonts.google.com/icons?selected=Material+Icons\" target=\"_blank\">Ver lista de iconos</a>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Generic helper behind every plain field. It emits Label and Id, Mode and Placeholder
        /// only when they are given, then the Value, ValueChanged and ValueExpression triple. The
        /// optional attributes keep their fixed sequence numbers even when skipped, so the numbers
        /// of the attributes after them stay stable between renders.
        /// </summary>
        private void AddFormElement<TValue>(RenderTreeBuilder builder, int sequence, string label, FormMode? mode, string id, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, string? placeholder = null)
        {
            builder.OpenComponent<GAPFormElement<TValue>>(sequence);
            builder.AddComponentParameter(1, "Label", label);
            if (mode.HasValue)
                builder.AddComponentParameter(2, "Mode", mode.Value);
            builder.AddComponentParameter(3, "Id", id);
            if (placeholder != null)
                builder.AddComponentParameter(4, "Placeholder", placeholder);
            builder.AddComponentParameter(5, "Value", value);
            // EventCallback.Factory with this as receiver makes a value change re-render this
            // component after the setter runs.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same binding pattern as AddFormElement, but for the boolean flags in clause rows.
        /// display:block puts each switch on its own line inside its table cell.
        /// </summary>
        private void AddSwitch(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenComponent<RadzenSwitch>(sequence);
            builder.AddComponentParameter(1, "Style", "display:block;");
            builder.AddComponentParameter(2, "Value", value);
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddComponentParameter(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

    }

    
}
