/*
 * A plan holding its exam calls in the grades tree.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Notas;

public class NotasPlanDTO : PlanDTO
{
    public List<NotasConvocatoriaDTO>? Convocatorias { get; set; }
}
