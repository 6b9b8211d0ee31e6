/*
 * Id and description root of the course, plan and subject types.
 */
namespace SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class BaseDTO
{
    public string? Id { get; set; }
    public string? Descripcion { get; set; }
}
