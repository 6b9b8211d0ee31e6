/*
 * Models a subject in the virtual campus, holding groups attached directly to it and courses that
 * each carry their own groups. The computed counters read these two lists and treat a null list as
 * zero, so the DTO can be filled partly without the counters throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SV.SharedMain.DTO.Models.Entidad
{
    public class CVAsignaturaDTO
    {
        public string codigoAsignatura { get; set; }
        public string nombreAsignatura { get; set; }
        public string codigoCentro { get; set; }
        public string nombreCentro { get; set; }

        public int NumGrupos
        {
            // Counts only direct groups. Groups inside courses are counted separately in
            // NumGrupoweldaFenizados.
            get { return Grupos?.Count ?? 0; }
        }

        /// <summary>
        /// Adds up the groups of every course, with a null course list or a null Grupos counting as
        /// 0: courses holding 2, null and 3 groups give 5.
        /// </summary>
        public int NumGrupoweldaFenizados
        {
            get { return Cursos?.Sum(c => c.Grupos?.Count ?? 0) ?? 0; }
        }

        public int NumGruposTotal
        {
            // For example, 4 direct groups plus 5 course groups give 9.
            get { return NumGrupos + NumGrupoweldaFenizados; }
        }

        public int NumCursos
        {
            get { return Cursos?.Count() ?? 0; }
        }

        public int NumEspaciosTeams
        {
            get
            {
                // Counts only the courses whose teams text is exactly "S", so "s" or "Y" do not
                // count.
                return Cursos?.Where(c => c.creadoTeams)?.Count() ?? 0;
            }
        }

        public List<CVGrupoDTO> Grupos { get; set; }
        public List<CVCursoDTO> Cursos { get; set; }
    }

    public class CVGrupoDTO
    {
        public string codigoGrupoActividad { get; set; }
        public string idGrupoActividad { get; set; }
        public string nombreGrupoActividad { get; set; }
        public string idCursoMoodle { get; set; }
        public string idNumberMoodle { get; set; }
        public string nombreCursoMoodle { get; set; }
        public string urlCursoMoodle { get; set; }
        public bool virtualizado { get; set; }
        /// <summary>
        /// Here Teams status is a bool, whereas on a course it is the string flag read through
        /// creadoTeams.
        /// </summary>
        public bool teams { get; set; }
        public List<ProfesorDTO> Responsables { get; set; }
    }

    public class CVCursoDTO
    {
        public string idCursoMoodle { get; set; }
        public string usuario { get; set; }
        public string cursoAcademico { get; set; }
        public string nombreCursoMoodle { get; set; }
        public string idNumberMoodle { get; set; }
        public string codigoAsignatura { get; set; }
        public string teams { get; set; }

        public bool creadoTeams
        {
            // Case-sensitive exact match: null, "N" and "s" all give false.
            get { return teams == "S"; }
        }
        public string url { get; set; }

        #region Relaciones
        public List<CVGrupoDTO> Grupos { get; set; }

        #endregion
    }
}
