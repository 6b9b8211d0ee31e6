/*
 * Shows the personal tutor assigned to the signed-in user, restricted to the admin and alumno
 * roles. OnInitializedAsync reads the document type and number from the state container, then
 * calls CargarDatos. That method resets to the default profile image, sets isLoading and requests
 * the tutor through the service. It then keeps the returned person and their base64 photo, and
 * finally clears isLoading and re-renders.
 */
using SV.SharedMain.DTO.Models.Entidad;
using SV.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Pages.Alumno
{
    [Authorize(Roles = "admin,alumno")]
    [Route("/alumno/tutorpersonal")]
    public partial class TutorPersonalPage
    {
        PersonaBaseDTO datos = new PersonaBaseDTO();
        String base64Imagen = "";
        private bool isLoading = false;
        int count = 0;
        int tipoDocumento;
        string documento;
        [Inject]
        private CommonHttpService serviceCommon { get; set; } = null!;
        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private StateContainerService currentState { get; set; } = null!;
        [Inject]
        private WeldaFenHttpService service { get; set; } = null!;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;

        protected async override Task OnInitializedAsync()
        {
            tipoDocumento = currentState.GetUsuarioTipoDocumento();
            documento = currentState.GetUsuarioDocumento();
            CargarDatos();
        }
        private async void CargarDatos()
        {
            base64Imagen = serviceCommon.DefaultProfileImage;
            isLoading = true;
            // datos stays null when the document is empty, the type is not positive, or the
            // response or its Data is null.
            datos = null;
            if (!string.IsNullOrEmpty(documento) && tipoDocumento > 0)
            {
                var data = await service.GetEstudianteTutorAsync(tipoDocumento, documento);
                if (data != null && data.Data != null)
                {
                    datos = data.Data;
                    base64Imagen = datos.foto;
                    // A tutor without a stored photo falls back to the default profile image.
                    if (string.IsNullOrEmpty(base64Imagen))
                        base64Imagen = serviceCommon.DefaultProfileImage;

                }
            }
            // Reached on every path, so the loading state ends even when no tutor was found.
            isLoading = false;
            StateHasChanged();
        }
    }
}
