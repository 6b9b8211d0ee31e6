/*
 * Lets the user edit one receipt. The form-bound DTO is sent to the server only after the user
 * confirms, and each step and its outcome are written to an event console. OnInitialized and
 * limpiar each replace the DTO with an empty one. guardar keeps the busy flag up while the dialog
 * is open and the request runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using Radzen;

namespace SV.Client.Pages.UGA.Recibos
{
    public partial class ModificarRecibo
    {
        [Inject] private DialogService dialogService { get; set; } = null;
        [Inject] private ProcesosUGAHttpService service { get; set; } = null;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;

        private ModificacionReciboDTO datos;
        /// <summary>
        /// True from the start of guardar until the request finishes or the dialog is declined.
        /// </summary>
        private bool isCreating = false;
        private TALDALIOEventConsole resultConsole;

        protected override void OnInitialized()
        {
            datos = new ModificacionReciboDTO();
        }

        private async Task guardar(EditContext editContext)
        {
            isCreating = true;

            var aceptado = await dialogService.Confirm(
                @"Te dispones a modifiar el recibo " + datos.refreb + ", ¿Deseas continuar?",
                @"Confirmación de modificación",
                new ConfirmOptions()
                {
                    OkButtonText = @"Si",
                    CancelButtonText = @"No"
                });

            // Confirm returns a nullable bool; a dialog closed without a choice gives null and is
            // handled like No.
            if (aceptado.HasValue && aceptado.Value)
            {
                // The null-conditional skips logging when no console is attached.
                resultConsole?.Log("Modificación de recibo " + datos.refreb + " solicitada ... ");

                ServiceResult<ModificacionReciboDTO> result = await service.ModificarReciboAsync(datos);

                if (result.Ok)
                {
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, "Recibo " + datos.refreb + " modificado correctamente");
                }
                else
                {
                    // The server's message is appended to explain the failure.
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, "ERROR al modificar recibo " + datos.refreb + ". " + result.Message);
                }
            }

            isCreating = false;
            // Re-renders so the cleared busy flag and the console entries show.
            StateHasChanged();
        }

        private void limpiar()
        {
            datos = new ModificacionReciboDTO();
            StateHasChanged();
        }
    }
}
