/*
 * Renders the header profile menu: a Radzen profile menu whose header shows the signed-in user's
 * name next to a ProfileImage, and whose items depend on the user's roles and on whether a
 * simulated user is set. OnInitializedAsync copies the name and identity document from
 * StateContainerService into fields once, and BuildRenderTree reads those fields. The simulator
 * entry, by contrast, is read straight from the state container on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Services;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOProfileMenu : ComponentBase
    {
        [Inject]
        AuthenticationStateProvider authState { get; set; } = null;

        [Inject]
        StateContainerService currentState { get; set; } = null;

        string userName;
        int? tipoDocumento;
        string documento;

        /// <summary>
        /// CurrentUsuario must already be set when this runs, because tipo_documento and
        /// numero_documento are read from it without a null check. The values are copied, so later
        /// changes in the state container appear only after these fields are refreshed and the
        /// component re-renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            this.userName = currentState.GetUsuarioNombreCompleto();
            this.tipoDocumento = this.currentState.CurrentUsuario.tipo_documento;
            this.documento = this.currentState.CurrentUsuario.numero_documento;
            base.OnInitialized();
        }

        private void OnCurrenStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            userName = currentState.CurrentUsuario.email;
            this.tipoDocumento = this.currentState.CurrentUsuario.tipo_documento;
            this.documento = this.currentState.CurrentUsuario.numero_documento;            
            this.StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenProfileMenu>(0);
            // The Template fragment replaces the menu's default header. It closes over userName,
            // tipoDocumento and documento, so it shows whatever those fields hold at render time.
            builder.AddAttribute(1, "Template", (RenderFragment)(header =>
            {
                header.OpenElement(2, "div");
                header.AddAttribute(3, "class", "d-flex d-inline-flex user-text m-0 p-0");
                header.OpenElement(4, "span");
                header.AddAttribute(5, "style", "color:#b30033; margin-right:1rem;");
                header.AddAttribute(6, "class", "w-100 p-2");
                header.AddContent(7, userName);
                header.CloseElement();
                header.AddMarkupContent(8, "\r\n            ");
                header.OpenComponent<ProfileImage>(9);
                header.AddComponentParameter(10, "TipoDocumento", tipoDocumento);
                header.AddComponentParameter(11, "Documento", documento);
                header.CloseComponent();
                header.CloseElement();
            }));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(items =>
            {
                // Each AuthorizeView shows its item only to users in the named role, so a user who
                // holds both alumno and pdi sees two "Mis Datos" entries, each pointing at its own
                // area.
                items.OpenComponent<AuthorizeView>(13);
                items.AddComponentParameter(14, "Roles", "alumno");
                items.AddAttribute(15, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenComponent<RadzenProfileMenuItem>(16);
                    authorized.AddComponentParameter(17, "Text", "Mis Datos");
                    authorized.AddComponentParameter(18, "Path", "alumno/datospersonales");
                    authorized.AddComponentParameter(19, "Icon", "account_circle");
                    authorized.CloseComponent();
                }));
                items.CloseComponent();
                items.AddMarkupContent(20, "\r\n        ");
                items.OpenComponent<AuthorizeView>(21);
                items.AddComponentParameter(22, "Roles", "pdi");
                items.AddAttribute(23, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenComponent<RadzenProfileMenuItem>(24);
                    authorized.AddComponentParameter(25, "Text", "Mis Datos");
                    authorized.AddComponentParameter(26, "Path", "pdi/datospersonales");
                    authorized.AddComponentParameter(27, "Icon", "account_circle");
                    authorized.CloseComponent();
                }));
                items.CloseComponent();

                // The null-conditional check hides this entry when there is no current user or no
                // simulated user name. When it is shown, its label is the simulated user name and
                // it points at authentication/close.
                if (!string.IsNullOrEmpty(currentState.CurrentUsuario?.usuario_simulador))
                {
                    items.OpenComponent<RadzenProfileMenuItem>(28);
                    items.AddComponentParameter(29, "Text", currentState.CurrentUsuario.usuario_simulador);
                    items.AddComponentParameter(30, "Path", "authentication/close");
                    items.AddComponentParameter(31, "Icon", "highlight_off");
                    items.CloseComponent();
                }

                // The logout entry has no condition, so it is always present as the last item in
                // the menu.
                items.OpenComponent<RadzenProfileMenuItem>(32);
                items.AddComponentParameter(33, "Text", "Cerrar sesión");
                items.AddComponentParameter(34, "Path", "authentication/logout");
                items.AddComponentParameter(35, "Icon", "logout");
                items.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
