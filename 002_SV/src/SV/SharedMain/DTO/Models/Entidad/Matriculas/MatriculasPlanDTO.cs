/*
 * Adds the list of enrolled subjects to the otherwise empty plan base.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Matriculas;

public class MatriculasPlanDTO : PlanDTO
{
    public List<MatriculasAsignaturaDTO>? Asignaturas { get; set; }
}
