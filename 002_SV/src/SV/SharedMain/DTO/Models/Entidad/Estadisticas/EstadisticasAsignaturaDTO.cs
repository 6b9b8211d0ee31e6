/*
 * Groups the per-course statistics rows of one subject under the subject's id and description.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;

public class EstadisticasAsignaturaDTO
{
	public string? IdAsignatura { get; set; }
	public string? DesAsignatura { get; set; }
	public List<EstadisticasCursoDTO>? Cursos { get; set; }
}
