/*
 * Shows a course record in a generated form inside a Radzen dialog and sends its save and delete
 * clicks to the "cursos" resource through the injected HTTP service. A positive cod_curso marks an
 * existing record: it picks update over create and sets the form to edit mode. Successful saves
 * and deletes, and every cancel, close the dialog with a ServiceResult that the opener receives. A
 * failed save or delete only raises an error notification and leaves the dialog open so the user
 * can retry.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.Administrador.Cursos
{
    public class CursoComponent : ComponentBase
    {
        [Inject] private ILogger<CursoComponent> _logger { get; set; }

        [Inject] private ClausulasLegalesHttpService service { get; set; }

        [Inject] DialogService dialogService { get; set; }

        [Inject] NotificationService notificationService {  get; set; }

        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;

        [Parameter] public CursoDTO Item { get; set; }

        private async Task OnSumitAsync(CursoDTO item)
        {            
            ServiceResult<CursoDTO> result;

            // The key decides the call: cod_curso 7 becomes UpdateAsync("cursos", 7, item), while
            // 0 or a negative value becomes CreateAsync("cursos", item).
            if (item.cod_curso > 0)
                result = await service.UpdateAsync<CursoDTO>("cursos", item.cod_curso, item);
            else
                result = await service.CreateAsync<CursoDTO>("cursos", item);

            // The null check stops a missing service result from throwing, and routes it to the
            // error notification instead.
            if (result != null && result.Ok)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado correctamene"});

                // The opener receives the service result, so its Data carries the record as saved.
                dialogService.Close(result);
            } else
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar registro" });

        }

        private async Task OnDeleteAsync(CursoDTO item)
        {
            // The result is built here instead of taken from the service, so that Data can carry
            // the submitted item.
            ServiceResult<CursoDTO> result = new ServiceResult<CursoDTO>();

            // A record without a positive key has not been stored yet, so no delete request is
            // sent and result keeps its initial Ok value.
            if (item.cod_curso > 0)
            {
                var resultService = await service.DeleteAsync<CursoDTO>("cursos", item.cod_curso, item);

                // Only the Ok flag is copied from the service response; Data is set to the item so
                // the opener knows which record went away.
                result.Ok = resultService.Ok;
                result.Data = item;                
            }

            if (result != null && result.Ok)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Eliminado correctamene" });

                dialogService.Close(result);
            }
            else
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al eliminar registro" });
        }

        private async Task OnCancelAsync()
        {
            // Ok = false tells the opener that nothing was saved or deleted.
            ServiceResult<CursoDTO> respuesta = new ServiceResult<CursoDTO> { Ok = false};

            dialogService.Close(respuesta);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed literals so the renderer can match each attribute
            // between renders when diffing.
            builder.OpenComponent<GAPAutoForm<CursoDTO>>(0);
            builder.AddAttribute(1, "Model", Item);
            builder.AddAttribute(2, "OnValidSubmitClick", EventCallback.Factory.Create<CursoDTO>(this, OnSumitAsync));
            builder.AddAttribute(3, "SaveButtonText", Loc["Guardar"].Value);
            builder.AddAttribute(4, "OnDeleteClick", EventCallback.Factory.Create<CursoDTO>(this, OnDeleteAsync));
            builder.AddAttribute(5, "DeleteButtonText", Loc["Eliminar"].Value);
            builder.AddAttribute(6, "OnCancelClick", EventCallback.Factory.Create(this, OnCancelAsync));
            builder.AddAttribute(7, "CancelButtonText", Loc["Cancelar"].Value);
            builder.AddAttribute(8, "ShowDeleteButton", true);
            builder.AddAttribute(9, "Mode", Item.cod_curso > 0 ? FormMode.Edit : FormMode.Create);
            builder.CloseComponent();
        }
    }
}
