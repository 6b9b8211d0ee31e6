// Stand-in for the university's sign-in service, which can't be had here: a page to pick a
// seeded user, cookie sign-in with the claims UsuarioDTO.FromClaimsPrincipal reads, and the calls
// behind impersonation and role switching.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Server.Endpoints;

public static class AccountEndpoints
{
    public static void MapAccountEndpoints(this WebApplication app)
    {
        app.MapGet("account/login", (string? returnUrl, Store store) =>
            Results.Content(PaginaLogin(store, returnUrl), "text/html; charset=utf-8"));

        app.MapPost("account/login", async (HttpContext ctx, Store store) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var usuario = store.Con(s => s.Usuario(form["usuario"].ToString()));
            if (usuario == null) return Results.NotFound();
            await Entrar(ctx, usuario, null, null);
            return Results.Redirect(Destino(ctx.Request, form["returnUrl"].ToString()));
        });

        app.MapGet("account/logout", async (HttpContext ctx) =>
        {
            await ctx.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return Results.Redirect("/");
        });

        app.MapGet("api/account/user", (ClaimsPrincipal user) => InfoUsuario(user));

        // Impersonation: the admin becomes the target user; usuario_simulador keeps the admin's uid.
        app.MapPost("api/account/simular/{usuario}", async (string usuario, HttpContext ctx, Store store) =>
        {
            var destino = store.Con(s => s.Usuario(usuario));
            if (destino == null) return Results.NotFound();
            var simulador = ctx.User.FindFirst("usuario_simulador")?.Value ?? ctx.User.FindFirst("uid")?.Value;
            return Results.Ok(InfoUsuario(await Entrar(ctx, destino, null, simulador)));
        }).RequireAuthorization(p => p.RequireRole("admin"));

        app.MapDelete("api/account/simular", async (HttpContext ctx, Store store) =>
        {
            var original = store.Con(s => s.Usuario(ctx.User.FindFirst("usuario_simulador")?.Value));
            if (original == null) return Results.BadRequest();
            return Results.Ok(InfoUsuario(await Entrar(ctx, original, null, null)));
        }).RequireAuthorization();

        // Role switch: only the chosen role stays active.
        app.MapPost("api/account/rol/{rol}", async (string rol, HttpContext ctx, Store store) =>
        {
            var actual = store.Con(s => s.Usuario(ctx.User));
            if (actual?.Roles == null || !actual.Roles.Exists(r => r.Id == rol)) return Results.BadRequest();
            var simulador = ctx.User.FindFirst("usuario_simulador")?.Value;
            return Results.Ok(InfoUsuario(await Entrar(ctx, actual, rol, simulador)));
        }).RequireAuthorization();

        // Every role the user holds, not only the active one: the role switcher's options.
        app.MapGet("api/usuarios/misroles", (ClaimsPrincipal user, Store store) =>
            store.Con(s => s.Usuario(user)?.Roles) is { } roles ? Results.Ok(roles) : Results.NotFound())
            .RequireAuthorization();
    }

    private static async Task<ClaimsPrincipal> Entrar(HttpContext ctx, UsuarioDTO usuario, string? rol, string? simulador)
    {
        var claims = usuario.ToClaims(rol);
        if (!string.IsNullOrEmpty(simulador)) claims.Add(new Claim("usuario_simulador", simulador));
        var identidad = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme, "uid", ClaimTypes.Role);
        var principal = new ClaimsPrincipal(identidad);
        await ctx.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
        return principal;
    }

    /// <summary>The shape the client reads into TALDALIO.GAP.SharedMain.Auth.UserInfo.</summary>
    private static object InfoUsuario(ClaimsPrincipal user) => new
    {
        isAuthenticated = user.Identity?.IsAuthenticated == true,
        nameClaimType = "uid",
        roleClaimType = ClaimTypes.Role,
        claims = user.Claims.Select(c => new { type = c.Type, value = c.Value }),
    };

    /// <summary>returnUrl when it points into this site (relative, or absolute on this host), else "/".</summary>
    private static string Destino(HttpRequest request, string returnUrl)
    {
        if (returnUrl.StartsWith('/') && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\")) return returnUrl;
        if (Uri.TryCreate(returnUrl, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
            && uri.Authority == request.Host.Value) return uri.PathAndQuery;
        return "/";
    }

    private static string PaginaLogin(Store store, string? returnUrl)
    {
        var html = HtmlEncoder.Default;
        var filas = store.Con(s => s.Usuarios.Select(u =>
            $"""
            <li><form method="post" action="login">
              <input type="hidden" name="usuario" value="{html.Encode(u.usuario ?? "")}">
              <input type="hidden" name="returnUrl" value="{html.Encode(returnUrl ?? "/")}">
              <button type="submit">{html.Encode($"{u.nombre} {u.apellidos}")}</button>
              ({html.Encode(string.Join(", ", u.Roles?.Select(r => r.Id) ?? []))})
            </form></li>
            """).ToList());
        return $"""
            <!DOCTYPE html>
            <html lang="es"><head><meta charset="utf-8"><title>Iniciar sesión (simulado)</title></head>
            <body><h1>Iniciar sesión</h1><p>Elija un usuario:</p><ul>
            {string.Join("\n", filas)}
            </ul></body></html>
            """;
    }
}
