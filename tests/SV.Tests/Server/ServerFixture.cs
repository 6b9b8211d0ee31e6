using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;

namespace SV.Tests.Server;

/// <summary>
/// The stand-in back end (stubs/SV.Server) in memory. Each instance builds its own store from
/// seed.json, so a test that changes data can start a fresh one.
/// </summary>
public class ServerFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// A client signed in as the seeded user through the stand-in's POST account/login; it keeps
    /// the sign-in cookie and does not follow redirects.
    /// </summary>
    public async Task<HttpClient> ClienteComoAsync(string usuario)
    {
        var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, HandleCookies = true });
        var respuesta = await client.PostAsync("account/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["usuario"] = usuario,
            ["returnUrl"] = "/",
        }));
        Assert.Equal(HttpStatusCode.Redirect, respuesta.StatusCode);
        return client;
    }

    /// <summary>The principal that api/account/user describes, built as the client builds it.</summary>
    public static async Task<ClaimsPrincipal> PrincipalAsync(HttpClient client)
    {
        var info = await client.GetFromJsonAsync<JsonElement>("api/account/user");
        var claims = info.GetProperty("claims").EnumerateArray()
            .Select(c => new Claim(c.GetProperty("type").GetString()!, c.GetProperty("value").GetString()!));
        string? tipo = info.GetProperty("isAuthenticated").GetBoolean() ? "cookie" : null;
        return new ClaimsPrincipal(new ClaimsIdentity(claims, tipo,
            info.GetProperty("nameClaimType").GetString(), info.GetProperty("roleClaimType").GetString()));
    }
}
