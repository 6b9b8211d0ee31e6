/*
 * Describes a student record with data-annotation rules for required fields, lengths and email
 * format. It adds a derived full name and one custom check on the identity document. Validators
 * read the attributes first, and Validate then adds the document-length rule that the attributes
 * cannot express.
 */
using SV.SharedMain.DTO.Models.Comun;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class AlumnoDTO : BaseDTO
    {
        public long IDG_RIU { get; set; }

        /// <summary>
        /// The login user name is marked as the key and must be present.
        /// </summary>
        [Key]
        [Required(ErrorMessage = "El Usuario es obligatorio")]
        public string Usuario { get; set; }

        /// <summary>
        /// Nombre del estudiante
        /// </summary>
        [Required(ErrorMessage = "{0} es obligatorio")]
        [Display(Name = "Nombre")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string Nombre { get; set; }

        /// <summary>
        /// Apellido del estudiante
        /// </summary>
        [Required(ErrorMessage = "{0} es obligatorio")]
        [Display(Name = "Apellido")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string Apellido1 { get; set; }

        /// <summary>
        /// Segundo apellido del estudiante
        /// </summary>
        [Display(Name = "Segundo Apellido")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string Apellido2 { get; set; }

        /// <summary>
        /// Email must be present, parse as an address under EmailAddress, and stay within 100
        /// characters.
        /// </summary>
        [Required(ErrorMessage = "El Email es obligatorio")]
        [Display(Name = "e-Mail")]
        [DataType(DataType.EmailAddress)]
        [EmailAddress]
        [StringLength(100)]
        public string Email { get; set; }

        /// <summary>
        /// Documento de identidad (NIF / NIE)
        /// </summary>
        [Required(ErrorMessage = "El Documento es obligatorio")]
        [Display(Name = "Documento identidad")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string Documento { get; set; }

        /// <summary>
        /// Numero del documento (dni o nie)
        /// </summary>
        public string Numero_documento
        {
            // Carries no annotations, so no check here ever rejects it, whatever its value.
            get; set;
        }

        /// <summary>
        /// Tipo de documento (dni, nie, ...)
        /// </summary>
        [Required(ErrorMessage = "El Tipo Documento es obligatorio")]
        public int id_tipo_documento
        {
            get; set;
        }

        /// <summary>
        /// Nombre completo del estudiante
        /// </summary>
        public string NombreCompleto
        {
            // Joins with single spaces whatever the parts hold, so a null Apellido2 leaves a
            // trailing space, as in "Ana Ruiz ".
            get { return $"{Nombre} {Apellido1} {Apellido2}"; }
        }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new();
            // Accepts 7 to 15 characters inclusive, which is tighter than the StringLength(100)
            // above: "1234567" passes, while "123456" or null fails.
            if (Documento == null || Documento.Length < 7 || Documento.Length > 15)
            {
                // Tying the error to Documento lets a form show the message beside that field.
                validationResults.Add(new ValidationResult("Número de documento no es correcto", new[] { nameof(Documento) }));
            }
            return validationResults;
        }
    }
}
