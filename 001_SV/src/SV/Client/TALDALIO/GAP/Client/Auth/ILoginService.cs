using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.WebUtilities;

namespace TALDALIO.GAP.Client.Auth
{
    public interface ILoginService
    {
        Task Login();
        Task Logout();
    }

    /// <summary>
    /// Sign-in and sign-out go through the host's cookie sign-in: Login sends the browser to the
    /// host's account/login with the page to come back to (the returnUrl of
    /// authentication/login, else the current page); Logout forgets the user read last
    /// before the caller leaves for account/logout.
    /// </summary>
    public class LoginService(NavigationManager navigation, AuthenticationStateProvider authState) : ILoginService
    {
        public Task Login()
        {
            var uri = navigation.ToAbsoluteUri(navigation.Uri);
            var returnUrl = QueryHelpers.ParseQuery(uri.Query).TryGetValue("returnUrl", out var value)
                ? value.ToString()
                : uri.PathAndQuery;
            navigation.NavigateTo($"account/login?returnUrl={Uri.EscapeDataString(returnUrl)}", forceLoad: true);
            return Task.CompletedTask;
        }

        public Task Logout()
        {
            (authState as HostAuthenticationStateProvider)?.Reset();
            return Task.CompletedTask;
        }
    }
}
