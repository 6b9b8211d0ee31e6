// Stand-in for the Blazored.SessionStorage package (not served by the registry here): only the
// members the client calls, kept in the browser's sessionStorage as JSON through IJSRuntime.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
    ValueTask<T?> GetItemAsync<T>(string key);
    ValueTask SetItemAsync<T>(string key, T data);
}

public class SessionStorageService(IJSRuntime jsRuntime) : ISessionStorageService
{
    private static readonly JsonSerializerOptions options = new(JsonSerializerDefaults.Web);

    public async ValueTask<T?> GetItemAsync<T>(string key)
    {
        var json = await jsRuntime.InvokeAsync<string?>("sessionStorage.getItem", key);
        return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
    }

    public ValueTask SetItemAsync<T>(string key, T data) =>
        jsRuntime.InvokeVoidAsync("sessionStorage.setItem", key, JsonSerializer.Serialize(data, options));
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services) =>
        services.AddScoped<ISessionStorageService, SessionStorageService>();
}
