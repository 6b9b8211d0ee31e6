/*
 * Holds one request record: who asks (identity, document and e-mail), which plan, campus, centre
 * and subject it concerns, the reason, the attached justifying files, and the resolution and
 * signature fields. Validation runs in two layers. The attributes check required fields, lengths
 * and the allowed evalua_convocatoria values. Validate then adds rules that depend on id_tipo: a
 * value of 1 checks the course, and any other value checks campus, centre, subject and the count
 * of exhausted sittings. Two read-only properties turn evalua_convocatoria and tribunal into
 * display text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SV.SharedMain.DTO.Models.Comun;
using TALDALIO.DataAnnotation;

namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias
{
    public class SolicitudConvocatoriaExtraordinariaDTO : IValidatableObject
    {
        public int id { get; set; }

        [Display]
        [DataType(DataType.Date)]
        public DateTime fecha { get; set; }

        /// <summary>
        /// Required on a non-nullable int never fails, since 0 is not null. An unset id_tipo of 0
        /// therefore reaches Validate and takes the branch for values other than 1.
        /// </summary>
        [Display(Name = "Tipo")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        public int id_tipo { get; set; }
        public string cod_tipo { get; set; }

        [Display(Name = "Convocatoria")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        public int id_convocatoria { get; set; }

        [Display(Name = "convocatoria")]
        [DataType(DataType.Text)]
        [StringLength(100, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        public string des_convocatoria { get; set; }
        
        public int? id_estado { get; set; }
        /// <summary>
        /// This attribute belongs to des_estado below; the blank line does not detach it.
        /// </summary>
        [StringLength(100, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]

        public string? des_estado { get; set; }

        [Display(Name = "usuario")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        public long idg_riu { get; set; }

        [Display(Name = "Nombre")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(50, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string nombre { get; set; }

        [Display(Name = "Apellido")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(50, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string apellido1 { get; set; }

        [Display(Name = "2º apellido")]
        [StringLength(50, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? apellido2 { get; set; }

        [Display(Name = "Tipo de documento")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(25, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string tipo_documento { get; set; }
        public int id_tipo_documento { get; set; }

        [Display(Name = "Documento de identidad")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(20, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string documento { get; set; }
        public string? numero_documento { get; set; }

        [Display(Name = "e-Mail")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string email { get; set; }

        [Display(Name = "Código de Plan")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(50, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? cod_plan { get; set; }

        [Display(Name = "Plan")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? des_plan { get; set; }

        public int id_campus { get; set; }

        [Display(Name = "Campus")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? des_campus { get; set; }

        [Display(Name = "Centro")]
        public int id_centro { get; set; }

        [Display(Name = "Centro")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? des_centro { get; set; }

        [Display(Name = "Código de asignatura")]
        [DataType(DataType.Duration)]
        public int? id_asignatura { get; set; }

        [Display(Name = "Asignatura")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? des_asignatura { get; set; }

        [Display(Name = "Convocatorias agotadas")]
        [DataType(DataType.Duration)]
        public int? num_convocatorias_agotadas { get; set; }

        [Display(Name = "Curso")]
        [StringLength(250, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? curso { get; set; }

        [Display(Name = "Número de matrículas")]
        [DataType(DataType.Duration)]
        public int? num_matriculas { get; set; }

        /// <summary>
        /// Only the description is Required. On a string, that rejects null, empty and
        /// whitespace-only text, while id_motivo may stay null.
        /// </summary>
        public int? id_motivo { get; set; }
        [Display(Name = "Motivo")]
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [StringLength(500, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [DataType(DataType.Text)]
        public string? des_motivo { get; set; }

        /// <summary>
        /// The .NET regular-expression check must match the whole value, so only the three
        /// lowercase words pass. Values such as Ordinaria or especial2 fail, while null or empty
        /// passes this check. RequiredConditional comes from the TALDALIO library, and its
        /// arguments point the requirement at id_tipo having the value 2.
        /// </summary>
        [Display(Name = "convocatoria a evaluar")]
        [StringLength(20, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        [RegularExpression("especial|ordinaria|extraordinaria", ErrorMessage = "El valor de convocatoria a evaluar debe ser: ordinaria, extraordinaria o especial")]
        [RequiredConditional(PropertyName = nameof(id_tipo), InValues = new object[] { 2 },
        ErrorMessage = "Debe indicar un valor para convocatoria que desea evaluar")]
        public string? evalua_convocatoria { get; set; }
        /// <summary>
        /// Maps the stored lowercase code to a label by exact, case-sensitive match. For example,
        /// especial becomes Especial de finalización, while null or any other text, such as
        /// Ordinaria, gives null.
        /// </summary>
        public string? des_evalua_convocatoria
        {
            get {
                switch (evalua_convocatoria)
                {
                    case "ordinaria": return "Ordinaria";
                    case "extraordinaria": return "Extraordinaria";
                    case "especial": return "Especial de finalización";
                    default: return null;
                }
            }
        }

        [Display()]
        [DataType(nameof(Boolean))]
        public bool tribunal { get; set; }
        /// <summary>
        /// Derived from tribunal on each read and has no setter: true gives Tribunal and false
        /// gives Profesor.
        /// </summary>
        [Display()]
        public string tribunal_texto { get { return tribunal ? "Tribunal" : "Profesor"; } }

        [Display(Name = "Documento justificación")]
        public List<FileDTO>? Files { get; set; }

        [Display(Name = "Fecha resolución")]
        public DateTime fecha_validada { get; set; }
        public long idg_riu_valida { get; set; }

        [Display(Name="Estimada")]
        public bool aceptada { get; set; }
        [StringLength(500, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        public string? texto_rechazo { get; set; }
        public string? valida_nombre_completo { get; set; }
        public string? valida_documento { get; set; }
        public long valida_tipo_documento { get; set; }

        public int id_plantilla_certificado { get; set; }
        public string? firma_id_peticion_trabaja { get; set; }
        public int firma_id_estado { get; set; }
        public string? firma_des_estado { get; set; }
        public string? firma_motivo_rechazo { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        /// <summary>
        /// Runs the cross-field checks. Each failing rule adds one result naming the member it
        /// concerns. Every rule in the chosen branch is evaluated, so several errors can come back
        /// together, and an empty list means no rule failed.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();
            // A null list and an empty list are both rejected, so at least one FileDTO must be
            // attached whatever the type.
            if (Files == null || Files.Count == 0)
            {
                results.Add(new ValidationResult("Debe adjuntar un documento justificante", new string[] { nameof(Files) }));
            }
            //Extraordinaria
            if (id_tipo == 1)
            {
                //informa el curso si se solicita extraordinarios sin original
                if (num_convocatorias_agotadas <= 0 && string.IsNullOrEmpty(curso))
                {
                    // Reached when id_tipo is 1. num_convocatorias_agotadas is nullable, and null
                    // compared with <= 0 is false, so a null count skips this check. A count of 0
                    // with curso null or empty adds the error, filed under
                    // num_convocatorias_agotadas rather than curso.
                    results.Add(new ValidationResult($"Debe incicar un valor para el curso.", new string[] { nameof(num_convocatorias_agotadas) }));
                }
            }
            //Especial
            else
            {
                // Every id_tipo other than 1, including 0 and 2, lands here. Each pair needs both
                // a positive id and a non-empty description, so id_campus 5 with an empty
                // des_campus still fails.
                if (id_campus <= 0 || string.IsNullOrEmpty(des_campus))
                {
                    results.Add(new ValidationResult($"Debe incicar un valor para campus.", new string[] { nameof(des_campus) }));
                }
                if (id_centro <= 0 || string.IsNullOrEmpty(des_centro))
                {
                    results.Add(new ValidationResult($"Debe incicar un valor para campus.", new string[] { nameof(des_centro) }));
                }
                // id_asignatura is nullable. When it is null the id test is false, so only an
                // empty des_asignatura triggers the error. An id of 0 or below fails regardless of
                // the description.
                if (id_asignatura <= 0 || string.IsNullOrEmpty(des_asignatura))
                {
                    results.Add(new ValidationResult($"Debe incicar un valor para campus.", new string[] { nameof(des_asignatura) }));
                }
                // A null count skips this check, as in the branch above, so only an explicit 0 or
                // a negative count is rejected.
                if (num_convocatorias_agotadas <= 0)
                {
                    results.Add(new ValidationResult($"Debe incicar un valor para campus.", new string[] { nameof(num_convocatorias_agotadas) }));
                }
            }

            return results;
        }
    }
}
