/*
 * Describes a single timetable occurrence with the same subject and group fields as the periodic
 * entry, but with full start and end DateTimes and a free-text description.
 */
using System;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class EstudianteHorarioSlotDTO
    {
        public string anio_aca { get; set; }
        public string cod_plan { get; set; }
        public int cod_asignatura { get; set; }
        public string des_asignatura { get; set; }
        public string id_grp_actividad { get; set; }
        public string des_aula { get; set; }

        public DateTime inicio { get; set; }
        public DateTime fin { get; set; }

        public string descripcion { get; set; }
    }
}
