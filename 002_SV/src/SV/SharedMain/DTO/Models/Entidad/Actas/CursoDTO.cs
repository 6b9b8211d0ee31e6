/*
 * A BaseDTO with Convocatorias and Asignaturas lists that BaseDTO.ToString can expand through
 * @foreach blocks.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class CursoDTO : BaseDTO {
        public List<ConvocatoriaDTO> Convocatorias { get; set; }

        public List<AsignaturaDTO> Asignaturas { get; set; }
    }
}
