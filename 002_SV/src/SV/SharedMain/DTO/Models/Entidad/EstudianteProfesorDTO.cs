using System.Collections.Generic;

namespace SV.SharedMain.DTO.Models.Entidad
{
    /// <summary>
    /// The teacher is identified by tipo_documento plus numero_documento, or by usuario. The lists
    /// are not initialised and may be null.
    /// </summary>
    public class EstudianteProfesorDTO
    {
        public EstudianteProfesorDTO() { }
        public int tipo_documento { get; set; }
        public string numero_documento { get; set; }

        /// <summary>
        /// Usuario del profesor
        /// </summary>
        public string usuario { get; set; }

        public string nombre { get; set; }

        public string apellido1 { get; set; }
        public string apellido2 { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Foto del profesor
        /// </summary>
        public string foto { get; set; }

        /// <summary>
        /// Listado de tutorías
        /// </summary>
        public List<HorarioTutoriaDTO> Tutorias { get; set; }

        /// <summary>
        /// Listado de asignaturas
        /// </summary>
        public List<EstudianteAsignaturaDTO> Asignaturas { get; set; }
    }
}
