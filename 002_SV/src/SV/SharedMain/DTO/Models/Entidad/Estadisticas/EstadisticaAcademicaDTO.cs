/*
 * Carries one row of academic results for a subject group in a plan and academic year, pairing
 * text averages and percentages with integer student counts. Averages at several levels (group,
 * subject, course, study, plan) are all nullable strings, so no number format is enforced here.
 * The ord and ext blocks mirror each other with the same six suffixes, and each porcentaje_ field
 * has a nalu_ count with the same block and suffix.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;

public class EstadisticaAcademicaDTO
{
	public string? anio_aca { get; set; }
	public string? cod_plan { get; set; }
	public string? des_plan { get; set; }
	public string? numero_documento { get; set; }
	public string? tipo_documento { get; set; }
	public string? grupo { get; set; }
	public string? cod_asignatura { get; set; }
	public string? des_asignatura { get; set; }
	public string? tipo_asignatura { get; set; }
	public string? curso { get; set; }
	public string? media_grupo { get; set; }
	public string? media_asignatura { get; set; }
	public string? media_asignatura_estudio { get; set; }
	public string? media_curso { get; set; }
	public string? media_curso_estudio { get; set; }
	public string? media_plan { get; set; }

	public string? porcentaje_ord_m { get; set; }
	public string? porcentaje_ord_sb { get; set; }
	public string? porcentaje_ord_nt { get; set; }
	public string? porcentaje_ord_ap { get; set; }
	public string? porcentaje_ord_ss { get; set; }
	public string? porcentaje_ord_np { get; set; }

	public string? porcentaje_ext_m { get; set; }
	public string? porcentaje_ext_sb { get; set; }
	public string? porcentaje_ext_nt { get; set; }
	public string? porcentaje_ext_ap { get; set; }
	public string? porcentaje_ext_ss { get; set; }
	public string? porcentaje_ext_np { get; set; }

	/// <summary>
	/// Counts are non-nullable ints, so a value missing from the source arrives as 0 rather than
	/// null, and a real 0 cannot be told apart from no data.
	/// </summary>
	public int nalu_matriculados { get; set; }
	public int nalu_aprobados { get; set; }
	public int nalu_suspensos { get; set; }
	public int nalu_no_presentados { get; set; }

	public int nalu_ord_np { get; set; }
	public int nalu_ord_ss { get; set; }
	public int nalu_ord_ap { get; set; }
	public int nalu_ord_nt { get; set; }
	public int nalu_ord_sb { get; set; }
	public int nalu_ord_m { get; set; }

	public int nalu_ext_np { get; set; }
	public int nalu_ext_ss { get; set; }
	public int nalu_ext_ap { get; set; }
	public int nalu_ext_nt { get; set; }
	public int nalu_ext_sb { get; set; }
	public int nalu_ext_m { get; set; }
}
