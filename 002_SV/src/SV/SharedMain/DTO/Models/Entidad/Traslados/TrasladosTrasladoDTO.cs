/*
 * A transfer with origin and destination university, study and centre, its state and date as text,
 * and the subjects it carries.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Traslados;

public class TrasladosTrasladoDTO
{
    public string? Tipo { get; set; }
    public string? origen_universidad { get; set; }
    public string? origen_estudio { get; set; }
    public string? origen_centro { get; set; }
    public string? destino_universidad { get; set; }
    public string? destino_estudio { get; set; }
    public string? destino_centro { get; set; }
    public string? estado { get; set; }
    public string? fecha { get; set; }
    public List<TrasladosAsignaturaDTO>? Asignaturas { get; set; }
}
