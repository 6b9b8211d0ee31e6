/*
 * Carries one row of a report of subjects with exhausted sittings: campus, centre, plan and
 * subject, each as an id or code with a description, plus the exhausted count.
 */
namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class AsignaturaAgotadaDTO
{
    public int id_campus { get; set; }
    public string des_campus { get; set; }
    public int id_centro { get; set; }
    public string des_centro { get; set; }
    public string cod_plan { get; set; }
    public string des_plan { get; set; }
    public int id_asignatura { get; set; }
    public string des_asignatura { get; set; }
    public int num_convocatorias_agotadas { get; set; }
}
