/*
 * One subject line in a student's progress record; credits, grade and mark are text, so no numeric
 * format is imposed.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Progreso;

public class ProgresoAsignaturaDTO
{
    public string? Id { get; set; }
    public string? Descripcion { get; set; }
    public string? Creditos { get; set; }
    public string? Tipo { get; set; }
    public string? Curso { get; set; }
    public string? CursoAcademico { get; set; }
    public string? Convocatoria { get; set; }
    public string? Calificacion { get; set; }
    public string? Nota { get; set; }
}
