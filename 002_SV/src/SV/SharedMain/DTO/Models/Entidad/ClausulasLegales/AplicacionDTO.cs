/*
 * Carries one application record between layers: identifier and name, HTML body and summary, URL,
 * active and front-page flags, a role string, a numeric weight, and a menu entry with its own
 * path, icon, flag, weight and roles. The data annotations set length limits, required fields, and
 * the label and order used for display. Cursos nests the application's courses, and each course
 * nests its clauses, giving an application, course and clause tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad.ClausulasLegales
{
    public class AplicacionDTO
    {
        [Key]
        public int cod_aplicacion { get; set; }

        [Required]
        [StringLength(50)]
        [Display(Order = 1, Name = "ID")]
        [DataType(DataType.Text)]
        public string id_aplicacion { get; set;}

        [Display(Order = 2, Name = "Cuerpo")]
        [DataType(DataType.Html)]
        public string cuerpo { get; set; }

        /// <summary>
        /// Starts as false, so a new instance is inactive until it is set. cuerpo also uses Display
        /// Order 2, so the two share a display position.
        /// </summary>
        [Display(Order = 2, Name = "Activa")]
        [DataType(nameof(Boolean))]
        public bool activo { get; set; } = false;

        [Required]
        [StringLength(100)]
        [Display(Order = 3, Name = "Aplicación")]
        [DataType(DataType.Text)]
        public string des1_aplicacion { get; set; }

        [StringLength(1000)]
        [Display(Order = 3, Name = "URL")]
        [DataType(DataType.Text)]
        public string url_aplicacion { get; set; }

        [Display(Order = 7, Name = "Resumen")]
        [DataType(DataType.Html)]
        public string resumen { get; set; }

        [DataType(nameof(Boolean))]
        public bool portada { get; set; }

        [DataType(DataType.Text)]
        [StringLength(50)]
        public string roles { get; set; }

        [DataType(DataType.Currency)]
        public int peso { get; set; }

        [Display(Order = 7, Name = "Menú")]
        [DataType(DataType.Text)]
        [StringLength(100)]
        public string? menuitem { get; set; }

        [Display(Order = 7, Name = "Path Menú")]
        [DataType(DataType.Text)]
        [StringLength(250)]
        public string? menuitem_path { get; set; }

        [Display(Order = 7, Name = "Icono Menú")]
        [DataType(DataType.Text)]
        [StringLength(50)]
        public string? menuitem_icono { get; set; }

        [DataType(nameof(Boolean))]
        public bool menuitem_activo { get; set; }

        [DataType(DataType.Currency)]
        public int menuitem_peso { get; set; }

        [DataType(DataType.Text)]
        [StringLength(50)]
        public string? menuitem_roles { get; set;}
        public DateTime updated_at { get; set; }
        /// <summary>
        /// May be null as well as empty, and nothing in this class fills it, so it holds courses
        /// only when whoever builds the object sets them.
        /// </summary>
        public virtual List<CursoDTO>? Cursos { get; set; }
    }
}
