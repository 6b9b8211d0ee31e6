/*
 * Holds the full statistics row for one course: the identity of the course, teacher, subject,
 * centre and plan, access counts for students and teachers, and per-level indicator scores. Each
 * N1_ and N2_ short score has a matching bool telling whether it passed, and the N2 set adds two
 * categories that N1 lacks. The CU_, CN1_ and CN2_ groups summarise the three certificates, and
 * the three lists at the end hold the monthly rows behind them.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;

public class EstadisticasCursoDTO
{
	public int nAlumnosCurso { get; set; }

	public string? idCursoAcademico { get; set; }
	public string? cursoAcademico { get; set; }

	public string? username { get; set; }
	public string? nombre { get; set; }
	public string? apellidos { get; set; }

	public string? idnumber { get; set; }
	public string? codigoAsignatura { get; set; }
	public string? nombreAsignatura { get; set; }
	public string? shortname { get; set; }
	public string? duracion { get; set; }

	public string? codigoCentro { get; set; }
	public string? nombreCentro { get; set; }

	public string? codigoPlan { get; set; }
	public string? nombrePlan { get; set; }
	public string? asignaturaCentroPlan { get; set; }

	public int nAlumnosDistinAcceso { get; set; }
	public int nAccesosTotalesAlumnos { get; set; }

	public int nProfesoresCurso { get; set; }

	public int nProfesoresDistinAcceso { get; set; }
	public int nDiasDistinAccesoProfesor { get; set; }
	public int nAccesosTotalesProfesor { get; set; }

	/// <summary>
	/// Each score and its pass flag are independent properties, and nothing here keeps them in
	/// step, so whoever fills the row must set both.
	/// </summary>
	public short N1_INTERACCION { get; set; }
	public bool N1_superaInteraccion { get; set; }

	public short N1_ACTIVIDAD { get; set; }
	public bool N1_superaActividad { get; set; }

	public short N1_AUTOEVALUACION { get; set; }
	public bool N1_superaAutoevaluacion { get; set; }

	public short N1_ORGANIZACION { get; set; }
	public bool N1_superaOrganizacion { get; set; }

	public short N1_RECURSOS { get; set; }
	public bool N1_superaRecursos { get; set; }

	public short N1_gruposElementosSuperados { get; set; }
	public bool N1_superaGruposElementos { get; set; }

	public short N2_INTERACCION { get; set; }
	public bool N2_superaInteraccion { get; set; }

	public short N2_ACTIVIDAD { get; set; }
	public bool N2_superaActividad { get; set; }

	public short N2_AUTOEVALUACION { get; set; }
	public bool N2_superaAutoevaluacion { get; set; }

	public short N2_ORGANIZACION { get; set; }
	public bool N2_superaOrganizacion { get; set; }

	public short N2_RECURSOS { get; set; }
	public bool N2_superaRecursos { get; set; }

	public short N2_ACTIVIDADAVANZADA { get; set; }
	public bool N2_superaActividadAvanzada { get; set; }

	public short N2_EVALUACION { get; set; }
	public bool N2_superaEvaluacion { get; set; }

	public short N2_gruposElementosSuperados { get; set; }
	public bool N2_superaGruposElementos { get; set; }

	public int CU_meses_superados_indicadores { get; set; }
	public float CU_ccd { get; set; }
	public bool CU_certificadoUsoCCD { get; set; }

	public int CN1_gruposElementosSuperados { get; set; }
	public int CN1_meses_superados_indicadores { get; set; }
	public float CN1_ccd { get; set; }
	public bool CN1_certificadoNivel1CCD { get; set; }

	public int CN2_gruposElementosSuperados { get; set; }
	public int CN2_meses_superados_indicadores { get; set; }
	public float CN2_ccd { get; set; }
	public bool CN2_certificadoNivel2CCD { get; set; }
	
	/// <summary>
	/// These lists have no initializer, so they stay null until assigned and callers must check for
	/// null before iterating. All three use the monthly type that carries the months-passed count.
	/// </summary>
	public List<EstadisticasCursoCertificadoDTO> CertificadoUso { get; set; }
	public List<EstadisticasCursoCertificadoDTO> CertificadoNivel1 { get; set; }
	public List<EstadisticasCursoCertificadoDTO> CertificadoNivel2 { get; set; }
}
