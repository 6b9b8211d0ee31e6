/*
 * Lets the user submit one ReciboDTO to the server's DesinvalidarRecibo call and reports the
 * outcome in an on-page event console. The form model is created on initialization. guardar asks
 * for confirmation, sends the model through ProcesosUGAHttpService and logs success or the server
 * message. limpiar swaps in an empty model.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using Radzen;
using SV.Client.Shared.TALDALIOComponents;
using static SV.Client.Shared.TALDALIOComponents.TALDALIOEventConsole;
using System.ComponentModel.Design;

namespace SV.Client.Pages.UGA.Recibos
{
    public partial class DesinvalidarRecibos
    {
        #region CSharp code to execute in the component construction

        [Inject]
        DialogService dialogService { get; set; } = null!;
        [Inject]
        ProcesosUGAHttpService service { get; set; } = null!;
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// Form model; replaced by a new instance rather than cleared field by field.
        /// </summary>
        private SV.SharedMain.DTO.Models.Entidad.ProcesosUGA.ReciboDTO datos = null!;

        private TALDALIOEventConsole? resultConsole;
        /// <summary>
        /// Set true for all of guardar, including while the confirm dialog waits, and reset after
        /// either branch.
        /// </summary>
        private bool isCreating = false;

        protected override void OnInitialized()
        {
            datos = new ReciboDTO();
        }

        private async System.Threading.Tasks.Task guardar(Microsoft.AspNetCore.Components.Forms.EditContext editContext)
        {
            this.isCreating = true;

            var aceptado = await (this.dialogService.Confirm("Te dispones a validar el recibo " + this.datos.refreb + ", ¿Deseas continuar?", "Confirmación de validación", new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" }));

            // Confirm yields a nullable bool, so a dismissed dialog (null) is treated like "No":
            // nothing is sent.
            if (aceptado.HasValue && aceptado.Value)
            {
                // If the console reference is unset, logging is skipped without error.
                this.resultConsole?.Log("Validación de recibo " + this.datos.refreb + " solicitada ... ");
                var result = await this.service.DesinvalidarReciboAsync(this.datos);

                if (result.Ok)
                {
                    this.resultConsole?.Log(TALDALIOEventConsoleServerity.success, "Recibo " + this.datos.refreb + " validado correctamente");
                }
                else
                {
                    // Appends the server's result.Message so the cause of the failure is visible.
                    this.resultConsole?.Log(TALDALIOEventConsoleServerity.danger, "ERROR al validar recibo " + this.datos.refreb + ". " + result.Message);
                }
            }

            this.isCreating = false;
            this.StateHasChanged();
        }

        private void limpiar()
        {
            this.datos = new ReciboDTO();
            this.StateHasChanged();
        }

        #endregion
    }
}
