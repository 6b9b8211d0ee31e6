/*
 * Describes a place inside a building, keyed by its location code and given a description.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class EdificioUbicacionDTO
    {
        public EdificioUbicacionDTO()
        {
        }
        [Key]
        public string cod_ubicacion { get; set; }
        
        public string des_ubicacion { get; set; }        
    }
}
