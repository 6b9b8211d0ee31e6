/*
 * Describes one course with its key, identifier, name, active flag and timestamps, and carries the
 * clauses attached to it. AplicacionDTO lists these objects in its Cursos property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;

namespace SV.SharedMain.DTO.Models.Entidad.ClausulasLegales
{
    public class CursoDTO
    {
        [Key]
        public int cod_curso { get; set; }

        [Required]
        [StringLength(50)]
        [Display(Name = "ID", Order = 1)]
        [DataType(DataType.Text)]
        public string id_curso { get; set; }
        
        [Display(Order = 2, Name = "Activo")]
        [DataType(nameof(Boolean))]
        public bool activo { get; set; }

        /// <summary>
        /// Declared nullable, yet Required rejects null, empty and whitespace-only names when the
        /// object is validated.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Display(Name = "Curso", Order = 3)]
        [DataType(DataType.Text)]
        public string? des1_curso { get; set; }

        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public virtual List<ClausulaDTO> Clausulas { get; set; }
    }
}
