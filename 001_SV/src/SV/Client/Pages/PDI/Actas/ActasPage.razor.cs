/*
 * Blazor page for the admin and pdi roles that lets the signed-in user pick a course, a subject
 * and a group, then lists the matching actas in a paged, filterable grid. The render tree is built
 * by hand: a card holds three dropdowns made by RenderSelector, and below it sits either a loading
 * component while actas is null or a grid whose columns come from RenderColumn and whose rows
 * expand into ActaComponent. Loading runs as a cascade. Courses are fetched on init, and each step
 * selects the first item of the next level and calls its loader, ending in CargarActas. The
 * loaders share the selection fields and the actas list, and they keep fetched convocatorias and
 * subjects on the course object so later selections reuse them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace SV.Client.Pages.PDI.Actas
{
    [Authorize(Roles = "admin,pdi")]
    [Route("/pdi/actas")]
    public class ActasPage: ComponentBase
    {
        /// <summary>
        /// Besides feeding the first dropdown, each CursoDTO in this list serves as a cache: its
        /// Convocatorias and Asignaturas are filled in the first time that course is loaded.
        /// </summary>
        private List<CursoDTO> cursos;
        private List<ConvocatoriaDTO> convocatorias { get; set; }
        private List<AsignaturaDTO> asignaturas { get; set; }
        private List<GrupoDTO> grupos { get; set; }

        /// <summary>
        /// Each holds the Id of the chosen item, matching the dropdown's ValueProperty, or null
        /// when that level has nothing to select.
        /// </summary>
        private string selectedCurso;
        private string selectedConvocatoria;
        private string selectedAsignatura;
        private string selectedGrupo;

        /// <summary>
        /// These two identify the user in every service call; both are read once from the state
        /// container during initialization.
        /// </summary>
        private int tipoDocumento;
        private string documento;

        /// <summary>
        /// The card with the selectors is always rendered. Only the area below it switches between
        /// the loading component and the grid, depending on whether actas is null.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Loc["Mis Actas"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n\r\n");
            builder.OpenElement(4, "h2");
            builder.AddContent(5, Loc["Mis Actas"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n");

            builder.OpenComponent<RadzenCard>(7);
            builder.AddComponentParameter(8, "class", "mb-3");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(card =>
            {
                // Each RenderSelector call starts its sequence numbers at 0, so wrapping it in its
                // own region keeps those numbers from clashing with the ones in this fragment or
                // in the other selector calls.
                card.OpenRegion(10);
                RenderSelector(card, Loc["Curso Académico"].Value, Loc["Selecciona curso"].Value, cursos,
                    selectedCurso, value => selectedCurso = value, () => selectedCurso, ChangeCurso);
                card.CloseRegion();
                card.AddMarkupContent(11, "\r\n    ");
                card.OpenRegion(12);
                RenderSelector(card, Loc["Asignatura"].Value, Loc["Selecciona asignatura"].Value, asignaturas,
                    selectedAsignatura, value => selectedAsignatura = value, () => selectedAsignatura, ChangeAsignatura);
                card.CloseRegion();
                card.AddMarkupContent(13, "\r\n    ");
                card.OpenRegion(14);
                RenderSelector(card, Loc["Grupo"].Value, Loc["Selecciona grupo"].Value, grupos,
                    selectedGrupo, value => selectedGrupo = value, () => selectedGrupo, ChangeGrupo);
                card.CloseRegion();
            }));
            builder.CloseComponent();

            // Every loader sets actas to null before it works, so this spinner marks any cascade
            // still in progress.
            if (actas == null)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(22);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<RadzenDataGrid<ActaDTO>>(23);
                builder.AddComponentParameter(24, "Data", actas);
                builder.AddComponentParameter(25, "IsLoading", isLoading);
                builder.AddComponentParameter(26, "AllowPaging", true);
                builder.AddComponentParameter(27, "PageSize", 10);
                builder.AddComponentParameter(28, "PagerHorizontalAlign", HorizontalAlign.Center);
                builder.AddComponentParameter(29, "ShowPagingSummary", true);
                // The grid fills {0} with the current page, {1} with the page count and {2} with
                // the row count. With 23 rows and PageSize 10 the text reads "Página 1 de 3 (total
                // 23 estudiantes)".
                builder.AddComponentParameter(30, "PagingSummaryFormat", "Página {0} de {1} (total {2} estudiantes)");
                builder.AddComponentParameter(31, "AllowFiltering", true);
                builder.AddComponentParameter(32, "FilterMode", FilterMode.Advanced);
                builder.AddComponentParameter(33, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddComponentParameter(34, "AllowSorting", true);
                builder.AddComponentParameter(35, "AllowMultiColumnSorting", true);
                builder.AddAttribute(36, "EmptyTemplate", (RenderFragment)(empty =>
                {
                    empty.OpenElement(37, "p");
                    empty.AddAttribute(38, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    empty.AddContent(39, Loc["No hay datos para mostrar."].Value);
                    empty.CloseElement();
                }));
                // Renders the expandable detail of a row by handing that row's ActaDTO to
                // ActaComponent.
                builder.AddAttribute(40, "Template", (RenderFragment<ActaDTO>)(acta => detail =>
                {
                    detail.OpenComponent<ActaComponent>(41);
                    detail.AddComponentParameter(42, "Acta", acta);
                    detail.CloseComponent();
                }));
                builder.AddAttribute(43, "Columns", (RenderFragment)(columns =>
                {
                    // Each RenderColumn call restarts its own numbering at 0, so it gets a region
                    // just as the selectors do. The dotted property paths read the Descripcion of
                    // the nested objects on each ActaDTO.
                    columns.OpenRegion(44);
                    RenderColumn(columns, "Convocatoria.Descripcion", Loc["Convocatoria"].Value);
                    columns.CloseRegion();
                    columns.AddMarkupContent(45, "\r\n            ");
                    columns.OpenRegion(46);
                    RenderColumn(columns, "Curso.Descripcion", Loc["Curso"].Value);
                    columns.CloseRegion();
                    columns.AddMarkupContent(47, "\r\n            ");
                    columns.OpenRegion(48);
                    RenderColumn(columns, "Asignatura.Descripcion", Loc["Asignatura"].Value);
                    columns.CloseRegion();
                    columns.AddMarkupContent(49, "\r\n            ");
                    columns.OpenRegion(50);
                    RenderColumn(columns, "Grupo.Descripcion", Loc["Grupo"].Value);
                    columns.CloseRegion();
                    columns.AddMarkupContent(51, "\r\n            ");
                    columns.OpenRegion(52);
                    RenderColumn(columns, "fecha_apertura", Loc["Fecha Ap."].Value);
                    columns.CloseRegion();
                    columns.AddMarkupContent(53, "\r\n            ");
                    columns.OpenRegion(54);
                    RenderColumn(columns, "publicada", Loc["Publicada"].Value);
                    columns.CloseRegion();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds one labelled dropdown. The items in data must expose Descripcion and Id, because
        /// the dropdown shows the first and binds the second as a string. Value, ValueChanged and
        /// ValueExpression together make the two-way binding: setValue writes the choice into the
        /// page field that the loaders read, and change starts the next loading step.
        /// </summary>
        private void RenderSelector(RenderTreeBuilder builder, string titulo, string placeholder, IEnumerable data,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression, Func<object, Task> change)
        {
            builder.OpenComponent<TALDALIORow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<TALDALIOColumn>(2);
                row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenHeading>(4);
                    column.AddComponentParameter(5, "Size", "H3");
                    column.AddComponentParameter(6, "Text", titulo);
                    column.CloseComponent();
                    column.AddMarkupContent(7, "\r\n            ");
                    column.OpenComponent<RadzenDropDown<string>>(8);
                    column.AddComponentParameter(9, "Change", EventCallback.Factory.Create<object>(this, change));
                    column.AddComponentParameter(10, "Placeholder", placeholder);
                    column.AddComponentParameter(11, "Data", data);
                    column.AddComponentParameter(12, "TextProperty", "Descripcion");
                    column.AddComponentParameter(13, "ValueProperty", "Id");
                    column.AddComponentParameter(14, "class", "form-select");
                    column.AddComponentParameter(15, "Value", value);
                    column.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                    column.AddComponentParameter(17, "ValueExpression", valueExpression);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it reads no page state. Its numbers start at 0, which the caller's
        /// surrounding region allows.
        /// </summary>
        private static void RenderColumn(RenderTreeBuilder builder, string property, string title)
        {
            builder.OpenComponent<RadzenDataGridColumn<ActaDTO>>(0);
            builder.AddComponentParameter(1, "Property", property);
            builder.AddComponentParameter(2, "Title", title);
            builder.CloseComponent();
        }

        /// <summary>
        /// CargarCursos is async void, so the call returns at its first await and initialization
        /// does not wait for the courses. That is why CargarCursos calls StateHasChanged itself
        /// once its requests finish.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            tipoDocumento = currentState.GetUsuarioTipoDocumento();
            documento = currentState.GetUsuarioDocumento();

            CargarCursos();
        }

        /// <summary>
        /// The argument is ignored; the loaders read selectedCurso. Convocatorias are loaded first
        /// because the cascade started by CargarAsignaturas ends in CargarActas, which makes one
        /// request per entry in convocatorias.
        /// </summary>
        private async Task ChangeCurso(object selected)
        {
            await CargarConvocatorias();
            await CargarAsignaturas();
        }

        private async Task ChangeAsignatura(object selected)
        {
            await CargarGrupos();
        }

        private async Task ChangeGrupo(object selected)
        {
            await CargarActas();
        }

        /// <summary>
        /// Clears every level of selection and sets actas to null so the spinner shows. When
        /// documento is empty no request is sent, everything stays null and no re-render is asked
        /// for.
        /// </summary>
        private async void CargarCursos()
        {
            cursos = null;
            selectedCurso = null;
            asignaturas = null;
            selectedAsignatura = null;
            grupos = null;
            selectedGrupo = null;
            actas = null;

            if (!String.IsNullOrEmpty(documento))
            {
                var result = await service.GetActasCursosAsync(tipoDocumento, documento);
                // Data is stored even when Ok is false. The cascade to the first course runs only
                // on success.
                cursos = result.Data;
                if (result.Ok)
                {
                    // Example: with courses whose Ids are "A" and "B", "A" is selected and its
                    // convocatorias and subjects load. An empty list leaves selectedCurso null,
                    // and the later loaders then find nothing to select.
                    selectedCurso = cursos != null && cursos.Count > 0 ? cursos[0].Id : null;
                    await ChangeCurso(selectedCurso);
                }

                StateHasChanged();
            }
        }

        private async Task CargarAsignaturas()
        {
            asignaturas = null;
            selectedAsignatura = null;
            grupos = null;
            selectedGrupo = null;
            actas = null;

            // FindIndex looks up the position of the selected course so the subjects fetched for
            // it can be written back onto that same CursoDTO.
            if (cursos != null && cursos.Count > 0 && !String.IsNullOrEmpty(selectedCurso))
            {
                int idx = cursos.FindIndex((c) => c.Id == selectedCurso);
                asignaturas = cursos[idx].Asignaturas;
                // A null or empty cached list both lead to a new request, so a course whose
                // subjects came back empty is asked again each time it is selected.
                if (asignaturas == null || asignaturas.Count == 0)
                {
                    var result = await service.GetActasAsignaturasAsync(tipoDocumento, documento, selectedCurso);
                    if (result.Ok)
                    {
                        asignaturas = result.Data;
                        cursos[idx].Asignaturas = asignaturas;
                    }
                }
                if (asignaturas != null && asignaturas.Count > 0)
                {
                    selectedAsignatura = asignaturas.First().Id;
                    ChangeAsignatura(selectedAsignatura);
                }
            }
            // With no subject to select, nothing downstream will assign actas, so an empty list
            // makes the grid show its empty message instead of the spinner.
            if (selectedAsignatura == null) actas = new List<ActaDTO>();
            StateHasChanged();
        }

        /// <summary>
        /// Makes no request: the groups come from the Grupos list already on the selected subject.
        /// A selectedAsignatura that matches no subject leaves grupos null through the
        /// null-conditional.
        /// </summary>
        private async Task CargarGrupos()
        {
            grupos = null;
            selectedGrupo = null;
            actas = null;

            if (asignaturas != null && asignaturas.Count > 0)
            {
                grupos = asignaturas.Find((a) => a.Id == selectedAsignatura)?.Grupos;
                if (grupos != null && grupos.Count > 0)
                {                    
                    selectedGrupo = grupos.First().Id;
                    ChangeGrupo(selectedGrupo);
                }
            }
            // Same reasoning as in CargarAsignaturas: with no group, CargarActas never runs, so an
            // empty list replaces the null.
            if (selectedGrupo == null) actas = new List<ActaDTO>();
        }

        private async Task CargarConvocatorias()
        {
            convocatorias = null;
            actas = null;

            if (!String.IsNullOrEmpty(documento) && !String.IsNullOrEmpty(selectedCurso))
            {
                // A null course list gives -1 through the null-coalescing operator. The method
                // then returns, leaving convocatorias null, and CargarActas would make no
                // requests.
                int idx = cursos?.FindIndex((c) => c.Id == selectedCurso) ?? -1;
                if (idx < 0) return;

                // Only a null list triggers a request, so an empty list that was cached earlier is
                // kept. After a failed request the course stays null and is asked again the next
                // time it is selected.
                if (cursos[idx].Convocatorias == null)
                {
                    var result = await service.GetActasConvocatoriasAsync(tipoDocumento, documento, selectedCurso);
                    if (result.Ok && cursos != null)
                    {
                        cursos[idx].Convocatorias = result.Data;
                    }
                }
                convocatorias = cursos[idx].Convocatorias;
            }
        }

        private bool isLoading = false;
        /// <summary>
        /// Starts as an empty list, not null, so the grid (with its empty message) shows at first.
        /// Once any loader sets it to null, the loading spinner shows until CargarActas, or a loader
        /// left with no subject or group to select, assigns a list again.
        /// </summary>
        private List<ActaDTO> actas = new List<ActaDTO>();

        private async Task CargarActas()
        {
            // Setting actas to null switches the page to the loading component until the merged
            // list is assigned below.
            actas = null;
            isLoading = true;

            if (!String.IsNullOrEmpty(selectedCurso) &&
                !String.IsNullOrEmpty(selectedAsignatura) &&
                !String.IsNullOrEmpty(selectedGrupo))
            {
                // Results are keyed by convocatoria Id, so two entries with the same Id keep only
                // the later response.
                Dictionary<string, SV.SharedMain.DTO.Comun.ServiceResult<List<ActaDTO>>> actasPorConvocatoria = new Dictionary<string, SV.SharedMain.DTO.Comun.ServiceResult<List<ActaDTO>>>();
                // Requests run one after another, each awaited, with one request per convocatoria
                // of the selected course.
                for (int i = 0; i < (convocatorias?.Count ?? 0); i++)
                {
                    actasPorConvocatoria[convocatorias[i].Id] = await service.GetActasAsync(
                        tipoDocumento, documento,
                        selectedCurso, convocatorias[i].Id, selectedGrupo, selectedAsignatura);
                }

                // Failed responses and null Data are dropped, and the rest are concatenated in
                // convocatoria order. Example: three convocatorias returning 3 rows, 2 rows and a
                // failure give 5 rows.
                actas = actasPorConvocatoria.Values.Where((x) => x.Ok && x.Data != null).SelectMany((a) => a.Data).ToList();
            }

            isLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Source of the four GetActas* requests; each returns a result carrying Ok and Data.
        /// </summary>
        [Inject] private WeldaFenPDIHttpService service { get; set; } = null!;
        [Inject] private NotificationService notificationService { get; set; } = null!;
        /// <summary>
        /// Supplies the signed-in user's document type and document, read in OnInitializedAsync.
        /// </summary>
        [Inject] private StateContainerService currentState { get; set; } = null!;
        /// <summary>
        /// Looks up display text using the Spanish source strings as keys; the page reads .Value
        /// for each one.
        /// </summary>
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
    }
}
