/*
 * Describes a study: the plan and centre it belongs to, its campus and course id, plus the
 * anulable flag.
 */
namespace SV.SharedMain.DTO.Models.Entidad;

public class EstudioDTO
{
    public string? id_curso { get; set; }
    public string? des_campus { get; set; }
    public string? cod_centro { get; set; }
    public string? des_centro { get; set; }
    public string? cod_plan { get; set; }
    public string? des_plan { get; set; }
    public bool anulable { get; set; }
}
