/*
 * Code-behind for a Blazor page that asks the server to generate a set for a lot chosen by year,
 * lot number and lot type. OnInitialized starts the shared LoteDTO at the current year and fills
 * the list of lot types. generarSet takes the form's EditContext, asks for confirmation, calls the
 * HTTP service with that DTO, and writes the outcome as HTML into the event console.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

namespace SV.Client.Pages.UGA.ProcesosUGA
{
    public partial class GenerarSet
    {
        [Inject] DialogService dialogService { get; set; } = null!;
        [Inject]private ProcesosUGAHttpService service { get; set; } = null!;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;
        LoteDTO datos = null!;

        List<string> tiposLote = null!;

        protected override void OnInitialized()
        {
            this.datos = new LoteDTO
            {
                anyo = DateTime.Now.Year
            };
            // Fixed lot-type codes offered to the user.
            this.tiposLote = new List<string>
            {
                "GRA","IGRA","IMP","IPOS","MEC","POST"
            };
        }

        TALDALIOEventConsole? resultConsole;

        bool isCreating = false;

        private async Task generarSet(EditContext editContext)
        {
            // Set before the dialog opens, so it stays true while the confirmation is pending.
            this.isCreating = true;
            bool? confirmacion=  await dialogService.Confirm(
                    $"Te dispones a Generar un Set con los siguientes datos. Año: {datos.anyo}, número de lote: {datos.numlote}, tipo de lote: {datos.tipolote}, ¿Deseas continuar?",
                    "Confirmación de generación",
                    new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });

            // A null answer, such as a dialog closed without choosing, counts as a refusal.
            if (confirmacion != null && confirmacion.Value)
            {
                resultConsole?.Log("Generando Set ... ");
                ServiceResult<LoteDTO>? result = await this.service.GenerarSetAsync(datos);
                if (result != null && result.Ok)
                {
                    // A blank server message adds no list item, so the summary has no empty
                    // bullet.
                    String detalles=string.IsNullOrWhiteSpace(result.Data.mensaje_respuesta)?"":("<li>" + result.Data.mensaje_respuesta + "</li>");
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Success, $"Proceso completado: <ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li><li>Tipo de lote: {datos.tipolote}</li>{detalles}</ul>");
                }
                else
                {
                    // When no result comes back, the message part renders empty.
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Error, $"ERROR al generar set. {result?.Message}.<ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li><li>Tipo de lote: {datos.tipolote}</li></ul>");
                }
            }

            // Runs after a refusal as well as after the call, and the explicit re-render shows the
            // cleared flag.
            this.isCreating = false;
            this.StateHasChanged();
        }
    }
}
