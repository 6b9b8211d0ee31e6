/*
 * Carries the denial of a request: its id, a required rejection text of at most 500 characters,
 * and a template id.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

public class DenegarSolicitudConvocatoriaExtraordinariaDTO
{
    public int id { get; set; }
    [Display(Name = "texto de denegación")]
    [Required(ErrorMessage = "Debe indicar un valor para {0}")]
    [StringLength(500, ErrorMessage = "{0} puede tener como máximo {1} caractéres")]
    public string texto_rechazo { get; set; }
    public int id_plantilla { get; set; }
}
