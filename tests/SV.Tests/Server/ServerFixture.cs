using System.Net;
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
}
