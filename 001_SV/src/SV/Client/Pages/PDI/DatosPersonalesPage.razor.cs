/*
 * Loads the current user's photo and personal record when the page opens, taking identity values
 * from the shared state container and falling back to a default image, an empty record or an error
 * notification.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.PDI
{
    public partial class DatosPersonalesPage
    {
        #region Inyección de dependencias

        [Inject]
        CommonHttpService serviceCommon { get; set; } = null!;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        [Inject]
        StateContainerService currentState { get; set; } = null!;

        [Inject]
        NotificationService notificationService { get; set; } = null!;

        [Inject]
        WeldaFenPDIHttpService service { get; set; } = null!;

        #endregion

        #region Atributos

        /// <summary>
        /// Stays null while loading and when no identity is available; it is replaced by an empty
        /// record if the fetch fails.
        /// </summary>
        ProfesorDTO datos;
        string base64Imagen;
        List<DatosPersonalesTipoViaDTO> tiposVias;
        List<DatosPersonalesPaisDTO> paises;

        #endregion

        #region Métodos para formulario

        protected override async Task OnInitializedAsync()
        {
            await CargarDatosAsync();
        }

        private async Task CargarDatosAsync()
        {
            // The default image is set first so it remains when identity is missing or the photo
            // call returns null.
            base64Imagen = serviceCommon.DefaultProfileImage;
            datos = null;

            var tipodocumento = currentState.GetUsuarioTipoDocumento();
            var documento = currentState.GetUsuarioDocumento();
            var usarioUid = currentState.GetUsuarioUID();

            // Both values are required; for example, a document type of 0 skips both fetches and
            // only shows the selection error.
            if(tipodocumento > 0 && !string.IsNullOrEmpty(documento))
            {
                base64Imagen = await serviceCommon.GetFotoBase64Async(tipodocumento, documento) ?? base64Imagen;

                // The personal record is requested by user UID, while the photo is requested by
                // document type and number.
                var result = await service.GetDatosPersonalesAsync(usarioUid!);

                datos = result.Data;

                // A failed call or a null payload leaves an empty record to bind to and shows the
                // error for 3000 ms.
                if (!result.Ok || datos == null)
                {
                    datos = new ProfesorDTO();
                    notificationService.Notify(NotificationSeverity.Error, Loc["Se ha producido un error al recuperar los datos."], "", 3000);
                }

            }
            else
                notificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Debes seleccionar un/a estudiante",
                    Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes",
                });

            // Triggers a re-render once the asynchronous loads have set the fields.
            StateHasChanged();
        }

        #endregion
    }
}
