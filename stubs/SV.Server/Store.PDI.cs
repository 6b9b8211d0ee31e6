// Stand-in for the teaching staff's data in the university back end, which can't be had here:
// grade reports, tutoring hours, tutees, timetable periods, virtual campus subjects, surveys and
// statistics of the seeded teachers, read from seed.json.
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using SV.SharedMain.DTO.Models.Entidad.Encuestas;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;

namespace SV.Server;

public sealed partial class Store
{
    /// <summary>Personal and work data of each teacher, keyed by usuario.</summary>
    public List<ProfesorDTO> Profesores { get; set; } = [];
    public List<ActaProfesor> ActasProfesores { get; set; } = [];
    public List<HorarioTutoriaDTO> Tutorias { get; set; } = [];
    public List<Tutela> Tutelas { get; set; } = [];
    public List<ProgresoAlumno> ProgresosAlumnos { get; set; } = [];
    public List<HorarioProfesor> HorariosProfesores { get; set; } = [];
    /// <summary>Active course of the virtual campus process; empty when the process is off.</summary>
    public string CVCursoActivo { get; set; } = "";
    public List<CVAsignaturaProfesor> CVAsignaturas { get; set; } = [];
    public List<ProfesorEncuestaDTO> Encuestas { get; set; } = [];
    public List<EstadisticaAcademicaDTO> EstadisticasAcademicas { get; set; } = [];
    /// <summary>Virtual campus statistics of each course (idnumber) and period; username is the teacher's.</summary>
    public List<EstadisticasCursoDTO> EstadisticasCursos { get; set; } = [];
}

/// <summary>A grade report of the teacher with that document.</summary>
public record ActaProfesor(string documento, ActaDTO acta);

/// <summary>The teacher with that document tutors this student.</summary>
public record Tutela(string documento, PersonaBaseDTO alumno);

/// <summary>Progress summary of one plan of the student with that document.</summary>
public record ProgresoAlumno(string documento, ProgresoResumenPlanDTO plan);

/// <summary>A weekly period of the timetable of the teacher with that document.</summary>
public record HorarioProfesor(string documento, ProfesorHorarioPeriodoDTO periodo);

/// <summary>A subject of the teacher (idg_riu) in a virtual campus course, with its groups and courses.</summary>
public record CVAsignaturaProfesor(long idg_riu, string curso, CVAsignaturaDTO asignatura);
