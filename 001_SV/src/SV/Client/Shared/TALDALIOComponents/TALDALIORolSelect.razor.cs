/*
 * Lets a user with more than one role pick the active role from a drop-down. OnInitializedAsync
 * loads the user's roles through UsersOdataService and preselects the first role of the current
 * user held by StateContainerService. A change in the select calls OnChangeRol, which hands the
 * new role id to the authentication state provider.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Services;
using TALDALIO.GAP.Client.Auth;
using TALDALIO.GAP.DTO.Auth;
using System.Linq.Expressions;
using SV.SharedMain.DTO.Comun;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIORolSelect : ComponentBase
    {
        [Inject]
        StateContainerService currentState { get; set; } = null;

        [Inject]
        AuthenticationStateProvider authState { get; set; } = null;

        [Inject]
        UsersOdataService usersService { get; set; } = null;

        List<RolDTO> rolesList;
        string selectedRol;
        UsuarioDTO currentUsuario;

        protected override async Task OnInitializedAsync()
        {

            currentUsuario = currentState.CurrentUsuario;

            await LoadRolesAsync();

            if (currentState.CurrentUsuario?.Roles != null && currentState.CurrentUsuario.Roles.Count > 0)
                selectedRol = currentState.CurrentUsuario.Roles[0].Id;
        }

        /// <summary>
        /// Roles are fetched only when a current user exists. If the call fails or is skipped,
        /// rolesList stays null and the component renders nothing.
        /// </summary>
        private async Task LoadRolesAsync()
        {
            if (currentState != null && currentState.CurrentUsuario != null)
            {
                // Recuperar roles del usuario

                ServiceResult<List<RolDTO>> rolesResult = await usersService.GetUserRolesAsync();

                if (rolesResult.Ok)
                {
                    rolesList = rolesResult.Data;
                }
            }
            
            this.StateHasChanged();
        }

        private async void OnChangeRol(object value)
        {

            // A multi-value selection arrives as an enumerable and is joined with ", "; a single
            // select delivers a plain string, which is used as is.
            string rolChange = value is IEnumerable<object> ie ? string.Join(", ", ie) : value.ToString();

            // Set before the await, so the select keeps showing the chosen role while the change
            // is in progress.
            selectedRol = rolChange;

            string usuario = string.IsNullOrWhiteSpace(currentState.CurrentUsuario?.usuario_simulador) ? null : currentState.CurrentUsuario.usuario;


            // The injected provider must be a HostAuthenticationStateProvider, otherwise this cast
            // throws InvalidCastException.
            await ((HostAuthenticationStateProvider)authState).ChangeUsuarioRolAsync(selectedRol);


            // The onchange lambda does not await this method, so the automatic re-render after the
            // event happens before the role change finishes. This call renders again once the
            // change is done.
            this.StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no roles loaded, or only one role, there is nothing to choose, so the selector
            // is left out.
            if (rolesList == null || rolesList.Count <= 1)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-light mb-3 p-2 bg-light border border-1");
            builder.OpenComponent<RadzenHeading>(2);
            builder.AddComponentParameter(3, "Size", "H3");
            builder.AddComponentParameter(4, "Text", "Rol activo");
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n        ");
            builder.OpenElement(6, "select");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "value", selectedRol);
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => OnChangeRol(args.Value)));
            foreach (RolDTO rol in rolesList)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", rol.Id);
                builder.AddContent(12, rol.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
