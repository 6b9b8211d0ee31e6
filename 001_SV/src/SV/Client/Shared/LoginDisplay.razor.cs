/*
 * Renders the user area of the header through AuthorizeView. It shows a loader image while
 * authentication is being resolved, the SelectUsuarioSuplantar and profile menu components once
 * the user is authorized, and nothing for anonymous visitors. Because the view is built in code,
 * each AuthorizeView parameter is passed by name as a RenderFragment value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Shared.TALDALIOComponents;

namespace SV.Client.Shared {
    public partial class LoginDisplay : ComponentBase {

        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<AuthorizeView>(0);

            builder.AddComponentParameter(1, "Authorizing", (RenderFragment)(loading =>
                loading.AddMarkupContent(2, "<div id=\"loader\"><img src=\"img/logo.png\" class=\"img-fluid\"></div>")));

            // The authentication state arrives as context but is not read. The
            // SelectUsuarioSuplantar wrapper is hidden below the large breakpoint, while the
            // profile menu stays visible at every width.
            builder.AddComponentParameter(3, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized => {
                authorized.OpenElement(4, "div");
                authorized.AddAttribute(5, "class", "d-flex justify-content-between");

                authorized.OpenElement(6, "div");
                authorized.AddAttribute(7, "class", "d-none d-lg-block");
                authorized.OpenComponent<SelectUsuarioSuplantar>(8);
                authorized.CloseComponent();
                authorized.CloseElement();

                authorized.AddMarkupContent(9, "\n");

                authorized.OpenComponent<TALDALIOProfileMenu>(10);
                authorized.CloseComponent();

                authorized.CloseElement();
            }));

            // An empty fragment makes the NotAuthorized state produce no markup.
            builder.AddComponentParameter(11, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized => { }));

            builder.CloseComponent();
        }

        private async Task SignOut() {
            // forceLoad false keeps the navigation inside the client router instead of reloading
            // the page from the server.
            Navigation.NavigateTo("authentication/logout", forceLoad: false);
        }
    }
}
