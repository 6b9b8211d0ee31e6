// Stand-in for the university back end's common service, which can't be had here: academic
// years, the years with survey results, campus, buildings and rooms, and people's photos.
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Server.Endpoints;

public static class CommonEndpoints
{
    public static void MapCommonEndpoints(this WebApplication app)
    {
        var grupo = app.MapGroup("api/common").RequireAuthorization();

        grupo.MapGet("cursos", (Store store) => store.Con(s => s.CursosAcademicos.ToList()));

        // Only the years in which some survey has results.
        grupo.MapGet("cursos/encuestas", (Store store) => store.Con(s =>
            s.CursosAcademicos.Where(c => s.Encuestas.Any(e => e.curso_academico == c.Id)).ToList()));

        // Each level answers without the level below, which has its own call.
        grupo.MapGet("campus", (Store store) => store.Con(s =>
            s.Campus.Select(c => new CampusDTO { id_campus = c.id_campus, des_campus = c.des_campus }).ToList()));

        grupo.MapGet("campus/{id_campus:int}/edificios", (int id_campus, Store store) => store.Con(s =>
            s.Campus.FirstOrDefault(c => c.id_campus == id_campus) is { } campus
                ? Results.Ok(campus.Edificios.Select(e => new EdificioDTO { cod_edificio = e.cod_edificio, des_edificio = e.des_edificio }).ToList())
                : Results.NotFound()));

        grupo.MapGet("campus/{id_campus:int}/edificios/{cod_edificio}/ubicaciones", (int id_campus, string cod_edificio, Store store) => store.Con(s =>
            s.Campus.FirstOrDefault(c => c.id_campus == id_campus)?.Edificios.FirstOrDefault(e => e.cod_edificio == cod_edificio) is { } edificio
                ? Results.Ok(edificio.Ubicaciones)
                : Results.NotFound()));

        grupo.MapGet("fotos/{tipo_documento:int}/{documento}", (int tipo_documento, string documento, Store store) => store.Con(s =>
            s.Foto(tipo_documento, documento) is { } png ? Results.File(Convert.FromBase64String(png), "image/png") : Results.NotFound()));
    }
}
