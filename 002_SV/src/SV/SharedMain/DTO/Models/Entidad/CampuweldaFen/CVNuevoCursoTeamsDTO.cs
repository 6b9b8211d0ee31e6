/*
 * Holds two nullable strings, usuario and idcurso, and nothing else.
 */
namespace SV.SharedMain.DTO.Models.Entidad.CampuweldaFen {
    public class CVNuevoCursoTeamsDTO {
        public string? usuario { get; set; }
        public string? idcurso { get; set; }
    }
}
