/*
 * A receipt line whose amounts, dates and printed flag are all text, so callers must parse them,
 * and this type rejects no empty value.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Recibos;

public class RecibosReciboDTO
{
    public string? descripcion { get; set; }
    public string? plazo { get; set; }
    public string? referencia { get; set; }
    public string? importe { get; set; }
    public string? fecha_emitido { get; set; }
    public string? fecha_vencimiento { get; set; }
    public string? forma_pago { get; set; }
    public string? fecha_cobro { get; set; }
    public string? importe_cobrado { get; set; }
    public string? impreso { get; set; }
}
