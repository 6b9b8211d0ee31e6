/*
 * Credit totals per subject type, all held as strings, unlike the int-based summary items.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Progreso;

public class ProgresoInformacionResumidaDTO
{
    public string? Tipo { get; set; }
    public string? CreditosRequeridos { get; set; }
    public string? CreditosConseguidos { get; set; }
    public string? CreditosPendientes { get; set; }
}
