/*
 * Backs a dialog that saves or deletes one clause record through the injected HTTP service, then
 * closes the dialog with a result for the caller. Saving creates or updates depending on the key,
 * while deleting calls the service only for a stored record. Each outcome shows a notification.
 * Success closes the dialog with Ok true and the item, cancel closes it with Ok false, and a
 * failure leaves it open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.Client.Helpers;
using static System.Net.Mime.MediaTypeNames;

namespace SV.Client.Pages.Administrador.Clausulas;

public partial class ClausulaComponent: ComponentBase
{
    [Inject]
    private ILogger<ClausulaComponent> _logger { get; set; }
    [Inject]
    private IStringLocalizer<App> Loc { get; set; } = null!;
    [Inject]
    private DialogService dialogService { get; set; } = null!;
    [Inject]
    private ClausulasLegalesHttpService service { get; set; } = null!;

    [Inject]
    private NotificationService notificationService { get; set; } = null!;

    [Parameter]
    public ClausulaDTO Value { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        
    }

    private async Task OnSumitAsync(ClausulaDTO item)
    {
        ServiceResult<ClausulaDTO> result;
        // A key above zero marks a stored record, so it is updated by that key; zero or a negative
        // key creates a new record.
        if (item.cod_clausula > 0)
        {
            result = await this.service.UpdateAsync<ClausulaDTO>("clausulas", item.cod_clausula, item);
        }
        else
        {
            result = await this.service.CreateAsync<ClausulaDTO>("clausulas", item);            
        }
        // The null-conditional check treats a null result the same as a failed one, so the dialog
        // stays open and an error is shown.
        if (result?.Ok == true)
        {
            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
           
            this.dialogService.Close(new ServiceResult<ClausulaDTO>() { Ok = true, Data = item });
        }
        else
        {
            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }
    }
    private async Task OnDeleteAsync(ClausulaDTO item)
    {

        // For a key of zero or less no delete request is made, and the result keeps its
        // constructed state, which then picks the notification.
        ServiceResult<ClausulaDTO> result = new ServiceResult<ClausulaDTO>() ;
        if (item.cod_clausula > 0)
        {
            ServiceResult<bool> resultService = await this.service.DeleteAsync<ClausulaDTO>("clausulas", item.cod_clausula, item);
            result.Ok = resultService.Ok;
            result.Data = item;
        }
        if (result?.Ok == true)
        {
            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
            // The caller gets the deleted item and a message, and Ok true here separates it from
            // cancel.
            this.dialogService.Close(new ServiceResult<ClausulaDTO>() { Ok = true, Data = item, Message = "Registro eliminado" });

        }
        else
        {
            notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al eliminar registro" });
        }
    }

    private async void OnCancelAsync()
    {
        var respuesta = new ServiceResult<ClausulaDTO>() { Ok = false };
        // Closing with Ok false tells the caller that nothing was saved or deleted.
        this.dialogService.Close(respuesta);
    }
}
