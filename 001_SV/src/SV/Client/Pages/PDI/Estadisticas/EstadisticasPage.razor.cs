/*
 * Drives the staff statistics page: it loads the current user's academic years, then narrows the
 * choice down through subject, course and duration, and finally fetches and shows the statistics
 * for one course. The selection cascades. Picking an academic year picks that year's first
 * subject, which picks its first course, which picks its first duration and loads that course's
 * statistics. Each dropdown's ValueChanged callback writes the selected id into a field, and the
 * Change handlers read those fields rather than their own argument. The lists and selected ids
 * live in the component's fields and are shared between the handlers and BuildRenderTree, which
 * redraws from them.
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
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SV.Client.Pages.PDI.Estadisticas
{
    [Authorize(Roles = "admin,pdi")]
    [Route("/pdi/estadisticas")]
    public class EstadisticasPage : ComponentBase
    {
        [Inject]
        NotificationService notificationService { get; set; } = null;
        [Inject]
        WeldaFenPDIHttpService service { get; set; } = null;
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;
        [Inject]
        StateContainerService currentState { get; set; } = null;

        /// <summary>
        /// Academic years returned by the service, each holding its subjects and each subject
        /// holding its courses; stays null when the user has no UID or the request returns nothing.
        /// </summary>
        List<EstadisticasCursoAcademicoDTO> cursosAcademicos { get; set; }
        string selectedIdCursoAcademico = null;

        List<EstadisticasAsignaturaDTO> asignaturas;
        string selectedIdAsignatura = null;

        List<EstadisticasCursoDTO> cursos;
        string selectedIdCurso = null;

        /// <summary>
        /// All course entries that share the selected idnumber, one per duration; the duration
        /// dropdown is built from this list.
        /// </summary>
        List<EstadisticasCursoDTO> duraciones;
        string selectedDuracion = null;

        /// <summary>
        /// Null while nothing is loaded, which makes the page show the loading indicator; otherwise
        /// it is the DTO handed down to the statistics view.
        /// </summary>
        EstadisticasCursoDTO selectedCurso = null;
        string usuarioUid;

        string pagingSummaryFormat = "Página {0} de {1} (total {2})";
        bool isLoading = false;
        int count = 0;

        protected override async Task OnInitializedAsync()
        {
            // If no UID is stored, CargarCursosAcademicos does nothing, so selectedCurso stays
            // null and only the loading indicator is shown.
            this.usuarioUid = currentState.GetUsuarioUID();
            CargarCursosAcademicos();
        }
        /// <summary>
        /// Resets the year list and selection, fetches the years, selects the newest one and lets
        /// ChangeCursoAcademico run the rest of the cascade.
        /// </summary>
        private async void CargarCursosAcademicos()
        {
            cursosAcademicos = null;
            selectedIdCursoAcademico = null;

            if (!string.IsNullOrEmpty(usuarioUid))
            {
                var result = await service.GetEstadisticasCursosAcademicosAsync(usuarioUid);
                // An empty or failed result leaves cursosAcademicos null, so the year dropdown has
                // no data and the cascade never starts.
                if (result.Ok && result.Data != null && result.Data.Count > 0)
                {
                    //se ordenan los cursos académicos. id más alto en primera posición (ejemplo 20242025)
                    cursosAcademicos = result.Data.OrderByDescending(c => c.IdCursoAcademico).ToList();
                    selectedIdCursoAcademico = cursosAcademicos != null && cursosAcademicos.Count > 0 ? cursosAcademicos.First().IdCursoAcademico : null;
                    await ChangeCursoAcademico(selectedIdCursoAcademico);
                }

                // OnInitializedAsync does not await this method, so the first render can happen
                // before the data arrives; this call redraws the page once the cascade has
                // finished.
                StateHasChanged();
            }
        }
        /// <summary>
        /// Fetches statistics for the selected course and duration. A failed or empty response
        /// still yields a DTO, so the page moves past the loading state.
        /// </summary>
        private async Task CargarCurso()
        {
            isLoading = true;
            selectedCurso = null;
            // Uses the user, course idnumber and duration fields as they stand, so the cascade
            // must set selectedIdCurso and selectedDuracion before calling this.
            var result = await service.GetEstadisticasCursoAcademicoCursoAsync(usuarioUid, selectedIdCurso, selectedDuracion);
            if (result.Ok && result.Data != null)
            {
                selectedCurso = result.Data;

            }
            else
            {
                //se lanza la carga igualmente con un curso sin accesos
                selectedCurso = new EstadisticasCursoDTO();
            }
            isLoading = false;

            StateHasChanged();
        }
        /// <summary>
        /// Ignores its argument and reads selectedIdCursoAcademico, which the year dropdown's
        /// ValueChanged callback or CargarCursosAcademicos sets.
        /// </summary>
        async Task ChangeCursoAcademico(object selected)
        {
            // The null-conditional keeps asignaturas null when no year matches; then the rest of
            // the cascade is skipped and the previous lists stay as they were.
            asignaturas = cursosAcademicos.FirstOrDefault(ca => ca.IdCursoAcademico == selectedIdCursoAcademico)?.Asignaturas;
            if (asignaturas != null && asignaturas.Count > 0)
            {
                this.selectedIdAsignatura = asignaturas.First().IdAsignatura;
                await ChangeAsignatura(selectedIdAsignatura);
            }
        }
        async Task ChangeAsignatura(object selected)
        {
            if (asignaturas != null && asignaturas.Count > 0)
            {
                // Looks up the subject by the stored id, so a subject with no courses leaves the
                // previous course selection in place.
                cursos = asignaturas.FirstOrDefault(a => a.IdAsignatura == selectedIdAsignatura)?.Cursos;
                if (cursos != null && cursos.Count > 0)
                {
                    this.selectedIdCurso = cursos.First().idnumber; //idnumber es el id del curso en estadisticas
                    await ChangeCurso(selectedIdCurso);
                }
            }
        }

        /// <summary>
        /// Collects every entry whose idnumber matches the chosen course. For example, two entries
        /// with the same idnumber and different durations give two items, and the Temporalidad
        /// dropdown appears; a single entry hides it.
        /// </summary>
        async Task ChangeCurso(object selected)
        {
            if (cursos != null && cursos.Count > 0)
            {
                duraciones = cursos.Where(c => c.idnumber == selectedIdCurso).ToList();
                if (duraciones != null && duraciones.Count > 0)
                {
                    selectedDuracion = duraciones.First().duracion;
                    // Shows the list entry right away; CargarCurso then clears it and replaces it
                    // with the fetched statistics.
                    selectedCurso = duraciones.First();
                    selectedIdCurso = duraciones.First()?.idnumber;
                      await CargarCurso();
                }
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can diff between renders.
        /// The conditional blocks use their own ranges (55–69, 70–75, 76–79) so that showing or
        /// hiding them does not shift the others.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Loc["Mis Estadísticas"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n\r\n");

            builder.OpenElement(4, "h2");
            builder.AddContent(5, Loc["Mis Estadísticas"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n");

            builder.OpenComponent<RadzenCard>(7);
            builder.AddAttribute(8, "class", "mb-3");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenHeading>(10);
                card.AddAttribute(11, "Size", "H3");
                card.AddAttribute(12, "Text", Loc["Curso académico"].Value);
                card.AddAttribute(13, "class", "mt-3");
                card.CloseComponent();
                card.AddMarkupContent(14, "\r\n    ");
                card.OpenComponent<RadzenDropDown<string>>(15);
                card.AddAttribute(16, "Placeholder", Loc["Selecciona curso académico"].Value);
                card.AddAttribute(17, "Data", cursosAcademicos);
                // Change fires the cascade step for this level, while ValueChanged just below
                // keeps the field in sync, giving two-way binding on selectedIdCursoAcademico.
                card.AddAttribute(18, "Change", EventCallback.Factory.Create<object>(this, ChangeCursoAcademico));
                card.AddAttribute(19, "TextProperty", "DesCursoAcademico");
                card.AddAttribute(20, "ValueProperty", "IdCursoAcademico");
                card.AddAttribute(21, "Value", selectedIdCursoAcademico);
                card.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdCursoAcademico = value));
                card.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => selectedIdCursoAcademico));
                card.CloseComponent();
                card.AddMarkupContent(24, "\r\n\r\n    ");

                card.OpenComponent<RadzenHeading>(25);
                card.AddAttribute(26, "Size", "H3");
                card.AddAttribute(27, "Text", Loc["Asignaturas"].Value);
                card.AddAttribute(28, "class", "mt-3");
                card.CloseComponent();
                card.AddMarkupContent(29, "\r\n    ");
                card.OpenComponent<RadzenDropDown<string>>(30);
                card.AddAttribute(31, "Placeholder", Loc["Selecciona asignatura"].Value);
                card.AddAttribute(32, "Data", asignaturas);
                card.AddAttribute(33, "Change", EventCallback.Factory.Create<object>(this, ChangeAsignatura));
                card.AddAttribute(34, "TextProperty", "DesAsignatura");
                card.AddAttribute(35, "ValueProperty", "IdAsignatura");
                card.AddAttribute(36, "Value", selectedIdAsignatura);
                card.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdAsignatura = value));
                card.AddAttribute(38, "ValueExpression", (Expression<Func<string>>)(() => selectedIdAsignatura));
                card.CloseComponent();
                card.AddMarkupContent(39, "\r\n\r\n    ");

                card.OpenComponent<RadzenHeading>(40);
                card.AddAttribute(41, "Size", "H3");
                card.AddAttribute(42, "Text", Loc["Curso Campus Virtual"].Value);
                card.AddAttribute(43, "class", "mt-3");
                card.CloseComponent();
                card.AddMarkupContent(44, "\r\n    ");
                card.OpenComponent<RadzenDropDown<string>>(45);
                card.AddAttribute(46, "Change", EventCallback.Factory.Create<object>(this, ChangeCurso));
                card.AddAttribute(47, "Placeholder", Loc["Selecciona curso"].Value);
                // The course dropdown shows shortname but keys on idnumber, so entries that differ
                // only in duration share one value.
                card.AddAttribute(48, "Data", cursos);
                card.AddAttribute(49, "TextProperty", "shortname");
                card.AddAttribute(50, "ValueProperty", "idnumber");
                card.AddAttribute(51, "class", "form-select");
                card.AddAttribute(52, "Value", selectedIdCurso);
                card.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedIdCurso = value));
                card.AddAttribute(54, "ValueExpression", (Expression<Func<string>>)(() => selectedIdCurso));
                card.CloseComponent();

                // Drawn only when the chosen course has more than one duration; with one, the
                // default chosen in ChangeCurso is used silently.
                if (duraciones != null && duraciones.Count > 1)
                {
                    card.OpenComponent<RadzenHeading>(55);
                    card.AddAttribute(56, "Size", "H3");
                    card.AddAttribute(57, "Text", Loc["Temporalidad"].Value);
                    card.AddAttribute(58, "class", "mt-3");
                    card.CloseComponent();
                    card.AddMarkupContent(59, "\r\n        ");
                    card.OpenComponent<RadzenDropDown<string>>(60);
                    // Picking a duration reloads statistics directly through CargarCurso, since
                    // selectedDuracion is already set by ValueChanged and the course does not
                    // change.
                    card.AddAttribute(61, "Change", EventCallback.Factory.Create<object>(this, CargarCurso));
                    card.AddAttribute(62, "Placeholder", Loc["Selecciona temporalidad"].Value);
                    card.AddAttribute(63, "Data", duraciones);
                    card.AddAttribute(64, "TextProperty", "duracion");
                    card.AddAttribute(65, "ValueProperty", "duracion");
                    card.AddAttribute(66, "class", "form-select");
                    card.AddAttribute(67, "Value", selectedDuracion);
                    card.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedDuracion = value));
                    card.AddAttribute(69, "ValueExpression", (Expression<Func<string>>)(() => selectedDuracion));
                    card.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // Loading state: shown before the first course is picked and while CargarCurso is
            // running.
            if (selectedCurso == null)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "m-4");
                builder.OpenComponent<LoadingComponent>(72);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (string.IsNullOrEmpty(selectedCurso.idnumber))
            {
                // A loaded DTO with a null or empty idnumber means there is nothing to show, so
                // the message replaces the statistics view.
                builder.OpenElement(73, "p");
                builder.AddAttribute(74, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                builder.AddContent(75, Loc["No hay datos para mostrar."].Value);
                builder.CloseElement();
            }
            else
            {
                // Passes the loaded course down as a cascading value; descendants declaring a
                // matching CascadingParameter receive it and re-render when it changes.
                builder.OpenComponent<CascadingValue<EstadisticasCursoDTO>>(76);
                builder.AddAttribute(77, "Value", selectedCurso);
                builder.AddAttribute(78, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<EstadisticasCursoComponent>(79);
                    content.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
