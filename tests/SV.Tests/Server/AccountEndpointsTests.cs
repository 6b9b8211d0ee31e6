using System.Net;
using System.Net.Http.Json;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Tests.Server;

public class AccountEndpointsTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    [Fact]
    public async Task User_carries_the_claims_UsuarioDTO_reads()
    {
        var client = await server.ClienteComoAsync("mdubois");

        var principal = await ServerFixture.PrincipalAsync(client);
        var usuario = UsuarioDTO.FromClaimsPrincipal(principal);

        Assert.True(principal.Identity!.IsAuthenticated);
        Assert.Equal("mdubois", principal.Identity.Name);
        Assert.Equal("X1234567L", usuario.documento);
        Assert.Equal(TipoUsuario.Alumno, usuario.tipo);
        Assert.True(principal.IsInRole("alumno"));
    }

    [Fact]
    public async Task User_is_anonymous_without_sign_in()
    {
        var principal = await ServerFixture.PrincipalAsync(server.CreateClient());

        Assert.False(principal.Identity!.IsAuthenticated);
        Assert.Empty(principal.Claims);
    }

    [Fact]
    public async Task Admin_impersonates_and_returns()
    {
        var client = await server.ClienteComoAsync("pgomez");

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/account/simular/lgarcia", null)).StatusCode);
        var simulado = UsuarioDTO.FromClaimsPrincipal(await ServerFixture.PrincipalAsync(client));
        Assert.Equal(("lgarcia", "pgomez"), (simulado.usuario, simulado.usuario_simulador));

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync("api/account/simular")).StatusCode);
        var original = UsuarioDTO.FromClaimsPrincipal(await ServerFixture.PrincipalAsync(client));
        Assert.Equal(("pgomez", null), (original.usuario, original.usuario_simulador));
    }

    [Fact]
    public async Task Student_may_not_impersonate()
    {
        var client = await server.ClienteComoAsync("lgarcia");

        var respuesta = await client.PostAsync("api/account/simular/pgomez", null);

        Assert.Equal(HttpStatusCode.Forbidden, respuesta.StatusCode);
    }

    [Fact]
    public async Task Role_switch_leaves_only_that_role_active()
    {
        var client = await server.ClienteComoAsync("pgomez");

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/account/rol/pdi", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/account/rol/uga", null)).StatusCode);

        var usuario = UsuarioDTO.FromClaimsPrincipal(await ServerFixture.PrincipalAsync(client));
        var misRoles = await client.GetFromJsonAsync<List<RolDTO>>("api/usuarios/misroles");
        Assert.Equal(["uga"], usuario.Roles.Select(r => r.Id));
        Assert.Equal(["admin", "uga", "vicest"], misRoles!.Select(r => r.Id));
    }
}
