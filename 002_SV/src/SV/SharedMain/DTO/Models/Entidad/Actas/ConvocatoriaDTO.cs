/*
 * Adds no members; it only inherits BaseDTO's copying, validation and templating.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class ConvocatoriaDTO : BaseDTO {
    }
}
