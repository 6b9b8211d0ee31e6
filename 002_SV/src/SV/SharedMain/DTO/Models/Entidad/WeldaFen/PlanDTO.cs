/*
 * Adds nothing to BaseDTO; the subclasses attach each plan's contents.
 */
namespace SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class PlanDTO: BaseDTO
{
}
