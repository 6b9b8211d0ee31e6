/*
 * Shapes recognised credits per plan: the plan type extends the shared plan DTO with a list of
 * recognitions, each holding course, type code and name, recognition code, credit count and a list
 * of origin strings.
 */
namespace SV.SharedMain.DTO.Models.Entidad.CreditosReconocidos;

public class CreditosReconocidosPlanDTO : SV.SharedMain.DTO.Models.Entidad.WeldaFen.PlanDTO
{
    public List<CreditosReconocidosAsignaturaDTO> Reconocimientos { get; set; }
}

public class CreditosReconocidosAsignaturaDTO : SV.SharedMain.DTO.Models.Entidad.WeldaFen.BaseDTO
{
    public string Curso { get; set; }
    public string CodTipo { get; set; }
    public string Tipo { get; set; }
    public string CodReconocimiento { get; set; }
    public int Creditos { get; set; }
    public List<string> Origenes { get; set; }
}
