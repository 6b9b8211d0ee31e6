/*
 * Carries one summary row per plan: code and description, a permanence type, a course and an
 * enrolment count.
 */
namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class PlanAgotadoDTO
{
    public string cod_plan { get; set; }
    public string des_plan { get; set; }
    public string tipo_permanencia { get; set; }
    public string curso { get; set; }
    public int num_matriculas { get; set; }
}
