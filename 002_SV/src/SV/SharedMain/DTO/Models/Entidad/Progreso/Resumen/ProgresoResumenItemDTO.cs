/*
 * Credit totals for one category as ints, so absent values become 0 rather than null.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
public class ProgresoResumenItemDTO
{
    public string? Descripcion { get; set; }
    public int CreditosRequeridos { get; set; }
    public int CreditosConseguidos { get; set; }
    public int CreditosPendientes { get; set; }
}
