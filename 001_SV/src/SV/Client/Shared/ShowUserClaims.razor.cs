/*
 * Lists the signed-in user's claims, showing issuer and value, and the usuario and
 * usuario_simulador values held in StateContainerService. Claims are read once in
 * OnInitializedAsync; until that completes the list is null and the first render shows only the
 * heading and, if set, the CurrentUsuario block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System.Security.Claims;
using SV.Client.Services;

namespace SV.Client.Shared
{
    public class ShowUserClaims : ComponentBase
    {
        [Inject] StateContainerService currentState { get; set; } = null;
        [Inject] AuthenticationStateProvider authState { get; set; } = null;
        List<Claim> claims;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Claims</h3>");
            if (claims != null)
            {
                builder.OpenElement(1, "ul");
                foreach (var claim in claims)
                {
                    builder.OpenElement(2, "li");
                    // The issuer is shown, not the claim type, so two claims from the same issuer
                    // look alike apart from their value.
                    builder.AddContent(3, claim.Issuer);
                    builder.AddContent(4, ": ");
                    builder.AddContent(5, claim.Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // CurrentUsuario is read again on every render, unlike the claims.
            if (currentState.CurrentUsuario != null)
            {
                builder.AddMarkupContent(6, "<h3>CurrentUsuario</h3>");
                builder.OpenElement(7, "p");
                builder.AddContent(8, "Usuario: ");
                builder.AddContent(9, currentState.CurrentUsuario.usuario);
                builder.AddContent(10, ", simulador: ");
                builder.AddContent(11, currentState.CurrentUsuario.usuario_simulador);
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {

            var auth = await authState.GetAuthenticationStateAsync();
            var user = auth.User;

            // A one-time snapshot; later changes to the authentication state do not refresh the
            // list.
            claims = user.Claims.ToList();
        }
    }
}
