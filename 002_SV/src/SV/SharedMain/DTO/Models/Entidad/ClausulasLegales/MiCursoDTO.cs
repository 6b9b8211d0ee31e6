/*
 * MiCursoDTO is keyed by the integer cod_curso. It requires id_curso of up to 50 characters and
 * des1_curso of up to 100, shown with display orders 1 and 3, and may carry a nullable
 * MiClausulaDTO list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad.ClausulasLegales {
    public class MiCursoDTO {
        [System.ComponentModel.DataAnnotations.Key]
        public int cod_curso { get; set; }

        [Required]
        [StringLength(50)]
        [DataType(DataType.Text)]
        [Display(Name = "ID", Order = 1)]
        public string id_curso { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Curso", Order = 3)]
        [DataType(DataType.Text)]
        public string des1_curso { get; set; }
        public List<MiClausulaDTO>? Clausulas { get; set; }
    }
}
