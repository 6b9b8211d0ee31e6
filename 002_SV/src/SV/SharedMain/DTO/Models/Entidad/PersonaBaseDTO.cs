/*
 * Base person record with identity, name, email and document data, validated through
 * DataAnnotations attributes.
 */
using SV.SharedMain.DTO.Models.Comun;
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad;

public class PersonaBaseDTO: BaseDTO
{
    public long idg_riu { get; set; }

    /// <summary>
    /// In these messages {0} is replaced by the Display name, so a missing value gives "Nombre es
    /// obligatorio".
    /// </summary>
    [Required(ErrorMessage = "{0} es obligatorio")]
    [StringLength(100)]
    [Display(Name = "Nombre")]
    [DataType(DataType.Text)]
    public string? nombre { get; set; }

    [Required(ErrorMessage = "{0} es obligatorio")]
    [StringLength(100)]
    [Display(Name = "Apellido")]
    [DataType(DataType.Text)]
    public string? apellido1 { get; set; }


    [StringLength(100)]
    [Display(Name = "Segundo Apellido")]
    [DataType(DataType.Text)]
    public string? apellido2 { get; set; }

    [Required(ErrorMessage = "El Email es obligatorio")]
    [StringLength(100)]
    [Display(Name = "e-Mail")]
    [DataType(DataType.EmailAddress)]
    [EmailAddress]
    public string? email { get; set; }

    [Required(ErrorMessage = "El Documento es obligatorio")]
    [StringLength(100)]
    [Display(Name = "Documento")]
    [DataType(DataType.Text)]
    public string? documento { get; set; }

    [Display(Name = "Numero documento")]
    public string? numero_documento { get; set; }

    [Required(ErrorMessage = "El Tipo Documento es obligatorio")]
    public int tipo_documento { get; set; }

    public string? id_tipo_documento { get; set; } 
    public string? foto { get; set; }



    /// <summary>
    /// Read-only and rebuilt on each read by joining the three name parts with single spaces. A
    /// null part becomes empty, so names A, B and a null second surname give "A B " with a trailing
    /// space.
    /// </summary>
    public string? nombre_completo {
        get
        {
            return $"{nombre} {apellido1} {apellido2}";
        }
    }
       
}
