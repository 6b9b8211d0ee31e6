/*
 * Root of the enrolment tree: a course holding its plans, which in turn hold subjects.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Matriculas;

public class MatriculasCursoDTO : CursoDTO
{
    public List<MatriculasPlanDTO>? Planes { get; set; }
}
