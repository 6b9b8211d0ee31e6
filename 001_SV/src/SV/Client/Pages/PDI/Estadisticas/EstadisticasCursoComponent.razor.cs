/*
 * Turns the course statistics passed down from an ancestor into values for display. Each time
 * parameters are set, it works out the share of students and of teachers who accessed the course,
 * rounded down to whole percents. It also builds four chart series from the monthly usage records.
 * Nothing is fetched, so the injected services are not used by this logic.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using SV.Client.Models;
using SV.Client.Services;
using SV.Client.Shared;
using SV.SharedMain;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using System.Net.Http.Json;
using System.Security.Claims;

namespace SV.Client.Pages.PDI.Estadisticas
{

    [Authorize(Roles = $"admin,pdi")]
    public partial class EstadisticasCursoComponent : ComponentBase
    {
        [Inject] NotificationService notificationService { get; set; } = null!;
        [Inject] StateContainerService currentState { get; set; }
        [Inject] WeldaFenPDIHttpService service { get; set; } = null!;
        [Inject] IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// When this is null, OnParametersSet leaves every percentage and series as it was.
        /// </summary>
        [CascadingParameter] protected EstadisticasCursoDTO? Curso { get; set; }

        /// <summary>
        /// Each series gets one point per CertificadoUso entry, in that order, labelled "mes-anio".
        /// </summary>
        private List<GraficoSerieItem> serieAlumnosMes;
        private List<GraficoSerieItem> serieAlumnosDiaMes;
        private List<GraficoSerieItem> serieProfesoresMes;
        private List<GraficoSerieItem> serieProfesoresDiaMesDist;


        /// <summary>
        /// Whole-number percentages, 0 until a course with a non-zero count arrives.
        /// </summary>
        double porcentajeAccesoAlumno = 0;
        double porcentajeAccesoProfesor = 0;


        #region Methods
        protected override void OnParametersSet()
        {
            if (Curso != null)
            {
                // Skipping a zero count avoids dividing by zero, and the previous percentage is
                // kept.
                if (Curso.nAlumnosCurso > 0)
                {
                    porcentajeAccesoAlumno = ((Curso.nAlumnosDistinAcceso * 1.0) / (Curso.nAlumnosCurso * 1.0) * 1.0) * 100.0;
                    // For example, 7 of 9 students gives 77.78, which floors to 77.
                    porcentajeAccesoAlumno = Math.Floor(porcentajeAccesoAlumno);
                }
                if (Curso.nProfesoresCurso > 0)
                {
                    porcentajeAccesoProfesor = ((Curso.nProfesoresDistinAcceso * 1.0) / (Curso.nProfesoresCurso * 1.0)) * 100.0;
                    porcentajeAccesoProfesor = Math.Floor(porcentajeAccesoProfesor);
                }

                // This series holds a monthly percentage, while the teacher series below holds a
                // raw access count.
                serieAlumnosMes = Curso.CertificadoUso
                    .Select(c => new GraficoSerieItem()
                    {
                        Category = $"{c.mes}-{c.anio}",
                        ItemValue = c.porcentajeAlumnosAccesoMes
                    })
                    .ToList();



                serieProfesoresMes = Curso.CertificadoUso.Select(c => new GraficoSerieItem()
                {
                    Category = $"{c.mes}-{c.anio}",
                    ItemValue = c.nAccesoTotalesProfesorMes
                }).ToList();

                serieAlumnosDiaMes = Curso.CertificadoUso
                    .Select(c => new GraficoSerieItem()
                    {
                        Category = $"{c.mes}-{c.anio}",
                        ItemValue = c.nAlumnosDiaMes
                    })
                    .ToList();

                serieProfesoresDiaMesDist = Curso.CertificadoUso
                    .Select(c => new GraficoSerieItem()
                    {
                        Category = $"{c.mes}-{c.anio}",
                        ItemValue = c.nDiasDistintosAccesoProfesorMes
                    })
                    .ToList();
            }
        }

        #endregion
    }
}
