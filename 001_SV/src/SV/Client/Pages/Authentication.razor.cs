/*
 * Handles the /authentication/{action} route once, when the component initializes. For "login", an
 * unauthenticated user is sent into the login service's flow. An authenticated user is redirected
 * to the returnUrl query value, but only when IsLocalUrl finds it on the app's own scheme and
 * host. "logout" calls the login service and then forces a full page load of account/logout.
 * "close" calls CloseUsuarioSimuladoAsync on the state provider and goes to the root; any other
 * action does nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.WebUtilities;
using TALDALIO.GAP.Client.Auth;
using SV.Client.Services;

namespace SV.Client.Pages;

[Route("/authentication/{action}")]
public class Authentication : ComponentBase
{
    [Inject]
    AuthenticationStateProvider authState { get; set; } = null!;

    [Inject]
    StateContainerService currentState { get; set; } = null!;

    [Inject]
    NavigationManager navigationManager { get; set; } = null!;

    [Inject]
    private ILoginService LoginManager { get; set; } = null!;

    [CascadingParameter]
    Task<AuthenticationState>? authenticationState { get; set; }

    [Parameter]
    public string Action { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        if (Action == "login")
        {
            var auth = await authenticationState!;
            // A missing state or an unauthenticated identity starts the login flow; otherwise the
            // user is already signed in and only needs redirecting.
            if (auth is null || (!auth.User.Identity!.IsAuthenticated))
                await LoginManager.Login();
            else
            {
                var uri = navigationManager.ToAbsoluteUri(navigationManager.Uri);
                if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("returnUrl", out var returnUrl))
                {
                    returnUrl = Convert.ToString(returnUrl);
                    // The value may arrive still percent-encoded, so it is decoded before the host
                    // check; if the key is absent or empty, the page stays where it is.
                    returnUrl = Uri.UnescapeDataString(returnUrl);
                    if (!string.IsNullOrEmpty(returnUrl) && IsLocalUrl(returnUrl.ToString()))
                        navigationManager.NavigateTo(returnUrl, false);
                }
            }
        }
        else if (Action == "logout")
        {
            await LoginManager.Logout();
            // forceLoad true makes the browser request account/logout from the server instead of
            // routing inside the client.
            navigationManager.NavigateTo("account/logout", true);
        }
        else if (Action == "close")
        {
            // The registered provider must be a HostAuthenticationStateProvider, or this cast
            // throws.
            await ((HostAuthenticationStateProvider)authState).CloseUsuarioSimuladoAsync();
            navigationManager.NavigateTo("/");
        }
    }

    private bool IsLocalUrl(string url)
    {
        var baseUri = new Uri(navigationManager.BaseUri);
        if (!Uri.TryCreate(baseUri, url, out var target))
            return false;
        return Uri.Compare(target, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
    }
}
