/*
 * A single timetable slot with concrete start and end DateTimes and a free-text description,
 * sharing the subject, group and room fields of the period record.
 */
namespace SV.SharedMain.DTO.Models.Entidad;

public class ProfesorHorarioSlotDTO
{
    public ProfesorHorarioSlotDTO()
    {
    }

    public string? anio_aca { get; set; }
    public int cod_asignatura { get; set; }
    public string? des_asignatura { get; set; }
    public string? id_grp_actividad { get; set; }
    public string? des_aula { get; set; }
    public DateTime inicio { get; set; }
    public DateTime fin { get; set; }
    public string? descripcion { get; set; }
}
