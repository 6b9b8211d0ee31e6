/*
 * A course holding the receipts issued within it.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Recibos;

public class RecibosCursoDTO : CursoDTO
{
    public List<RecibosReciboDTO>? Recibos { get; set; }
}
