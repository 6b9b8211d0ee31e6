/*
 * Extends the shared subject fields with call and enrolment text, plus the subject's activity
 * groups.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Matriculas;

public class MatriculasAsignaturaDTO : AsignaturaDTO
{
    public string? Convocatorias { get; set; }
    public string? Matriculas { get; set; }
    public List<MatriculasActividadDTO>? Actividades { get; set; }
}
