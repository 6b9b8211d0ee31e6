/*
 * Describes one entry in ConvalidacionesPlanDTO's list as eight string properties added to
 * BaseDTO. Every value, including credits and marks, is carried as text, so no numeric parsing or
 * range check happens here.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Convalidaciones
{
    public class ConvalidacionesConvalidacionDTO : BaseDTO
    {
        public string Creditos                                  { get; set; }
        public string Tipo                                      { get; set; }
        public string Calificacion                              { get; set; }
        public string Nota                                      { get; set; }
        public string Convocatoria                              { get; set; }
        public string TipoPeticion                              { get; set; }
        public string TipoElemento                              { get; set; }
        public string Estado                                    { get; set; }
    }
}
