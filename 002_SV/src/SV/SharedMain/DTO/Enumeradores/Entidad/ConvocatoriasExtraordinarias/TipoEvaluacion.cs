namespace SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias;

/// <summary>
/// Type of an extraordinary-call request (id_tipo): permanence in a whole plan of studies, or one
/// more sitting of a subject.
/// </summary>
public enum TipoEvaluacion
{
    Estudios = 1,
    Asignatura = 2,
}
