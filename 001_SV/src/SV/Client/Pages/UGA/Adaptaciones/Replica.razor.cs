/*
 * Holds the injected services and the page state for choosing a student, a source plan and a
 * target plan. Each list has its own loading flag, and the selections stay null until a value is
 * chosen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.Client.Shared.TALDALIOComponents;

namespace SV.Client.Pages.UGA.Adaptaciones
{
    public partial class Replica
    {
        /// <summary>
        /// Blazor fills the injected properties after construction; null! only silences the
        /// nullable warning until then.
        /// </summary>
        [Inject]
        DialogService dialogService { get; set; } = null!;

        [Inject]
        EstudiantesHttpService serviceEstudiantes { get; set; } = null!;

        [Inject]
        ProcesosUGAHttpService service { get; set; } = null!;

        [Inject]
        NotificationService notificationService { get; set; } = null!;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// null! means this must be assigned before any use.
        /// </summary>
        private TALDALIOEventConsole resultConsole = null!;

        private bool loadingAlumnos = false;

        private List<AlumnoDTO>? alumnos;

        private AlumnoDTO? selectedAlumno;

        private List<PlanDTO>? planesOrigen;

        /// <summary>
        /// Plans are selected by id string, while the student is held as the whole AlumnoDTO.
        /// </summary>
        private string? selectedIdPlanOrigen;

        private bool loadingOrigenes = false;

        private List<PlanDTO>? planesDestino;

        private string? selectedIdPlanDestino;

        private bool loadingDestinos = false;

        private bool accionIniciada = false;
    }
}
