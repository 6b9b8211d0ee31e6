/*
 * Repeats BaseDTO's two fields without inheriting from it, so it cannot be used as a BaseDTO.
 */
namespace SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class ConvocatoriaDTO
{
    public string? Id { get; set; }
    public string? Descripcion { get; set; }
}
