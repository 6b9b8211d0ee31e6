/*
 * Loads the signed-in user's academic statistics once and drives four cascading filters over them:
 * academic year, subject, group and plan. CargarDatos fetches the rows, builds the year list and
 * passes the newest year to ChangeCurso. Each Change method clears the levels below it, rebuilds
 * the next list from the rows matching the current selections, selects that list's first entry and
 * calls the next level down. ChangePlan ends the chain by picking the statistics row that matches
 * all four selections. All levels share datos and the selected fields, so a change at any level
 * refreshes every level beneath it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json.Linq;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using CursoDTO = SV.SharedMain.DTO.Models.Entidad.Actas.CursoDTO;
using AsignaturaDTO = SV.SharedMain.DTO.Models.Entidad.Actas.AsignaturaDTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SV.Client.Pages.PDI.EstadisticasAcademicas
{
    [Authorize(Roles = "pdi")]
    [Route("/pdi/estadisticasacademicas")]
    public partial class EstadisticasAcademicasPage
    {
        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private StateContainerService currentState { get; set; } = null!;
        [Inject]
        private ProfesoresHttpService service { get; set; } = null!;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;

        string pagingSummaryFormat = "Página {0} de {1} (total {2})";

        bool isLoading = false;
        int count = 0;

        string usuarioUid = null;

        /// <summary>
        /// Every row returned for the user; all filter lists and the shown statistics are derived
        /// from it in memory without further requests.
        /// </summary>
        private List<EstadisticaAcademicaDTO> datos { get; set; }

        private List<CursoDTO> cursos;
        string selectedCurso;

        private List<AsignaturaDTO> asignaturas;
        string selectedIdAsignatura;

        private List<GrupoDTO> grupos;
        string selectedGrupo;

        private List<PlanDTO> planes;
        string selectedPlan;

        private EstadisticaAcademicaDTO estadisticas { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The request in CargarDatos only runs when this id is non-empty; otherwise no data is
            // loaded and the filters end up with no options.
            usuarioUid = currentState.GetUsuarioUID();

            CargarDatos();
        }

        private async void CargarDatos()
        {
            // Clearing all derived state first means an empty or failed response leaves no lists
            // from an earlier load.
            datos = null;
            cursos = null;
            asignaturas = null;
            grupos = null;
            planes = null;
            estadisticas = null;


            if (!string.IsNullOrEmpty(usuarioUid))
            {
                var result = await service.GetEstadisticasAcademicasAsync(usuarioUid);

                if (result.Ok && result.Data != null)
                {
                    datos = result.Data;

                    // Years come from anio_aca, used as both id and label, and DistinctBy keeps
                    // one entry per year.
                    var queryCursos = datos.Select(d => new CursoDTO { Id = d.anio_aca, Descripcion = d.anio_aca }).DistinctBy(c => c.Id);
                    if (queryCursos != null && queryCursos.Count() > 0)
                    {
                        // Descending string order puts the latest year first: rows for 2023 and
                        // 2024 give [2024, 2023], and 2024 is preselected.
                        cursos = queryCursos.OrderByDescending(c => c.Id).ToList();
                        selectedCurso = cursos.FirstOrDefault()?.Id;
                    }
                }
            }

            // This runs even when nothing loaded; with a null year the subject list becomes empty
            // and the cascade continues with the remaining selections.
            ChangeCurso(selectedCurso);

            StateHasChanged();
        }
        private async Task ChangeCurso(object selected)
        {
            asignaturas = null;
            grupos = null;
            planes = null;
            estadisticas = null;

            if (selected == null)
            {
                selectedCurso = null;
                asignaturas = new List<AsignaturaDTO>();
            }
            else
            {
                // Interpolation turns whatever the dropdown passes into the string form compared
                // against anio_aca below.
                selectedCurso = $"{selected}";
                asignaturas = null;

                var queryAsignaturas = datos != null ? datos.Where(d => d.anio_aca == selectedCurso) : null;

                if (queryAsignaturas != null && queryAsignaturas.Count() > 0)
                {
                    // Subjects are keyed by cod_asignatura, labelled by des_asignatura and sorted
                    // by label, so the alphabetically first subject becomes the selection.
                    asignaturas = queryAsignaturas.Select(d => new AsignaturaDTO { Id = d.cod_asignatura, Descripcion = d.des_asignatura }).DistinctBy(a => a.Id).OrderBy(a => a.Descripcion).ToList();
                    selectedIdAsignatura = asignaturas.FirstOrDefault()?.Id;
                }
                else
                {
                    asignaturas = new List<AsignaturaDTO>();
                }
            }

            // Continuing the cascade rebuilds groups, plans and statistics for the newly selected
            // subject.
            await ChangeAsignatura(selectedIdAsignatura);

            StateHasChanged();
        }
        private async Task ChangeAsignatura(object selected)
        {
            grupos = null;
            planes = null;
            estadisticas = null;

            if (selected == null)
            {
                selectedIdAsignatura = null;
                grupos = new List<GrupoDTO>();
            }
            else
            {
                selectedIdAsignatura = selected.ToString();

                // Filtering on both year and subject keeps out groups of the same subject code
                // from other years.
                var queryGrupos = datos != null ? datos.Where(d => d.anio_aca == selectedCurso && d.cod_asignatura == selectedIdAsignatura) : null;

                if (queryGrupos != null && queryGrupos.Count() > 0)
                {
                    // The group value serves as both id and label.
                    grupos = queryGrupos.Select(d => new GrupoDTO { Id = d.grupo, Descripcion = d.grupo }).DistinctBy(g => g.Id).OrderBy(a => a.Descripcion).ToList();
                    selectedGrupo = grupos.FirstOrDefault()?.Id;
                }
                else
                {
                    grupos = new List<GrupoDTO>();
                }
            }

            await ChangeGrupo(selectedGrupo);

            StateHasChanged();
        }
        private async Task ChangeGrupo(object selected)
        {
            planes = null;
            estadisticas = null;

            // On a null group, planes stays null rather than becoming an empty list, unlike the
            // levels above.
            if (selected == null)
            {
                selectedGrupo = null;
            }
            else
            {
                selectedGrupo = selected.ToString();

                var queryPlanes = datos != null ? datos.Where(d => d.anio_aca == selectedCurso && d.cod_asignatura == selectedIdAsignatura && d.grupo == selectedGrupo) : null;

                if (queryPlanes != null && queryPlanes.Count() > 0)
                {
                    // Plans are keyed by cod_plan and sorted by des_plan, so the first plan by
                    // description is preselected.
                    planes = queryPlanes.Select(d => new PlanDTO { Id = d.cod_plan, Descripcion = d.des_plan }).DistinctBy(p => p.Id).OrderBy(a => a.Descripcion).ToList();
                    selectedPlan = planes.FirstOrDefault()?.Id;
                }
                else
                {
                    planes = new List<PlanDTO>();
                }
            }

            await ChangePlan(selectedPlan);

            StateHasChanged();
        }
        private async Task ChangePlan(object selected)
        {
            estadisticas = null;

            if (selected == null)
            {

                selectedPlan = null;
                // A blank record is shown when no plan is selected.
                estadisticas = new EstadisticaAcademicaDTO();
            }
            else
            {
                selectedPlan = selected.ToString();
                estadisticas = null;

                // Matches on all four selections; if several rows match, only the first one is
                // displayed.
                var queryEstadisticas = datos != null ? datos.Where(d => d.anio_aca == selectedCurso && d.cod_asignatura == selectedIdAsignatura && d.grupo == selectedGrupo && d.cod_plan == selectedPlan) : null;

                if (queryEstadisticas != null && queryEstadisticas.Count() > 0)
                    estadisticas = queryEstadisticas.FirstOrDefault();
                else
                    estadisticas = new EstadisticaAcademicaDTO();
            }

            StateHasChanged();
        }
    }
}
