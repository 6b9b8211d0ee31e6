/*
 * Describes one tutoring slot of a teacher, with its day, time range, online and active flags, and
 * a location given three ways: ids or codes, description texts, and nested campus, building and
 * location objects. Display Order sets the order of the fields in generated forms. Validate adds a
 * cross-field rule after the attribute checks have run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace SV.SharedMain.DTO.Models.Entidad
{
    public class HorarioTutoriaDTO : IValidatableObject
    {
        [Display(Name = "Activa", Order = 9)]
        [DataType("Boolean")]
        public bool tutoria_online { get; set; } = false;

        [Display(Name = "Activa", Order = 10)]
        [DataType("Boolean")]
        public bool activa { get; set; } = true;
        public HorarioTutoriaDTO() { }

        /// <summary>
        /// Identifies the slot, while idg_riu and the document fields tie it to its owner.
        /// </summary>
        [Key]
        public long cod_horario_tutoria { get; set; }
        public long idg_riu { get; set; }
        public string numero_documento { get; set; }
        public int tipo_documento { get; set; }

        /// <summary>
        /// One character, the same shape as the "1" to "5" keys of Constantes.DiasSemana.
        /// </summary>
        [Required]
        [Display(Name = "Día", Order = 1)]
        [StringLength(1)]
        [DataType(DataType.Text)]
        public string dia { get; set; }

        [Display(Name = "Desde", Order = 3)]
        [DataType(DataType.Time)]
        public TimeSpan hora_inicio { get; set; }

        [Display(Name = "Hasta", Order = 4)]
        [DataType(DataType.Time)]
        public TimeSpan hora_fin { get; set; }
        /// <summary>
        /// Nullable, so a slot can have no campus even though CampusDTO.id_campus is a plain int.
        /// </summary>
        public int? id_campus { get; set; }

        [Display(Name = "Campus", Order = 5)]
        [StringLength(255)]
        [DataType(DataType.Text)]
        public string des_campus { get; set; }
        public CampusDTO Campus { get; set; }
        public string cod_edificio { get; set; }

        [Display(Name = "Edificio", Order = 5)]
        [StringLength(255)]
        [DataType(DataType.Text)]
        public string des_edificio { get; set; }
        public EdificioDTO Edificio { get; set; }

        /// <summary>
        /// Like campus and building, a location is held as a code, a description and an object, and
        /// nothing here keeps the three in step.
        /// </summary>
        public string cod_ubicacion { get; set; }
        [Display(Name = "Ubicación", Order = 6)]
        [StringLength(255)]
        [DataType(DataType.Text)]
        public string des_ubicacion { get; set; }
        public EdificioUbicacionDTO Ubicacion { get; set; }

        [Display(Name = "Codificación de ubicación alternativa", Order = 7)]
        [StringLength(255)]
        [DataType(DataType.Text)]
        public string ubicacion_alternativa { get; set; }

        [Display(Name = "Observaciones", Order = 8)]
        [StringLength(255)]
        [DataType(DataType.MultilineText)]
        public string observaciones { get; set; }
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new();
            // Runs only when both times are non-zero, so a zero TimeSpan, which is both midnight
            // and the default, skips the check: 10:00 to 09:00 fails, but 00:00 to 09:00 passes
            // unchecked.
            if ((hora_inicio.Ticks > 0 && hora_fin.Ticks > 0) && hora_inicio >= hora_fin)
            {
                // Tied to hora_fin, so the message appears beside the end time.
                validationResults.Add(new ValidationResult("Hora de inicio debe ser anterior a la hora de finalización.", new[] { nameof(hora_fin) }));
            }
            return validationResults;
        }
    }
}
