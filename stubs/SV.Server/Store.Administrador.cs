// Stand-in for the university back end's database, which can't be had here: the administrator's
// catalogues of legal clauses, courses and roles. Applications live in Store.Aplicaciones, with a
// copy of each course and clause they use.
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Server;

public sealed partial class Store
{
    public List<ClausulaDTO> Clausulas { get; set; } = [];
    public List<CursoDTO> Cursos { get; set; } = [];
    public List<RolDTO> Roles { get; set; } = [];
}
