/*
 * Shared subject fields on top of Id and Descripcion, reused by the enrolment and grade subject
 * types.
 */
namespace SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class AsignaturaDTO: BaseDTO
{
    public string? Creditos { get; set; }
    public string? Tipo { get; set; }
    public string? Calificacion { get; set; }
    public string? Nota { get; set; }
    public string? Definitiva { get; set; }
    public string? Observaciones { get; set; }
}
