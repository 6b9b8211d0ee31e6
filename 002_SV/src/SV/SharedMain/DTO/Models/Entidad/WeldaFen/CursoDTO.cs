/*
 * A course with start and end dates and a three-state activo flag.
 */
namespace SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class CursoDTO: BaseDTO
{
    public bool? activo { get; set; }
    public DateTime f_inicio { get; set; }
    public DateTime f_fin { get; set; }
}
