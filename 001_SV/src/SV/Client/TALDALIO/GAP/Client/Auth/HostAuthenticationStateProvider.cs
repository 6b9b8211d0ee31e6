using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components.Authorization;
using SV.Client.Services;
using TALDALIO.GAP.DTO.Auth;
using TALDALIO.GAP.SharedMain.Auth;

namespace TALDALIO.GAP.Client.Auth
{
    /// <summary>
    /// Reads the signed-in user from the host (its cookie sign-in) and keeps CurrentUsuario of the
    /// state container in step. Impersonation and the active role are changed on the host, which
    /// signs in the new principal; the state is then read again.
    /// </summary>
    public class HostAuthenticationStateProvider(HttpClient client, StateContainerService currentState) : AuthenticationStateProvider
    {
        private static readonly JsonSerializerOptions options = new(JsonSerializerDefaults.Web) { Converters = { new ClaimConverter() } };
        private Task<AuthenticationState>? state;

        public override Task<AuthenticationState> GetAuthenticationStateAsync() => state ??= FetchStateAsync();

        public Task SetUsuarioSimuladoAsync(string usuario) => ChangeAsync(HttpMethod.Post, $"api/account/simular/{Uri.EscapeDataString(usuario)}");

        public Task CloseUsuarioSimuladoAsync() => ChangeAsync(HttpMethod.Delete, "api/account/simular");

        public Task ChangeUsuarioRolAsync(string rol) => ChangeAsync(HttpMethod.Post, $"api/account/rol/{Uri.EscapeDataString(rol)}");

        /// <summary>
        /// Forgets the user read last, so the next read asks the host again.
        /// </summary>
        public void Reset() => state = null;

        private async Task ChangeAsync(HttpMethod method, string path)
        {
            var response = await client.SendAsync(new HttpRequestMessage(method, path));
            response.EnsureSuccessStatusCode();
            // The new state is read before it is told, so no view waits on it, shows Authorizing
            // and builds the page that made the change (and runs its action) a second time.
            var nuevo = await FetchStateAsync();
            state = Task.FromResult(nuevo);
            NotifyAuthenticationStateChanged(state);
        }

        private async Task<AuthenticationState> FetchStateAsync()
        {
            var user = await client.GetFromJsonAsync<UserInfo>("api/account/user", options) ?? UserInfo.Anonymous;
            var identity = user.IsAuthenticated
                ? new ClaimsIdentity(user.Claims, "Host", user.NameClaimType, user.RoleClaimType)
                : new ClaimsIdentity();
            var principal = new ClaimsPrincipal(identity);
            currentState.CurrentUsuario = user.IsAuthenticated ? new UsuarioDTO(principal) : null;
            return new AuthenticationState(principal);
        }

        /// <summary>
        /// The host sends each claim as {type, value}.
        /// </summary>
        private class ClaimConverter : JsonConverter<Claim>
        {
            private record ClaimValue(string Type, string Value);

            public override Claim Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                var claim = JsonSerializer.Deserialize<ClaimValue>(ref reader, options)!;
                return new Claim(claim.Type, claim.Value);
            }

            public override void Write(Utf8JsonWriter writer, Claim value, JsonSerializerOptions options) =>
                JsonSerializer.Serialize(writer, new ClaimValue(value.Type, value.Value), options);
        }
    }
}
