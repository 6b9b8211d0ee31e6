using System.Net.Http.Json;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;

namespace SV.Tests.Server;

public class MisAplicacionesEndpointsTests
{
    [Fact]
    public async Task Accepted_clause_reads_back_accepted_until_withdrawn()
    {
        using var server = new ServerFixture();
        var client = await server.ClienteComoAsync("jmartin");

        var aceptar = await client.PostAsJsonAsync("api/misaplicaciones/clausulas/1/2025/2", true);
        Assert.True(await aceptar.Content.ReadFromJsonAsync<bool>());
        Assert.True(await AceptadaAsync(client, 1, 2));

        (await client.DeleteAsync("api/misaplicaciones/clausulas/1/2025/2")).EnsureSuccessStatusCode();
        Assert.False(await AceptadaAsync(client, 1, 2));
    }

    private static async Task<bool> AceptadaAsync(HttpClient client, int cod_aplicacion, int cod_clausula)
    {
        var aplicacion = await client.GetFromJsonAsync<MiAplicacionDTO>($"api/misaplicaciones/{cod_aplicacion}");
        return aplicacion!.Cursos.SelectMany(c => c.Clausulas!).Single(cl => cl.cod_clausula == cod_clausula).aceptada;
    }
}
