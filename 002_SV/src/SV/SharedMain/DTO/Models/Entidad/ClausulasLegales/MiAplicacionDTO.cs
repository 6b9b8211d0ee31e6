/*
 * Presents an application with display fields much like AplicacionDTO's, but its course list holds
 * MiCursoDTO items. Validada reads through those courses and their clauses on every access instead
 * of storing a result. MiClausulaDTO carries one clause with its mandatory, accepted and
 * irrevocable flags and its HTML body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ClausulasLegales
{
    public class MiAplicacionDTO
    {
        [Key]
        public int cod_aplicacion { get; set; }

        [Required]
        [StringLength(50)]
        [Display(Order = 1, Name = "ID")]
        [DataType(DataType.Text)]
        public string id_aplicacion { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Order = 3, Name = "Aplicación")]
        [DataType(DataType.Text)]
        public string? des1_aplicacion { get; set; }

        [StringLength(1000)]
        [Display(Order = 4, Name = "URL")]
        [DataType(DataType.Url)]
        public string url_aplicacion { get; set; }

        [Display(Order = 5, Name = "Resumen")]
        [DataType(DataType.Html)]
        public string resumen { get; set; }

        [Display(Order = 6, Name = "Cuerpo")]
        [DataType(DataType.Html)]
        public string cuerpo { get; set; }

        [DataType(nameof(Boolean))]
        public bool portada { get; set; }

        public string? roles { get; set; }

        [Display(Order = 7, Name = "Menú")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string? menuitem { get; set; }

        [Display(Order = 7, Name = "Icono Menú")]
        [DataType(DataType.Text)]
        [StringLength(50)]
        public string? menuitem_icono { get; set; }

        [DataType(nameof(Boolean))]
        public bool menuitem_activo { get; set; }

        [DataType(DataType.Currency)]
        public int menuitem_peso { get; set; }

        /// <summary>
        /// Computed on each read. It is false when Cursos is null; otherwise it is true unless some
        /// course has a non-null clause list holding a clause marked mandatory but not accepted. A
        /// course whose Clausulas is null counts as having nothing pending, and an empty Cursos
        /// list gives true. Example: course A with clauses {mandatory, accepted} and {optional, not
        /// accepted}, plus course B with null clauses, gives true. If A's first clause becomes not
        /// accepted, the result is false.
        /// </summary>
        public bool Validada { get { return Cursos != null && !Cursos.Exists(c => c.Clausulas != null && c.Clausulas.Exists(cl => cl.obligatoria == true && cl.aceptada == false )); } }
        public List<MiCursoDTO> Cursos { get; set; }
    }

    /// <summary>
    /// Holds a subset of ClausulaDTO's fields and leaves out its active flag and update time. Here
    /// cuerpo is Required, while ClausulaDTO does not require it.
    /// </summary>
    public class MiClausulaDTO
    {
        [Key]
        public int cod_clausula { get; set; }

        [Required]
        [StringLength(50)]
        [Display(Order = 1, Name = "ID")]
        [DataType(DataType.Text)]
        public string id_clausula { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Order = 2, Name = "Clausula")]
        [DataType(DataType.Text)]
        public string des1_clausula { get; set; }

        [Required]
        [Display(Order = 3, Name = "Obligatoria")]
        [DataType(nameof(Boolean))]
        public bool obligatoria { get; set; }

        [Required]
        [Display(Order = 4, Name = "Acepto")]
        [DataType(nameof(Boolean))]
        public bool aceptada { get; set; }

        /// <summary>
        /// The label reads "No revocable", matching the property irevocable and the label that
        /// ClausulaDTO gives the same flag.
        /// </summary>
        [Display(Order = 5, Name = "No revocable")]
        [DataType(nameof(Boolean))]
        public bool irevocable { get; set; }
       
        [Required]
        [Display(Order = 6, Name = "Cuerpo")]
        [DataType(DataType.Html)]
        public string cuerpo { get; set; }
    }
}
