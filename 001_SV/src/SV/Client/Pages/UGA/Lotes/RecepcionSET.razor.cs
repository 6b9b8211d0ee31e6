/*
 * Backs a Blazor form that receives a lot SET for a year and lot number. The form binds to a DTO
 * seeded with the current year; submitting asks for confirmation, calls the UGA processes HTTP
 * service, and writes the outcome to an event console as HTML.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

namespace SV.Client.Pages.UGA.Lotes
{
    public partial class RecepcionSET : ComponentBase
    {
        /// <summary>
        /// True while cargarSet runs, covering both the confirmation dialog and the service call.
        /// </summary>
        bool isCreating = false;
        [Inject] private DialogService dialogService { get; set; } = null!;
        [Inject] private ProcesosUGAHttpService service { get; set; } = null!;
        [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<App> Loc { get; set; } = null!;
        private LoteCargaDTO datos = null!;
        private TALDALIOEventConsole? resultConsole;

        protected override void OnInitialized()
        {
            datos = new LoteCargaDTO
            {
                anyo = DateTime.Now.Year
            };
        }
        private async Task cargarSet(EditContext editContext)
        {
            isCreating = true;
            // Confirm yields a nullable bool, so it is turned to text and parsed: a dialog closed
            // without a choice (null, text "") fails the parse and counts as not confirmed, just
            // like "No".
            var confirmado = bool.TryParse((await dialogService.Confirm(
                $"Te dispones a cargar un SET con los siguientes datos. Año: {datos.anyo}, número de lote: {datos.numlote}, ¿Deseas continuar?",
                "Confirmación de recepción",
                new ConfirmOptions { OkButtonText = "Si", CancelButtonText = "No" })).ToString(),
                out bool resultado);
            if (confirmado && resultado)
            {
                resultConsole?.Log("Cargando Set ... ");
                var result = await service.CargarSETAsync(datos);
                if(result != null && result.Ok)
                {
                    // A blank server message adds no list item.
                    var strMensajes = string.IsNullOrWhiteSpace(result.Data.mensaje_respuesta) ? "" : $"<li>{result.Data.mensaje_respuesta}</li>";
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.info, 
                        $"Proceso completado: <ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li>{strMensajes}</ul>");
                }
                else
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al cargar SET. {result?.Message}.<ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li></ul>");
            }
            // Reset and re-render run on every path, including a cancelled dialog.
            isCreating = false;
            StateHasChanged();
        }
    }
}
