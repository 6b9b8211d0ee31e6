/*
 * Client entry point: top-level statements mount App on the #app element and HeadOutlet after the
 * head content. They register an HttpClient rooted at the host's base address plus the services
 * from AddSVClient, then build and run. AddSVClient is an extension method, so the same
 * registrations can be applied to any IServiceCollection.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;
using SV.Client;
using SV.Client.Services;
using TALDALIO.GAP.Client.Auth;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Scoped, with the host's base address, so relative request paths resolve against the site that
// served the app.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddSVClient();

// Every registration has to happen before Build, because the service collection is fixed after it.
await builder.Build().RunAsync();

namespace SV.Client
{
    public static class ClientServices
    {
        /// <summary>
        /// Every service the pages and components inject, but the HttpClient, whose base address is
        /// the host's. The tests register the same.
        /// </summary>
        public static IServiceCollection AddSVClient(this IServiceCollection services)
        {
            services.AddHttpClient();
            services.AddScoped<StateContainerService>();
            services.AddScoped<MenuHttpService>();
            services.AddScoped<MisAplicacionesHttpService>();
            services.AddScoped<ClausulasLegalesHttpService>();
            services.AddScoped<CommonHttpService>();
            services.AddScoped<ConvocatoriasExtraordinariasHttpService>();
            services.AddScoped<EstudiantesHttpService>();
            services.AddScoped<FilesHttpService>();
            services.AddScoped<ProcesosUGAHttpService>();
            services.AddScoped<ProfesoresHttpService>();
            services.AddScoped<WeldaFenPDIHttpService>();
            services.AddScoped<RolesOdataService>();
            services.AddScoped<UsersOdataService>();
            services.AddScoped<WeldaFenHttpService>();
            services.AddRadzenComponents();
            services.AddBlazoredLocalStorage();
            services.AddBlazoredSessionStorage();
            services.AddLocalization();
            services.AddAuthorizationCore();
            // Registered once as its own type and then exposed as AuthenticationStateProvider
            // through a factory, so both requests resolve to the same scoped instance.
            services.AddScoped<HostAuthenticationStateProvider>();
            services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<HostAuthenticationStateProvider>());
            services.AddScoped<ILoginService, LoginService>();
            return services;
        }
    }
}
