/*
 * Code-behind for a Blazor page that shows one of the signed-in student's extraordinary-call
 * requests, or a blank draft when the route Id is not positive. On initialisation it fetches the
 * request through the injected HTTP service and picks a CSS class from its state and acceptance
 * flag. If the fetch returns null, it shows an error notification and sends the user back to the
 * list page. Other handlers return to that list, delete the request after a confirmation dialog,
 * or download a signature receipt PDF through a JavaScript function.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Client.Pages.Alumno.SolicitudesConvocatoriaExtraordinaria
{
    [Authorize]
    [Route("/alumno/solicitudesconvocatoriaextraordinaria/{Id:int}")]
    public partial class SolicitudPage
    {
        [Inject]
        private IJSRuntime js { get; set; } = null!;
        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        private DialogService dialogService { get; set; } = null!;
        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private StateContainerService currentState { get; set; } = null!;
        [Inject]
        private CommonHttpService commonService { get; set; } = null!;
        [Inject]
        private ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;
        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<App> Loc { get; set; } = null!;
        [Parameter]
        public int Id { get; set; }

        private string[] classEstado = new string[] { "secondary", "secondary", "warning", "info", "success", "danger" };
        /// <summary>
        /// True from the moment the delete confirmation opens until the delete flow ends.
        /// </summary>
        private bool deleting = false;
        private SolicitudConvocatoriaExtraordinariaDTO? datos;
        private string cssEstado = "";
        protected override async Task OnInitializedAsync()
        {
            // CargarDatos is async void and is not awaited, so initialisation finishes before the
            // data arrives and the first render sees datos as null.
            CargarDatos();
        }
        private async void CargarDatos()
        {
            // Clearing the data first lets the page render an empty state until the request
            // returns.
            datos = null;
            if (Id > 0)
            {
                var item = await service.GetMiSolicitudAsync(Id);
                if (item != null)
                {
                    datos = item;
                    // State 2 gives "warning", and state 3 gives "success" or "danger" depending
                    // on the acceptance flag. Any other state keeps the previous class, which
                    // starts as "", so a request in state 1 stays "".
                    if (datos.id_estado == 2)
                        cssEstado = "warning";
                    else if (datos.id_estado == 3 && datos.aceptada)
                        cssEstado = "success";
                    else if (datos.id_estado == 3 && !datos.aceptada)
                        cssEstado = "danger";
                }
                else
                {
                    notificationService.Notify(NotificationSeverity.Error, "ERROR al cargar solicitud", "Se ha poducido un error al cargar la solicitud", 3000);
                    navigationManager.NavigateTo("alumno/solicitudesconvocatoriaextraordinaria");
                }

            }
            else
                datos = new SolicitudConvocatoriaExtraordinariaDTO()
                {
                    fecha = DateTime.Now,
                    id_estado = 1,
                    des_estado = "Borrador",
                    evalua_convocatoria = "ordinaria"
                };
            // The load completes outside the awaited lifecycle, so a re-render has to be requested
            // here or the loaded data would not appear.
            StateHasChanged();
        }
        private async Task cerrarSolicitud()
        {
            navigationManager.NavigateTo("alumno/solicitudesconvocatoriaextraordinaria");
        }
        private async System.Threading.Tasks.Task deleteSolicitud(SolicitudConvocatoriaExtraordinariaDTO item)
        {
            deleting = true;
            var aceptado = await dialogService.Confirm("Te dispones a eliminar esta solicitud, ¿Deseas continuar?", "Confirmación de aliminación", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });
            // The dialog result is nullable, and a dialog closed without a choice yields null,
            // which counts as cancelling.
            if (aceptado.HasValue && aceptado.Value)
            {
                bool result = await service.DeleteSolicitudAsync(item.id);
                if (result)
                {
                    notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
                    navigationManager.NavigateTo("alumno/solicitudesconvocatoriaextraordinaria");
                }
                else
                    notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
            }
            // Reached after a successful delete, a failed delete or a cancel, so the flag is reset
            // in each of these cases.
            deleting = false;
        }
        private async void OnClickDownloadFirma()
        {
            // Dereferences datos, so this handler needs a loaded request.
            string url = service.GetMiSolicitudUrlJustificanteFirma(datos.id);
            // A null URL is passed as an empty string, and the saved file name is fixed.
            await js.InvokeVoidAsync("secureDownloadFromUrl", new { Url = url ?? "", Filename = "justificante_firma.pdf" });
        }
    }
}
