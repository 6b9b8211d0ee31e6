// Stand-in for the university back end's legal-clauses service, which can't be had here: the
// applications open to the signed-in user's roles, with the clauses of each course and whether
// this user accepted them; accepting and withdrawing change the store.
using System.Security.Claims;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;

namespace SV.Server.Endpoints;

public static class MisAplicacionesEndpoints
{
    public static void MapMisAplicacionesEndpoints(this WebApplication app)
    {
        var grupo = app.MapGroup("api/misaplicaciones").RequireAuthorization();

        grupo.MapGet("", (ClaimsPrincipal user, Store store) =>
            store.Con(s => MisAplicaciones(s, user)));

        grupo.MapGet("{id}", (string id, ClaimsPrincipal user, Store store) =>
            store.Con(s => MisAplicaciones(s, user).FirstOrDefault(a => a.cod_aplicacion.ToString() == id || a.id_aplicacion == id))
                is { } app ? Results.Ok(app) : Results.NotFound());

        // The client's PostToAPIAsync<bool> reads a JSON boolean back; DeleteToAPIAsync only needs a 200.
        grupo.MapPost("clausulas/{cod_aplicacion:int}/{cod_curso:int}/{cod_clausula:int}",
            (int cod_aplicacion, int cod_curso, int cod_clausula, ClaimsPrincipal user, Store store) => store.Con(s =>
            {
                var clausula = Clausula(s, user, cod_aplicacion, cod_curso, cod_clausula);
                if (clausula == null) return Results.NotFound();
                var aceptada = new ClausulaAceptada(Uid(user), cod_aplicacion, cod_curso, cod_clausula);
                if (!s.ClausulasAceptadas.Contains(aceptada)) s.ClausulasAceptadas.Add(aceptada);
                return Results.Ok(true);
            }));

        grupo.MapDelete("clausulas/{cod_aplicacion:int}/{cod_curso:int}/{cod_clausula:int}",
            (int cod_aplicacion, int cod_curso, int cod_clausula, ClaimsPrincipal user, Store store) => store.Con(s =>
            {
                var clausula = Clausula(s, user, cod_aplicacion, cod_curso, cod_clausula);
                if (clausula == null) return Results.NotFound();
                var aceptada = new ClausulaAceptada(Uid(user), cod_aplicacion, cod_curso, cod_clausula);
                if (clausula.irevocable && s.ClausulasAceptadas.Contains(aceptada)) return Results.BadRequest();
                s.ClausulasAceptadas.Remove(aceptada);
                return Results.Ok();
            }));
    }

    private static string Uid(ClaimsPrincipal user) => user.FindFirst("uid")?.Value ?? "";

    /// <summary>Active applications whose roles meet one of the user's active roles.</summary>
    private static IEnumerable<AplicacionDTO> Aplicaciones(Store s, ClaimsPrincipal user) =>
        s.Aplicaciones.Where(a => a.activo && (a.roles ?? "").Split(',').Any(r => user.IsInRole(r.Trim())));

    private static ClausulaDTO? Clausula(Store s, ClaimsPrincipal user, int cod_aplicacion, int cod_curso, int cod_clausula) =>
        Aplicaciones(s, user).FirstOrDefault(a => a.cod_aplicacion == cod_aplicacion)?
            .Cursos?.FirstOrDefault(c => c.activo && c.cod_curso == cod_curso)?
            .Clausulas?.FirstOrDefault(cl => cl.activo && cl.cod_clausula == cod_clausula);

    private static List<MiAplicacionDTO> MisAplicaciones(Store s, ClaimsPrincipal user)
    {
        string uid = Uid(user);
        return Aplicaciones(s, user).OrderBy(a => a.peso).Select(a => new MiAplicacionDTO
        {
            cod_aplicacion = a.cod_aplicacion,
            id_aplicacion = a.id_aplicacion,
            des1_aplicacion = a.des1_aplicacion,
            url_aplicacion = a.url_aplicacion,
            resumen = a.resumen,
            cuerpo = a.cuerpo,
            portada = a.portada,
            roles = a.roles,
            menuitem = a.menuitem,
            menuitem_icono = a.menuitem_icono,
            menuitem_activo = a.menuitem_activo,
            menuitem_peso = a.menuitem_peso,
            Cursos = (a.Cursos ?? []).Where(c => c.activo).Select(c => new MiCursoDTO
            {
                cod_curso = c.cod_curso,
                id_curso = c.id_curso,
                des1_curso = c.des1_curso ?? "",
                Clausulas = (c.Clausulas ?? []).Where(cl => cl.activo).Select(cl => new MiClausulaDTO
                {
                    cod_clausula = cl.cod_clausula,
                    id_clausula = cl.id_clausula,
                    des1_clausula = cl.des1_clausula,
                    obligatoria = cl.obligatoria,
                    irevocable = cl.irevocable,
                    cuerpo = cl.cuerpo,
                    aceptada = s.ClausulasAceptadas.Contains(new ClausulaAceptada(uid, a.cod_aplicacion, c.cod_curso, cl.cod_clausula)),
                }).ToList(),
            }).ToList(),
        }).ToList();
    }
}
