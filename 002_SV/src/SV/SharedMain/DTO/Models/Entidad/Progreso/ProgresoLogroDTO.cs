/*
 * An achievement reached in a given academic year and call.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Progreso;

public class ProgresoLogroDTO
{
    public string? CursoAcademico { get; set; }
    public string? Convocatoria { get; set; }
    public string? Logro { get; set; }
}
