/*
 * A teacher timetable entry for a subject group and room, given as a date range plus a day number
 * and a start and end hour and minute.
 */
namespace SV.SharedMain.DTO.Models.Entidad;

public class ProfesorHorarioPeriodoDTO
{
    public ProfesorHorarioPeriodoDTO()
    {
    }
    public string? anio_aca { get; set; }
    public int cod_asignatura { get; set; }
    public string? des_asignatura { get; set; }
    public string? id_grp_actividad { get; set; }
    public string? des_aula { get; set; }
    /// <summary>
    /// DateTime values that are never set default to DateTime.MinValue.
    /// </summary>
    public DateTime fecha_inicio { get; set; }
    public DateTime fecha_fin { get; set; }
    public int dia { get; set; }
    public int hora_inicio { get; set; }
    public int minuto_inicio { get; set; }
    public int hora_fin { get; set; }
    public int minuto_fin { get; set; }
}
