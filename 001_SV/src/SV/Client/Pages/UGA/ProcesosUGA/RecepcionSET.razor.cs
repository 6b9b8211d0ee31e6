/*
 * Loads a batch identified by year and lot number. The form's data object starts with the current
 * year. The submit handler asks for confirmation, passes the same object to the HTTP service, and
 * writes the outcome to the event console. A flag is raised while the handler runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

namespace SV.Client.Pages.UGA.ProcesosUGA
{
    public partial class RecepcionSET : ComponentBase
    {
        [Inject] private DialogService dialogService { get; set; } = null!;
        [Inject] private ProcesosUGAHttpService service { get; set; } = null!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// Stays true from the start of the handler, including while the dialog is open, until the
        /// dialog and any load have finished.
        /// </summary>
        bool isCreating = false;

        private LoteCargaDTO datos;
        private TALDALIOEventConsole? resultConsole;


        protected override void OnInitialized()
        {
            // Only the year is defaulted; the lot number keeps the DTO's default until the form
            // binds it.
            datos = new LoteCargaDTO() { anyo = DateTime.Now.Year};
        }

        private async Task cargarSet(EditContext editContext)
        {
            bool? res;
            isCreating = true;
            res = await dialogService.Confirm(
            $"Te dispones a cargar un SET con los siguientes datos. Año: {datos.anyo}, número de lote: {datos.numlote}, ¿Deseas continuar?",
            "Confirmación de recepción",
            new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" });
            // A null result, meaning the dialog closed without a choice, is handled like "No".
            if (res != null && res.Value == true)
            {
                resultConsole?.Log("Cargando Set ... ");

                var response = await service.CargarSETAsync(datos);
                if (response != null && response.Ok)
                {
                    // An empty or whitespace server message adds no list item to the summary.
                    string resp = string.IsNullOrWhiteSpace(response.Data.mensaje_respuesta) ? "" : $"<li>{(response.Data.mensaje_respuesta)}</li>";
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Info, $"Proceso completado: <ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li>{resp}</ul>");
                }
                else
                {
                    // When response is null, response?.Message gives null, which interpolates as
                    // an empty string.
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Error, $"ERROR al cargar SET. {response?.Message}.<ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li></ul>");
                }
            }
            isCreating = false;
            StateHasChanged();
        }
    }
}
