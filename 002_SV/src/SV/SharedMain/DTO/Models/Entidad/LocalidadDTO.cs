/*
 * Describes a town within a province, with [Key] on both ids. The Provincia navigation is linked
 * through id_provincia and paired with ProvinciaDTO.Localidades, and JsonIgnore keeps it out of
 * System.Text.Json output.
 */
using SV.SharedMain.DTO.Models.Comun;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class LocalidadDTO : BaseDTO
    {
        [Key]
        public int id_localidad { get; set; }
        [Key]
        public int id_provincia { get; set; }
        [Required]
        [StringLength(100)]
        public string des_localidad { get; set; }

        [JsonIgnore]
        [ForeignKey("id_provincia")]
        [InverseProperty("Localidades")]
        public virtual ProvinciaDTO? Provincia { get; set; }
    }
}
