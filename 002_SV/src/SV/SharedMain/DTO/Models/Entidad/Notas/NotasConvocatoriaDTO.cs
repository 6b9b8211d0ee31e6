/*
 * An exam call grouping the subjects graded in that call.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Notas;

public class NotasConvocatoriaDTO : ConvocatoriaDTO
{
    public List<NotasAsignaturaDTO>? Asignaturas { get; set; }
}
