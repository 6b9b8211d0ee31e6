/*
 * Exercises the app shell while signed in through the in-memory server: the layout's menu for the
 * user's roles, the login redirect for an anonymous visitor, choosing one active role,
 * impersonating a user and closing it, and the home widgets for a student. RenderApp renders the
 * whole App, router included, and waits until the menu has loaded before the test goes on.
 * UsuarioActualAsync reads the principal that the authentication state provider reports at that
 * moment.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SV.Client;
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
        // The layout gets a plain body fragment, so the test can check that the page's content
        // renders inside it.
        var cut = RenderPagina<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddContent(0, "cuerpo"))));
        cut.WaitForAssertion(() => Assert.Contains("Alumno", cut.Markup));
        // A student has no administrator area, so that menu entry must be missing.
        Assert.DoesNotContain("Administrador", cut.Markup);
        Assert.Contains("cuerpo", cut.Markup);
        Assert.Contains("Lucía García Pérez", cut.Markup);
    }

    [Fact]
    public async Task Login_SendsAnAnonymousVisitorToTheHostsSignIn()
    {
        await ComoAsync(null);
        var nav = Services.GetRequiredService<NavigationManager>();
        // Sets the URI whose returnUrl the redirect to the host's sign-in must keep unchanged.
        nav.NavigateTo("authentication/login?returnUrl=%2Falumno%2Fnotas");
        RenderPagina<Authentication>(p => p.Add(a => a.Action, "login"));
        Assert.EndsWith("account/login?returnUrl=%2Falumno%2Fnotas", nav.Uri);
    }

    /// <summary>The app as the program starts it: its router, layout and menu at "/".</summary>
    private IRenderedComponent<App> RenderApp()
    {
        // Home's charts measure themselves through JS.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>(_ => true).SetResult(new() { Width = 300, Height = 300 });
        var cut = Render<App>();
        // Waiting for this entry is the sign that the menu has loaded.
        cut.WaitForAssertion(() => Assert.Contains("Mis cláusulas legales", Menu(cut)));
        return cut;
    }

    private static string Menu(IRenderedComponent<App> cut) => cut.Find(".rz-panel-menu").TextContent;

    [Fact]
    public async Task RolSelect_LeavesOnlyTheChosenRoleActiveAndItsMenu()
    {
        await ComoAsync("pgomez");
        var cut = RenderApp();
        cut.WaitForAssertion(() => Assert.Contains("Cursos", Menu(cut)));
        // Choosing uga must narrow the roles to that one role, make the principal report it, and
        // swap the menu: Adaptaciones appears and Cursos goes.
        cut.Find("nav select").Change("uga");
        var estado = Services.GetRequiredService<StateContainerService>();
        cut.WaitForAssertion(() => Assert.Equal(["uga"], estado.CurrentUsuario!.Roles.Select(r => r.Id)));
        Assert.True((await UsuarioActualAsync()).IsInRole("uga"));
        cut.WaitForAssertion(() => Assert.Contains("Adaptaciones", Menu(cut)));
        Assert.DoesNotContain("Cursos", Menu(cut));
    }

    [Fact]
    public async Task Impersonation_ChangesTheUserAndMenuUntilClosedOnce()
    {
        await ComoAsync("pgomez");
        var cut = RenderApp();
        // Runs on the renderer's dispatcher because it changes authentication state that rendered
        // components observe.
        await cut.InvokeAsync(() => Services.GetRequiredService<HostAuthenticationStateProvider>().SetUsuarioSimuladoAsync("lgarcia"));
        var estado = Services.GetRequiredService<StateContainerService>();
        Assert.Equal("lgarcia", estado.GetUsuarioUID());
        // The UID is now the impersonated user's, while usuario_simulador keeps the real user's
        // id.
        Assert.Equal("pgomez", estado.CurrentUsuario!.usuario_simulador);
        cut.WaitForAssertion(() => Assert.Contains("Anulación de matrícula", Menu(cut)));

        var nav = Services.GetRequiredService<NavigationManager>();
        // Closing must restore the real user, return to the base URI and raise no exception in the
        // renderer.
        nav.NavigateTo("/authentication/close");
        cut.WaitForAssertion(() => Assert.Equal("pgomez", estado.GetUsuarioUID()));
        // Home's cards are read after the close has gone through; a second close would have failed by then.
        cut.WaitForAssertion(() => Assert.Contains("Ir a aplicación", cut.Markup));
        Assert.Equal(nav.BaseUri, nav.Uri);
        Assert.False(Renderer.UnhandledException.IsCompleted);
        Assert.DoesNotContain("Anulación de matrícula", Menu(cut));
    }

    [Fact]
    public async Task Home_PlacesTheWidgetsOfTheUsersRole()
    {
        await ComoAsync("lgarcia");
        // The student's home shows gauges, and their size query is answered here.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createGauge", _ => true).SetResult(new() { Width = 300, Height = 300 });
        var cut = RenderPagina<SV.Client.Pages.Index>();
        cut.WaitForAssertion(() => Assert.Contains("Grado en Matemáticas", cut.Markup));
        cut.WaitForAssertion(() => Assert.Contains("Campus virtual", cut.Markup));
        // Access statistics is not a student widget, so it must be missing.
        Assert.DoesNotContain("Estadísticas de accesos", cut.Markup);
    }
}
