/*
 * A subject in a transfer, with its university, credits, type, text grade and mark, academic year
 * and call, all held as strings.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Traslados;

public class TrasladosAsignaturaDTO
{
    public string? Universidad { get; set; }
    public string? Nombre { get; set; }
    public string? Creditos { get; set; }
    public string? Tipo { get; set; }
    public string? CalificacionTexto { get; set; }
    public string? CalificacionNota { get; set; }
    public string? CursoAcademico { get; set; }
    public string? Convocatoria { get; set; }
}
