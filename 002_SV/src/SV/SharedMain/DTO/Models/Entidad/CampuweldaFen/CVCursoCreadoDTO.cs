/*
 * Holds three nullable strings, id, shortname and urlcurso, each null until set.
 */
namespace SV.SharedMain.DTO.Models.Entidad.CampuweldaFen {
    public class CVCursoCreadoDTO {
        public string? id { get; set; }
        public string? shortname { get; set; }
        public string? urlcurso { get; set; }
    }
}
