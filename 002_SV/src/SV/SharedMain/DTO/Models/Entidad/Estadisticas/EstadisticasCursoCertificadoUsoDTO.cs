/*
 * Same monthly indicator row as EstadisticasCursoCertificadoDTO, but without the months-passed
 * count and with the certificate result held as text instead of a bool.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;
public class EstadisticasCursoCertificadoUsoDTO
{
    public string? username { get; set; }
    public string? idnumber { get; set; }
    public string? idCursoAcademico { get; set; }
    public short anio { get; set; }
    public short mes { get; set; }
    public float porcentajeAlumnosAccesoMes { get; set; }
    public float nAlumnosDiaMes { get; set; }
    public int nDiasDistintosAccesoProfesorMes { get; set; }
    public int nAccesoTotalesProfesorMes { get; set; }
    public bool superaMesIndicadores { get; set; }
    public float ccd { get; set; }
    public string? certificadoUsoCCD { get; set; }
}
