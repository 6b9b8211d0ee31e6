namespace SV.SharedMain.DTO.Enums.ConvocatoriasExtraordinarias;

/// <summary>
/// States of an extraordinary-call request (id_estado) that the vice-rectorate's list tells
/// apart: sent and waiting for review, or resolved.
/// </summary>
public enum EnumEstadoSolicitudConvocatoriaExtraordinaria
{
    ENVIADA = 2,
    RESUELTA = 3,
}
