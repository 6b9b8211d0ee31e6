/*
 * Checks the caching path of the HTTP service through one endpoint while signed in as a student.
 * Session storage is played by bUnit's JSInterop, so each getItem and setItem call is recorded and
 * getItem's answer can be planned per test. The endpoint's path is the storage key, and the
 * recorded calls are filtered by it.
 */
using System.Text.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using SV.Client.Services;

namespace SV.Tests.Shared;

/// <summary>BaseHttpService.GetFromStorageOrAPIAsync through WeldaFenHttpService, as lgarcia; session storage seen through JSInterop.</summary>
public class BaseHttpServiceTests : PaginaTest
{
    const string Ruta = "api/weldafen/estudiantes/1/12345678Z/creditosreconocidos";

    /// <summary>
    /// Counts only calls whose first argument is this route, so storage calls for other keys do not
    /// interfere.
    /// </summary>
    IEnumerable<JSRuntimeInvocation> Llamadas(string funcion) => JSInterop.Invocations.Where(i => i.Identifier == funcion && Equals(i.Arguments[0], Ruta));

    /// <summary>
    /// Cached: the single CACHE item comes back and nothing is written. Refresh: getItem is never
    /// called and the two fetched plans are stored. Nothing cached: getItem runs once, loose mode
    /// answers null, and the fetch is stored.
    /// </summary>
    [Theory]
    [InlineData(true, false, "CACHE", false)] // cached: returned as is, the API is not asked
    [InlineData(true, true, "G21,G40", true)] // refresh: the cache is not read, the fetch is stored
    [InlineData(false, false, "G21,G40", true)] // nothing cached: fetched and stored
    public async Task Returns_the_cached_value_or_fetches_and_stores_it(bool cacheada, bool refresh, string plan, bool guardada)
    {
        await ComoAsync("lgarcia");
        if (cacheada)
            JSInterop.Setup<string?>("sessionStorage.getItem", Ruta).SetResult("""[{"id":"CACHE"}]""");

        var resultado = await Services.GetRequiredService<WeldaFenHttpService>().GetCreditosReconocidosAsync(1, "12345678Z", refresh);

        Assert.True(resultado.Ok);
        Assert.Equal(plan, string.Join(",", resultado.Data.Select(p => p.Id)));
        Assert.Equal(refresh ? 0 : 1, Llamadas("sessionStorage.getItem").Count());
        // Each setItem's second argument is the JSON written, and its array length gives how many
        // items were stored: 2 for the fetched data.
        var escritas = Llamadas("sessionStorage.setItem").Select(i => JsonDocument.Parse((string)i.Arguments[1]!).RootElement.GetArrayLength());
        Assert.Equal(guardada ? [2] : [], escritas);
    }

    /// <summary>
    /// Another student's document gets a 403 and no message. A throwing getItem gives the generic
    /// load error. In both cases nothing is written.
    /// </summary>
    [Theory]
    [InlineData("99999999R", false, null)] // another student's record: 403, no message
    [InlineData("12345678Z", true, "Error al cargar los datos")] // session storage throws
    public async Task A_failure_gives_Ok_false_and_nothing_stored(string documento, bool almacenFalla, string? mensaje)
    {
        await ComoAsync("lgarcia");
        if (almacenFalla)
            JSInterop.Setup<string?>("sessionStorage.getItem", _ => true).SetException(new JSException("sessionStorage"));

        var resultado = await Services.GetRequiredService<WeldaFenHttpService>().GetCreditosReconocidosAsync(1, documento);

        Assert.False(resultado.Ok);
        Assert.Null(resultado.Data);
        Assert.Equal(mensaje, resultado.Message);
        Assert.Empty(Llamadas("sessionStorage.setItem"));
    }
}
