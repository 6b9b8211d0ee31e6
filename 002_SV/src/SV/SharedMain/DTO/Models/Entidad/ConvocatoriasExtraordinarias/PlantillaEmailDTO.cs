/*
 * Describes an email template bound to a request type and a state, with an approved/rejected flag,
 * a sender, optional receivers separated by semicolons, a subject, a body, notes, JSON sample data
 * and a last-update time. Validate returns no errors, so all validation comes from the attributes.
 * DeserializeSampleData turns sample_data into a type the caller chooses.
 */
namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

using System.ComponentModel.DataAnnotations;
using System.Text.Json;

public class PlantillaEmailDTO : IValidatableObject
{
    public int id { get; set; }

    [DataType("Boolean")]
    [Display(Name = "Activo")]
    public bool activo { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [Display(Name = "Tipo de solicitud")]
    public int id_tipo { get; set; }
    public string cod_tipo { get; set; }
    public string des_tipo { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [Display(Name = "Estado al que aplica")]
    public int id_estado { get; set; }
    public string cod_estado { get; set; }
    public string des_estado { get; set; }

    [DataType("Boolean")]
    [Display(Name = "Estimada/Rechazada")]
    public bool aceptada { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(500)]
    [Display(Name = "Descripción")]
    [DataType(DataType.Text)]
    public string descripcion { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(255)]
    [Display(Name = "Emisor")]
    [DataType(DataType.EmailAddress)]
    public string emisor { get; set; }
    
    [StringLength(2000)]
    [Display(Name = "Receptor")]
    [RegularExpression("^((\\S+@\\S+\\.\\S+)(\\s*;\\s*|\\s*$))*$", ErrorMessage = "Debe indicar los emails separados por ; si hay varios receptores")]
        [DataType(DataType.Text)]
    public string receptor { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(200)]
    [Display(Name = "Asunto")]
    [DataType(DataType.Text)]
    public string asunto { get; set; }

    [DataType(DataType.MultilineText)
    , Required(ErrorMessage = "debe seleccionar un valor para {0}"),
    Display(Name = "Cuerpo")]
    public string texto { get; set; }

    [DataType(DataType.MultilineText)]
    [Display(Name = "Observaciones")]
    public string observaciones { get; set; }

    [DataType(DataType.MultilineText)]
    public string sample_data { get; set; }

    /// <summary>
    /// A non-nullable DateTime, so a value that was never set reads as DateTime.MinValue.
    /// </summary>
    public DateTime updated_at { get; set; }
    /// <summary>
    /// Deserializa sample_data como el tipo indicado
    /// ejemplo var dto = plantillaDTO.DeserializeSampleData<MiClaseDto>()
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T DeserializeSampleData<T>()
    {
        var type = typeof(T);
        T result = default(T);
        // Null or empty text skips the parser. Otherwise Deserialize throws JsonException on
        // malformed JSON, and the exception propagates to the caller.
        if (!string.IsNullOrEmpty(sample_data))
        {
            result = (T)System.Text.Json.JsonSerializer.Deserialize(sample_data, type);
        }
        // This also catches the JSON text "null". For a reference type T, Activator needs a
        // parameterless constructor and throws MissingMethodException without one.
        if (result == null) result = (T)Activator.CreateInstance(type);
        return result;
    }

    /// <summary>
    /// Adds no rules of its own, so errors come only from the attributes, including the receptor
    /// pattern.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        List<ValidationResult> validationResults = new List<ValidationResult>();
        return validationResults;
    }
}
