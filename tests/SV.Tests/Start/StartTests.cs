using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SV.Client.Pages;
using SV.Client.Services;
using SV.Client.Shared.Layout;
using SV.Client.Shared.TALDALIOComponents;
using TALDALIO.GAP.Client.Auth;

namespace SV.Tests.Start;

public class StartTests : PaginaTest
{
    private async Task<System.Security.Claims.ClaimsPrincipal> UsuarioActualAsync() =>
        (await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

    [Fact]
    public async Task Menu_ShowsTheAreasOfTheSignedInUsersRoles()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddContent(0, "cuerpo"))));
        cut.WaitForAssertion(() => Assert.Contains("Alumno", cut.Markup));
        Assert.DoesNotContain("Administrador", cut.Markup);
        Assert.Contains("cuerpo", cut.Markup);
        Assert.Contains("Lucía García Pérez", cut.Markup);
    }

    [Fact]
    public async Task Login_SendsAnAnonymousVisitorToTheHostsSignIn()
    {
        await ComoAsync(null);
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo("authentication/login?returnUrl=%2Falumno%2Fnotas");
        RenderPagina<Authentication>(p => p.Add(a => a.Action, "login"));
        Assert.EndsWith("account/login?returnUrl=%2Falumno%2Fnotas", nav.Uri);
    }

    [Fact]
    public async Task RolSelect_LeavesOnlyTheChosenRoleActive()
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<TALDALIORolSelect>();
        cut.WaitForAssertion(() => Assert.Contains("Rol activo", cut.Markup));
        cut.Find("select").Change("uga");
        var estado = Services.GetRequiredService<StateContainerService>();
        cut.WaitForAssertion(() => Assert.Equal(["uga"], estado.CurrentUsuario!.Roles.Select(r => r.Id)));
        Assert.True((await UsuarioActualAsync()).IsInRole("uga"));
    }

    [Fact]
    public async Task Impersonation_ChangesTheUserUntilClosed()
    {
        await ComoAsync("pgomez");
        await Services.GetRequiredService<HostAuthenticationStateProvider>().SetUsuarioSimuladoAsync("mdubois");
        var estado = Services.GetRequiredService<StateContainerService>();
        Assert.Equal("mdubois", estado.GetUsuarioUID());
        Assert.Equal("pgomez", estado.CurrentUsuario!.usuario_simulador);

        var cut = RenderPagina<Authentication>(p => p.Add(a => a.Action, "close"));
        cut.WaitForAssertion(() => Assert.Equal("pgomez", estado.GetUsuarioUID()));
    }
}
