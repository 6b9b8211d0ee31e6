/*
 * A plan extended with its subjects, its achievements and a per-type credit summary; any of these
 * lists may be null.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Progreso;

public class ProgresoPlanDTO : PlanDTO
{
    public List<ProgresoAsignaturaDTO>? Asignaturas { get; set; }
    public List<ProgresoLogroDTO>? Logros { get; set; }
    public List<ProgresoInformacionResumidaDTO>? InformacionResumida { get; set; }
}
