/*
 * Describes a recurring timetable entry for a student's subject group. It holds a date range, a
 * day number and the start and end times stored as separate integer hours and minutes rather than
 * as DateTime values.
 */
using System;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class EstudianteHorarioPeriodoDTO
    {
        public string anio_aca { get; set; }
        public string cod_plan { get; set; }
        public int cod_asignatura { get; set; }
        public string des_asignatura { get; set; }
        public string id_grp_actividad { get; set; }
        public string des_aula { get; set; }
        public DateTime fecha_inicio { get; set; }
        public DateTime fecha_fin { get; set; }
        public int dia { get; set; }
        public int hora_inicio { get; set; }
        public int minuto_inicio { get; set; }
        public int hora_fin { get; set; }
        public int minuto_fin { get; set; }
    }
}
