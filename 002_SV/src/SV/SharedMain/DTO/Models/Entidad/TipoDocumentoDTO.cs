/*
 * A document type keyed by its int number, with a required text id and a required description of
 * at most 50 characters each.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad;

public class TipoDocumentoDTO
{
    [Key]
    public int tipo_documento {get; set;}
    [Required]
    [StringLength(50)]
    public string? id_tipo_documento {get; set;}
    [Required]
    [StringLength(50)]
    public string? des_tipo_documento {get; set;}
}
