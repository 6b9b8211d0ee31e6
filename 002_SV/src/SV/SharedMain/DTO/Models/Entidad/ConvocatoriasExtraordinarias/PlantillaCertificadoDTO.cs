/*
 * Describes a certificate template: type fields, a required description and body, optional JSON
 * sample data, flags, notes, and the signer, whose id is marked required. DeserializeSampleData
 * turns sample_data into a type the caller chooses and returns a new instance when there is
 * nothing to read. Validate adds no rules beyond the attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class PlantillaCertificadoDTO : IValidatableObject
{
    public int id { get; set; }
    public int id_tipo { get; set; }
    public string cod_tipo { get; set; }
    public string des_tipo { get; set; }

    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(200)]
    [Display(Name = "Convocatoria")]
    [DataType(DataType.Text)]
    public string descripcion { get; set; }

    [DataType(DataType.MultilineText)
    , Required(ErrorMessage = "debe seleccionar un valor para {0}"),
    Display(Name = "Cuerpo")]
    public string texto { get; set; }

    [DataType(DataType.MultilineText)]
    public string sample_data { get; set; }

    [DataType("Boolean")]
    public bool activo { get; set; }

    [DataType("Boolean")]
    public bool aceptado { get; set; }

    [DataType(DataType.MultilineText)]
    public string observaciones { get; set; }

    [Required(ErrorMessage = "debe seleccionar un valor para {0}")
    ,Display(Name = "Destinatario de firma")]
    public long idg_riu_destinatario_firma { get; set; }
    /// <summary>
    /// The signer's name and document fields sit beside the id and carry no validation attributes.
    /// </summary>
    public string nombre_destinatario_firma { get; set; }
    public string apellido1_destinatario_firma { get; set; }
    public string apellido2_destinatario_firma { get; set; }
    public string documento_destinatario_firma { get; set; }
    public string numero_documento_destinatario_firma { get; set; }
    public int id_tipo_documento_destinatario_firma { get; set; }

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
        // A null or empty sample_data skips the parser, so result stays default(T).
        if (!string.IsNullOrEmpty(sample_data))
        {
            // Uses the non-generic Deserialize overload with typeof(T) and then casts. Malformed
            // JSON throws JsonException, and this method does not catch it.
            result = (T)System.Text.Json.JsonSerializer.Deserialize(sample_data, type);
        }
        // Covers both empty input and the JSON text "null", which deserializes to null. For
        // example, sample_data = "null" yields a new T built by its parameterless constructor. For
        // a value type T, result is never null, so default(T) is returned.
        if (result == null) result = (T)Activator.CreateInstance(type);
        return result;
    }

    /// <summary>
    /// Returns an empty list, so only the attribute rules decide whether the object is valid.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        List<ValidationResult> validationResults = new List<ValidationResult>();

        return validationResults;
    }
}
