/*
 * Holds a campus with its buildings, and the constructor starts Edificios as an empty list, so Add
 * works at once.
 */
using System.Collections.Generic;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class CampusDTO
    {
        public CampusDTO()
        {
            Edificios = new List<EdificioDTO>();
        }

        public int id_campus { get; set; }
        public string des_campus { get; set; }
        public List<EdificioDTO> Edificios { get; set; }
    }    
}
