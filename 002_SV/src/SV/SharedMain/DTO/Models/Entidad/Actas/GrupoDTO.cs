/*
 * A BaseDTO holding Actas and Alumnos lists, both null until assigned.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class GrupoDTO : BaseDTO {
        public List<ActaDTO> Actas { get; set; }

        public List<AlumnoDTO> Alumnos { get; set; }

    }
}
