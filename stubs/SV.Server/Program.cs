// Stand-in for the university back end and its sign-in service, which can't be had here.
// Hosts the built Blazor client and answers the client's api/... calls from an in-memory Store
// read from seed.json; the address comes from --urls.
using Microsoft.AspNetCore.Authentication.Cookies;
using SV.Server;
using SV.Server.Endpoints;

var builder = WebApplication.CreateBuilder(args);
// Serve the client's files from the build output in every environment, not only Development.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddSingleton(_ => Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o =>
    {
        o.LoginPath = "/account/login";
        // API calls get a status code; pages get the redirect to the login page.
        o.Events.OnRedirectToLogin = ctx => EsApi(ctx.Request) ? Estado(ctx.Response, 401) : Redirigir(ctx.Response, ctx.RedirectUri);
        o.Events.OnRedirectToAccessDenied = ctx => EsApi(ctx.Request) ? Estado(ctx.Response, 403) : Redirigir(ctx.Response, ctx.RedirectUri);
    });
builder.Services.AddAuthorization();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();

app.MapAccountEndpoints();
app.MapMenuEndpoints();
app.MapMisAplicacionesEndpoints();
app.MapCommonEndpoints();
app.MapPDIEndpoints();
app.MapAdministradorEndpoints();
app.MapUGAEndpoints();
app.MapAlumnoEndpoints();
app.MapConvocatoriasEndpoints();

// Unknown api/... paths are a 404, not the client's index.html.
app.Map("api/{**resto}", () => Results.NotFound());
app.MapFallbackToFile("index.html");

app.Run();

static bool EsApi(HttpRequest request) => request.Path.Value!.StartsWith("/api");

static Task Estado(HttpResponse response, int status)
{
    response.StatusCode = status;
    return Task.CompletedTask;
}

static Task Redirigir(HttpResponse response, string uri)
{
    response.Redirect(uri);
    return Task.CompletedTask;
}

public partial class Program { }
