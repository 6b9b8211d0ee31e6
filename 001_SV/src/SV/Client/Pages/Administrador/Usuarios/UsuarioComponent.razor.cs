/*
 * Edits the roles assigned to one user inside a dialog. On start, a positive Id loads every role
 * and the user, then fills in any missing role names from the loaded roles. Any other Id shows an
 * error and closes the dialog with a failed ResultadoAccion. Submitting sends the role update and,
 * on success, closes the dialog with the saved item, while cancelling closes it with Ok set to
 * false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TALDALIO.GAP.Client.Helpers;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Pages.Administrador.Usuarios
{
    public partial class UsuarioComponent : ComponentBase
    {
        [Parameter]
        public long Id { get; set; }
        [Inject]
        private NotificationService notificationService { get; set; } = null;
        [Inject]
        private RolesOdataService rolesService { get; set; } = null;
        [Inject]
        private UsersOdataService service { get; set; } = null;
        [Inject]
        private DialogService dialogService { get; set; } = null;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null;

        private List<RolDTO>? rolesDisponibles = null;
        private UsuarioDTO? model { get; set; }
        private RadzenDropDown<RolDTO> ddlRoles;

        // Filtrado de roles asignables
        private List<RolDTO> rolesAsignables => rolesDisponibles?.Where(r => r.EsAsignable)?.ToList() ?? new List<RolDTO>();

        protected override async Task OnInitializedAsync()
        {
            if (Id > 0)
            {
                // Cargar datos mediante servicio   
                rolesDisponibles = await rolesService.GetRolesAsync();
                model = await service.GetUserAsync(Id);
                if (rolesDisponibles != null && rolesDisponibles.Count > 0)
                    // Rellenar campo "Name" del rol.
                    model.Roles.ForEach(r => r.Name = !string.IsNullOrEmpty(r.Name) ? r.Name : rolesDisponibles.Find(rd => r.Id == rd.Id)?.Name);
            }
            else
            {
                // With a zero or negative Id nothing is loaded, so model stays null.
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se ha especificado un registro válido" });
                ResultadoAccion respuesta = new ResultadoAccion { ok = false };
                dialogService.Close(respuesta);
            }
        }

        private async Task HandleValidSubmit(UsuarioDTO item)
        {
            ServiceResult<UsuarioDTO> result = null;
            // Only an item with idg_riu above zero is saved. Otherwise result stays null and the
            // error message below is shown. The request's key comes from model, while its body
            // comes from item.
            if (item.idg_riu > 0)
            {
                // Es una actualización
                HttpResponseMessage response = await service.UpdateUserRolesAsync(model.idg_riu, item);
                // A failure status throws here, so it never reaches the error message below.
                response.EnsureSuccessStatusCode();
                result = new ServiceResult<UsuarioDTO>() { Ok = true, Data = item };
            }
            if (result != null && result.Ok)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
                dialogService.Close(result);
            }
            else
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }
        private async void OnCancelAsync()
        {
            // This is the same result type as a successful save, but with Ok set to false.
            ServiceResult<UsuarioDTO> respuesta = new ServiceResult<UsuarioDTO>() { Ok = false };
            dialogService.Close(respuesta);
        }
    }
}
