/*
 * A BaseDTO adding a curso string and a Grupos list that its templating can expand through
 * @foreach.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class AsignaturaDTO : BaseDTO {
        public string curso { get; set; }

        public List<GrupoDTO> Grupos { get; set; }

    }
}
