/*
 * A plan tagged with a student's document number and course.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Progreso;

public class ProgresoPlanesAlumnoDTO : PlanDTO
{
    public string? numDocumento { get; set; }
    public string? curso { get; set; }
}
