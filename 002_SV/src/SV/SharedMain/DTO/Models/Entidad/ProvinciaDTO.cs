/*
 * A province keyed by id_provincia, with its localities.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad;

public class ProvinciaDTO
{
    [Key]
    public int id_provincia {get; set;}
    [Required]
    [StringLength(100)]
    public string? des_provincia {get; set;}
    /// <summary>
    /// Pairs this collection with a navigation property named Provincia on LocalidadDTO, so
    /// renaming that property breaks the link.
    /// </summary>
    [InverseProperty("Provincia")]
    public virtual ICollection<LocalidadDTO>? Localidades {get; set;}
}
