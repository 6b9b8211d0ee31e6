/*
 * ActaDTO links a CursoDTO, AsignaturaDTO, GrupoDTO and ConvocatoriaDTO, and keeps fecha_apertura
 * and status fields such as publicada and CERRADAPROF as strings, not booleans or dates. Its
 * Lineas list, null until assigned, holds ActaLineaDTO rows. Each row has Apellido1, Apellido2,
 * Nombre, Documento, Tipo, a double Nota, a Calificacion string and Plan.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Collections.Generic;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class ActaDTO {
        public CursoDTO Curso { get; set; }
        public AsignaturaDTO Asignatura { get; set; }
        public GrupoDTO Grupo { get; set; }
        public ConvocatoriaDTO Convocatoria { get; set; }
        public string fecha_apertura { get; set; }
        public string publicada { get; set; }
        public string CERRADAPROF { get; set; }
        public string CERRADADEFI { get; set; }
        public string ORDEN { get; set; }
        public string ARCHIVADA { get; set; }
        public string COMPLEMENTARIA { get; set; }
        public List<ActaLineaDTO> Lineas { get; set; }
    }
    public class ActaLineaDTO {
        public string Apellido1 { get; set; }
        public string Apellido2 { get; set; }
        public string Nombre { get; set; }
        public string Documento { get; set; }
        public string Tipo { get; set; }
        public double Nota { get; set; }
        public string Calificacion { get; set; }
        public string Plan { get; set; }
    }
}
