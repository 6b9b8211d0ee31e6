namespace SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias;

/// <summary>
/// State of an extraordinary-call request (id_estado): a draft is the student's own until sent.
/// </summary>
public enum SolicitudEstado
{
    Borrador = 1,
}
