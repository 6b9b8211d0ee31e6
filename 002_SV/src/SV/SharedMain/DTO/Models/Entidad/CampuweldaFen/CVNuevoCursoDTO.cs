/*
 * Carries CVNuevoCursoDTO input. The fields cursoacademico, usuario and nombrecursoacademico are
 * unchecked. The code, name, centro and group fields are required, and their messages show the
 * Display name as {0}.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.CampuweldaFen {
    public class CVNuevoCursoDTO {
        public string? cursoacademico { get; set; }
        public string? usuario { get; set; }
        public string? nombrecursoacademico { get; set; }

        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [Display(Name = "Cod. Asignatura")]
        public string? codigoasignatura { get; set; }

        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [Display(Name = "Asignatura")]
        public string? nombreasignatura { get; set; }

        /// <summary>
        /// StringLength fills {1} with 200, so a 201-character value fails.
        /// </summary>
        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [Display(Name = "Nombre del curso")]
        [StringLength(200, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
        public string? nombrecurso { get; set; }

        [Required(ErrorMessage = "Debe indicar un valor para {0}")]
        [Display(Name = "Cod. Centro")]
        public string? codigocentro { get; set; }

        /// <summary>
        /// Required rejects a null list and HasValues(1) rejects an empty one, with the message
        /// "Debe seleccionar al menos 1 valor/es para Grupos a Virtualizar".
        /// </summary>
        [Display(Name = "Grupos a Virtualizar")]
        [Required(ErrorMessage = "{0} es obligatorio")]
        [TALDALIO.DataAnnotation.HasValues(1, ErrorMessage = "Debe seleccionar al menos {1} valor/es para {0}")]
        public List<string>? listagruposavirtualizar { get; set; }
    }
}
