/*
 * Four extension methods on IJSRuntime read and write values in the browser's localStorage and
 * sessionStorage through JS interop. They serialise with System.Text.Json on write and deserialise
 * the stored string back to T on read.
 */
using System.Text.Json;
using Microsoft.JSInterop;

namespace SV.Client
{
    /// <summary>
    /// Keeps values as JSON in the browser's localStorage or, for this tab only, its sessionStorage.
    /// </summary>
    public static class JSRuntimeExtensions
    {
        public static async Task<T?> GetFromLocalStorageAsync<T>(this IJSRuntime js, string key)
        {
            var json = await js.InvokeAsync<string?>("localStorage.getItem", key);
            // A missing key comes back as null and an empty string is handled the same way; both
            // return default(T) without calling the deserialiser.
            return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json);
        }

        public static ValueTask SetInLocalStorageAsync<T>(this IJSRuntime js, string key, T value) =>
            js.InvokeVoidAsync("localStorage.setItem", key, JsonSerializer.Serialize(value));

        public static async Task<T?> GetFromSessionStorageAsync<T>(this IJSRuntime js, string key)
        {
            var json = await js.InvokeAsync<string?>("sessionStorage.getItem", key);
            return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json);
        }

        public static ValueTask SetInSessionStorage<T>(this IJSRuntime js, string key, T value) =>
            js.InvokeVoidAsync("sessionStorage.setItem", key, JsonSerializer.Serialize(value));
    }
}
