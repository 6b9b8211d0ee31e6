/*
 * One month of usage indicators for a course and user, with the running count of months that
 * passed and the resulting certificate outcome.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;
public class EstadisticasCursoCertificadoDTO
{
    public string? username { get; set; }
    public string? idnumber { get; set; }
    public string? idCursoAcademico { get; set; }
    /// <summary>
    /// Year and month are kept as separate short fields rather than as one date.
    /// </summary>
    public short anio { get; set; }
    public short mes { get; set; }
    public float porcentajeAlumnosAccesoMes { get; set; }
    public float nAlumnosDiaMes { get; set; }
    public int nDiasDistintosAccesoProfesorMes { get; set; }
    public int nAccesoTotalesProfesorMes { get; set; }
    public bool superaMesIndicadores { get; set; }
    public int mesesSuperadosIndicadores { get; set; }
    public float ccd { get; set; }
    public bool superaCertificadoCCD { get; set; }
}
