/*
 * Flags which of three certificate levels one course, keyed by idnumber, reaches, with a separate
 * flag per level for the definitive state.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;
public class EstadisticasCertificadosCursosDTO
{
    public string? idnumber { get; set; }
    public string? shortname { get; set; }
    public bool certificadoN0 { get; set; }
    public bool certificadoN1 { get; set; }
    public bool certificadoN2 { get; set; }
    public bool certificadoN0Definitivo { get; set; }
    public bool certificadoN1Definitivo { get; set; }
    public bool certificadoN2Definitivo { get; set; }
}
