/*
 * Carries the request id and the template id used to approve a request.
 */
namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class EstimarSolicitudConvocatoriaExtraordinariaDTO
{
    public int id { get; set; }
    public int id_plantilla { get; set; }
}
