/*
 * Shapes survey results: a result pairs a course and a teacher's identity and department with a
 * list of surveys. Each survey holds answer counts and averages per question and per block.
 * EncuestaDTO keeps the teacher average as text and parses it on each read, whichever of "." or
 * "," the text uses. ProfesorEncuestaDTO puts the teacher fields onto a single survey.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Encuestas;

public class BloqueDTO
{
    public string des_bloque { get; set; }
    public int v1 { get; set; }
    public int v2 { get; set; }
    public int v3 { get; set; }
    public int v4 { get; set; }
    public int v5 { get; set; }
    public int ns_nc { get; set; }
    public int respuestas { get; set; }
    public decimal media { get; set; }
}

public class EncuestaDTO
{
    public string id_cabecera { get; set; }
    public string des_centro { get; set; }
    public string des_plan { get; set; }
    public string des_asignatura { get; set; }
    public string tipo_encuesta { get; set; }
    public string modelo_encuesta { get; set; }
    public string encuestas_contestadas { get; set; }
    public string media_profesor { get; set; }
    public decimal media_profesor_numeric
    {
        get
        {
            decimal numero = 0;
            if (!string.IsNullOrEmpty(this.media_profesor))
            {
                // The current culture's separator is taken as the target and the other of "." and
                // "," as the fallback. If the text lacks the culture's separator, the fallback is
                // replaced. For example, in a "," culture "4.25" becomes "4,25" and parses to
                // 4.25. Null or empty text gives 0, and non-numeric text makes Convert.ToDecimal
                // throw FormatException.
                var s = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                var s2 = (s == ".") ? "," : ".";
                var separadorDelTexto = this.media_profesor.Contains(s) ? s : s2;
                var media_profesor_temp = this.media_profesor.Replace(separadorDelTexto, s);
                numero = System.Convert.ToDecimal(media_profesor_temp);
            }
            return numero;
        }
    }
    public List<PreguntaDTO> preguntas { get; set; }
    public List<BloqueDTO> bloques { get; set; }
}

public class EncuestasResultadoDTO
{
    public string curso_academico { get; set; }
    public string tipo_documento { get; set; }
    public string numero_documento { get; set; }
    public string profesor { get; set; }
    public string departamento { get; set; }
    public string area { get; set; }
    public List<EncuestaDTO> encuestas { get; set; }
}

public class PreguntaDTO
{
    public string des_pregunta { get; set; }
    public int v1 { get; set; }
    public int v2 { get; set; }
    public int v3 { get; set; }
    public int v4 { get; set; }
    public int v5 { get; set; }
    public int ns_nc { get; set; }
    public int respuestas { get; set; }
    public decimal media { get; set; }
    public decimal media_estudios { get; set; }
    public decimal media_universidad { get; set; }
}

/// <summary>
/// Repeats the EncuestasResultadoDTO header fields on one survey, giving a single flat record per
/// survey.
/// </summary>
public class ProfesorEncuestaDTO : EncuestaDTO
{
    public string curso_academico { get; set; }
    public string tipo_documento { get; set; }
    public string numero_documento { get; set; }
    public string profesor { get; set; }
    public string departamento { get; set; }
    public string area { get; set; }
}
