/*
 * Top of the statistics tree: an academic year holding subjects, each of which holds per-course
 * rows.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;

public class EstadisticasCursoAcademicoDTO
{
	public string? IdCursoAcademico { get; set; }
	public string? DesCursoAcademico { get; set; }
	public List<EstadisticasAsignaturaDTO>? Asignaturas { get; set; }
}
