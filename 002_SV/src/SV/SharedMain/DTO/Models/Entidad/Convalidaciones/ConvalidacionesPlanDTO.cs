/*
 * Extends PlanDTO with that plan's list of ConvalidacionesConvalidacionDTO entries, which may be
 * null.
 */
using System.Collections.Generic;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Convalidaciones
{
    public class ConvalidacionesPlanDTO : PlanDTO
    {
        public List<ConvalidacionesConvalidacionDTO> Convalidaciones    { get; set; }        
    }
}
