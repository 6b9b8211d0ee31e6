/*
 * Lets an administrator enter a lot number, a year and a lot type, then start set generation on
 * the server. OnInitialized fills the form model and the type list. The form's valid submit calls
 * generarSet, which asks for confirmation, calls GenerarSetAsync and writes the outcome to the
 * event console that the markup captures. isCreating is shared with the markup, which shows the
 * submit button as busy while it is true.
 */
using SV.Client.Models;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
namespace SV.Client.Pages.Administrador.ProcesosUGA;
public partial class GenerarSet
{
    private bool isCreating;
    // inyeccion
    [Inject] private DialogService dialogService { get; set; } = default!;
    [Inject] private ProcesosUGAHttpService service { get; set; } = default!;
    [Inject] private IStringLocalizer<App> Loc { get; set; } = default!;

    // logica interna
    private LoteDTO? datos;
    private List<string>? tiposLote;
    private TALDALIOEventConsole? resultConsole;

    protected override void OnInitialized()
    {
        // numlote keeps its default, so the markup keeps the submit button disabled until a lot
        // number above zero and a type are chosen.
        datos = new()
        {
            anyo = DateTime.Now.Year,
        };
        tiposLote = new List<string>()
        {
            "GRA",
            "IGRA",
            "IMP",
            "IPOS",
            "MEC",
            "POST",
        };
    }

    private async Task generarSet(EditContext editContext)
    {
        isCreating = true;

        bool? res = await dialogService.Confirm($"Te dispones a Generar un Set con los siguientes datos. Año: {datos!.anyo}, número de lote: {datos!.numlote}, tipo de lote: {datos.tipolote}, ¿Deseas continuar?", "Confirmación de generación", new ConfirmOptions
        {
            OkButtonText = "Si",
            CancelButtonText = "No",
        });
        // Goes ahead only on an explicit Yes; a No or a null answer skips the request entirely.
        if (res!.HasValue && res.Value)
        {
            resultConsole?.Log("Generando Set ... ");
            // resultConsole is null-checked because it is only assigned once the markup has
            // rendered the console.
            ServiceResult<LoteDTO>? result = await service.GenerarSetAsync(datos);

            if (result is not null && result.Ok)
            {
                // The server's reply text becomes an extra list item only when it is not blank.
                string mensaje = string.IsNullOrWhiteSpace(result.Data!.mensaje_respuesta) ? "" : $"<li>{result.Data!.mensaje_respuesta}</li>";
                resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.OK, $"Proceso completado: <ul><li>Año: {datos!.anyo}</li><li>Número de lote: {datos!.numlote}</li><li>Tipo de lote: {datos.tipolote}</li>{mensaje}</ul>");
            }
            else
            {
                // Also reached when result itself is null, in which case the message part renders
                // empty.
                resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Error, $"ERROR al generar set. {result?.Message}.<ul><li>Año: {datos!.anyo}</li><li>Número de lote: {datos!.numlote}</li><li>Tipo de lote: {datos.tipolote}</li></ul>");
            }


        }

        // Runs after a cancel as well as after a request, so the button always leaves its busy
        // state on these paths.
        isCreating = false;
        StateHasChanged();
    }
}
