/*
 * A plan with its overall credit totals and a breakdown by type in Tipos.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;

public class ProgresoResumenPlanDTO : PlanDTO
{
    public int CreditosConseguidos { get; set; }
    public int CreditosPendientes { get; set; }
    public List<ProgresoResumenItemDTO>? Tipos { get; set; }
}
