/*
 * Checks that a user turned into claims by ToClaims and read back with FromClaimsPrincipal keeps
 * its user name, document and user type, even with no mail or names set.
 */
using System.Security.Claims;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Tests.SharedMain;

public class UsuarioDTOTests
{
    [Fact]
    public void ToClaims_OfAUserWithoutMailOrNames_RoundTripsTheRest()
    {
        var usuario = new UsuarioDTO { usuario = "lgarcia", id_tipo_documento = "N", documento = "12345678Z", Roles = [new() { Id = "alumno" }] };

        var leido = UsuarioDTO.FromClaimsPrincipal(new ClaimsPrincipal(new ClaimsIdentity(usuario.ToClaims())));

        Assert.Equal("lgarcia", leido.usuario);
        Assert.Equal("12345678Z", leido.documento);
        Assert.Equal(TipoUsuario.Alumno, leido.tipo);
    }
}
