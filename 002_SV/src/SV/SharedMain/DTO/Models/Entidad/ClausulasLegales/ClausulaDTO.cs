/*
 * Describes one clause: its key, short identifier and name, HTML body, flags for active,
 * mandatory, irrevocable and accepted, and the last update time. CursoDTO holds a list of these,
 * and the annotations drive validation and the labels shown.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ClausulasLegales
{
    public class ClausulaDTO
    {
        [Key]
        public int cod_clausula{ get; set; }

        [Required]
        [StringLength(50)]
        [Display(Order = 1, Name = "ID")]
        [DataType(DataType.Text)]
        public string id_clausula{ get; set; }

        [Required]
        [StringLength(100)]
        [Display(Order = 2, Name = "Clausula")]
        [DataType(DataType.Text)]
        public string des1_clausula { get; set; }

        [Display(Order = 5, Name = "Cuerpo")]
        [DataType(DataType.Html)]
        public string cuerpo { get; set; }

        /// <summary>
        /// Required cannot fail on a non-nullable bool, because the value is never null. False
        /// passes the same as true, and this holds for all four flags here.
        /// </summary>
        [Required]
        [Display(Order = 3, Name = "Activa")]
        [DataType(nameof(Boolean))]
        public bool activo { get; set; }

        [Required]
        [Display(Order = 4, Name = "Obligatoria")]
        [DataType(nameof(Boolean))]
        public bool obligatoria { get; set; }

        [Required]
        [Display(Order = 5, Name = "No revocable")]
        [DataType(nameof(Boolean))]
        public bool irevocable { get; set; }

        [Required]
        [Display(Order = 6, Name = "Acepto")]
        [DataType(nameof(Boolean))]
        public bool aceptada { get; set; }
        public DateTime updated_at { get; set; }
    }
}
