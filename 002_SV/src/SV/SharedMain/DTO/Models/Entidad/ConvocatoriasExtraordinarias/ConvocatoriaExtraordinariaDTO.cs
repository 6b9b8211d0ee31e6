/*
 * Holds the form data of an extraordinary sitting: type id, code and description, a required
 * description of up to 200 characters, a required course of up to 7 characters, a start and end
 * date, and an active flag. The attributes check the required fields and lengths, and Validate
 * adds the single rule that ties the two dates together.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class ConvocatoriaExtraordinariaDTO : IValidatableObject
{
    public int id { get; set; }
    public int id_tipo { get; set; }
    public string cod_tipo { get; set; }
    public string des_tipo { get; set; }

    /// <summary>
    /// {0} in ErrorMessage is replaced by the Display name, so the message reads "Debe indicar un
    /// valor para Convocatoria".
    /// </summary>
    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(200)]
    [Display(Name = "Convocatoria")]
    [DataType(DataType.Text)]
    public string descripcion { get; set; }

    [Required(ErrorMessage = "debe seleccionar un valor para {0}")]
    [StringLength(7)]
    [Display(Name = "Curso académico")]
    public string curso { get; set; }

    [Required(ErrorMessage = "debe indicar un valor para {0}")]
    [Display(Name = "Fecha inicio")]
    [DataType(DataType.Date)]
    public DateTime fecha_inicio { get; set; }

    [Required(ErrorMessage = "debe indicar un valor para {0}")]
    [Display(Name = "Fecha fin")]
    [DataType(DataType.Date)]
    public DateTime fecha_fin { get; set; }

    [DataType("Boolean")]
    public bool activo { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        List<ValidationResult> validationResults = new List<ValidationResult>();

        // Equal dates pass, so a sitting that starts and ends on the same day is accepted. The
        // error is attached to the fecha_fin member name rather than to the whole object.
        if (fecha_fin < fecha_inicio)
        {
            validationResults.Add(new ValidationResult("Intervalo de fechas incorrecto", new[] { "fecha_fin" }));
        }

        return validationResults;
    }
}
