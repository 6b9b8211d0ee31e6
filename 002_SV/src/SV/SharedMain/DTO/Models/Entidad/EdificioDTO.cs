/*
 * Holds a building code and name, and the constructor starts its Ubicaciones as an empty list
 * ready for Add.
 */
using System.Collections.Generic;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class EdificioDTO
    {
        public EdificioDTO()
        {
            Ubicaciones = new List<EdificioUbicacionDTO>();
        }
        public string cod_edificio { get; set; }        
        public string des_edificio { get; set; }

        public List<EdificioUbicacionDTO> Ubicaciones { get; set; }
    }
}
