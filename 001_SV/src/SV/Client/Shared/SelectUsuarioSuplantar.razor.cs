/*
 * Shows a button, only to users in the "admin" role, that opens a user search dialog and then
 * impersonates the chosen user. OpenBuscador awaits the dialog's ResultadoAccion, takes the
 * UsuarioDTO in its datos, passes its usuario to SetUsuarioSimuladoAsync on the authentication
 * state provider, and then navigates to the root.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Auth;
using TALDALIO.GAP.Client.Helpers;
using TALDALIO.GAP.DTO.Auth;
using SV.Client.Services;

namespace SV.Client.Shared
{
    public class SelectUsuarioSuplantar : ComponentBase
    {
        [Inject] AuthenticationStateProvider authState { get; set; } = null;
        [Inject] NavigationManager navigationManager { get; set; } = null;
        [Inject] private DialogService DialogService { get; set; } = null;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "Roles", "admin");
            // AuthorizeView renders this fragment only when the role check passes; no
            // NotAuthorized content is supplied, so other users see nothing.
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => enlace =>
            {
                enlace.OpenElement(3, "a");
                enlace.AddAttribute(4, "href", "javascript:void(0);");
                enlace.AddAttribute(5, "class", "d-block btn btn-primary m-2");
                // Creating the callback with this as receiver makes the component re-render after
                // the handler finishes.
                enlace.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBuscador));
                enlace.AddContent(7, Loc["Seleccionar usuario"].Value);
                enlace.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();
        }

        public async Task OpenBuscador(MouseEventArgs args)
        {

            ResultadoAccion selected = await DialogService.OpenAsync<UsuariosBuscador>("Buscar usuario",
                new Dictionary<string, object>() { }, new DialogOptions() { Width = "60%", Height = "70%", ShowClose = true });

            // The result is null when the dialog is closed without a choice; in that case, or when
            // ok is false, nothing changes.
            if (selected != null && selected.ok)
            {
                var us = selected.datos as UsuarioDTO;
                // This requires the registered provider to be a HostAuthenticationStateProvider
                // and datos to hold a UsuarioDTO.
                await (authState as HostAuthenticationStateProvider).SetUsuarioSimuladoAsync(us.usuario);
                // forceLoad false navigates within the running client app instead of reloading the
                // page.
                navigationManager.NavigateTo("/", forceLoad: false, replace: false);
            }
        }
    }
}
