/*
 * Blazor page that generates a set for a lot. It starts the model with the current year and builds
 * a fixed list of lot type codes. After the user confirms, it sends the model to the UGA processes
 * HTTP service and writes a success or error summary to an event console. The isCreating flag is
 * raised for the duration of the operation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

namespace SV.Client.Pages.UGA.Lotes;
public partial class GenerarSet : ComponentBase
{
    /// <summary>
    /// The model is sent as-is to the service, and its year, lot number and type are repeated in
    /// the confirmation and console messages.
    /// </summary>
    private LoteDTO datos;
    private List<string> tiposLote;
    [Inject] private DialogService dialogService { get; set; } = null!;
    [Inject] private ProcesosUGAHttpService service { get; set; } = null!;
    [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
    private TALDALIOEventConsole resultConsole = null!;
    
    protected override void OnInitialized()
    {
        datos = new() { anyo = DateTime.Now.Year };
        tiposLote = new()
        {
            "GRA",
            "IGRA",
            "IMP",
            "IPOS",
            "MEC",
            "POST"
        };
    }


    private bool isCreating = false;
    private async Task generarSet(Microsoft.AspNetCore.Components.Forms.EditContext editContext)
    {
        isCreating = true;
        var ok = await dialogService.Confirm(
            $"Te dispones a Generar un Set con los siguientes datos. Año: {datos.anyo}, número de lote: {datos.numlote}, tipo de lote: {datos.tipolote}, ¿Deseas continuar?",
            "Confirmación de generación",
            new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });

        // Confirm returns a nullable bool, so a dismissed dialog (null) is treated the same as No.
        if (ok == true)
        {
            // The null-conditional skips logging if the console reference has not been assigned
            // yet.
            resultConsole?.Log("Generando Set ... ");
            ServiceResult<LoteDTO>? res = 
                await service.GenerarSetAsync(lote: datos);

            // A null result goes to the error branch, where res?.Message becomes empty.
            if (res != null && res.Ok)
            {
                // The extra list item is added only when the server returned a non-blank response
                // message.
                string extraReturn = string.IsNullOrWhiteSpace(res.Data.mensaje_respuesta) 
                    ?string.Empty
                    :$"<li>{res.Data.mensaje_respuesta}</li>";
                resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, $"Proceso completado: <ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li><li>Tipo de lote: {datos.tipolote}</li>{extraReturn}</ul>");
            }
            else
            {
                resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, $"ERROR al generar set. {res?.Message}.<ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li><li>Tipo de lote: {datos.tipolote}</li></ul>");
            }
        }
        // This line runs after a cancel as well as after a completed call.
        isCreating = false;
        // Forces a re-render so the reset flag and the console output show up.
        StateHasChanged();
    }
}
