using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using SV.Client;
using SV.Tests.Server;

namespace SV.Tests;

/// <summary>
/// Renders the client's real pages and components with the services registered as Program.cs
/// registers them, over an HttpClient of the stand-in server signed in as a seeded user: client
/// code, HTTP, stand-in, store and back.
/// </summary>
public abstract class PaginaTest : BunitContext
{
    protected readonly ServerFixture Servidor = new();

    // Each test starts its own stand-in, and CI runs them side by side: the first answers can be slow.
    static PaginaTest() => DefaultWaitTimeout = TimeSpan.FromSeconds(15);

    protected PaginaTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Signs the seeded user in on the stand-in (none: anonymous) and registers the client's services.</summary>
    protected async Task ComoAsync(string? usuario)
    {
        var http = usuario == null ? Servidor.CreateClient() : await Servidor.ClienteComoAsync(usuario);
        Services.AddScoped(_ => http);
        Services.AddSVClient();
        // bUnit puts a placeholder in; the pages check roles with the real service.
        Services.Replace(ServiceDescriptor.Transient<IAuthorizationService, DefaultAuthorizationService>());
        await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
    }

    /// <summary>Renders the component as the router does: under the cascading authentication state.</summary>
    protected IRenderedComponent<CascadingAuthenticationState> RenderPagina<TComponent>(Action<ComponentParameterCollectionBuilder<TComponent>>? parametros = null)
        where TComponent : IComponent =>
        Render<CascadingAuthenticationState>(p => p.AddChildContent<TComponent>(parametros ?? (_ => { })));

    protected override void Dispose(bool disposing)
    {
        if (disposing) Servidor.Dispose();
        base.Dispose(disposing);
    }
}
