/*
 * Pairs a long idg_riu and usuario with cod_asignatura, id_grupo and a calificacion kept as text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class AlumnoCalificacionDTO {
        public long idg_riu { get; set; }

        public string usuario { get; set; }

        public string cod_asignatura { get; set; }
        public string id_grupo { get; set; }
        public string calificacion { get; set; }

    }
}
