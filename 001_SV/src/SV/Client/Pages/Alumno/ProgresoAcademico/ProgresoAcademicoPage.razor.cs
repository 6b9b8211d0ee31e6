/*
 * Loads the academic progress plans for the student whose document is held in shared state, and
 * preselects the first plan. Initialization starts the load, which calls the HTTP service and then
 * either stores and selects a plan or shows an error notification.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Progreso;
using System.Collections.Generic;
using System.Linq;

namespace SV.Client.Pages.Alumno.ProgresoAcademico
{
    [Authorize(Roles = "admin,alumno")]
    [Route("/alumno/progresoacademico")]
    public partial class ProgresoAcademicoPage
    {
        [Inject]
        private WeldaFenHttpService service { get; set; }
        [Inject]
        private NotificationService NotificationService { get; set; }

        [Inject]
        private StateContainerService currentState { get; set; }

        /// <summary>
        /// Plans returned by the service; stays null until loading finishes, or when the response
        /// carries no data.
        /// </summary>
        List<ProgresoPlanDTO> datos { get; set; } = null;

        ProgresoPlanDTO selectedPlan { get; set; } = null;
       

        protected async override Task OnInitializedAsync()
        {
           
            // The load is not awaited, so CargarDatos triggers its own re-render once the results
            // arrive.
            CargarDatos();
        }


        private async void CargarDatos()
        {

            var tipodocumento =  currentState.GetUsuarioTipoDocumento();
            var documento =  currentState.GetUsuarioDocumento();

            // A student counts as selected only when the document type is positive and the
            // document number is non-empty.
            if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
            {

                var result = await service.GetMiProgresoAsync(tipodocumento, documento);
                datos = result.Data?.ToList();

                if (result.Ok)
                {

                    // Preselects the first plan; an empty list leaves no plan selected.
                    selectedPlan = datos.FirstOrDefault();
                    
                }
                else
                {
                    NotificationService.Notify(
                               NotificationSeverity.Error,
                               result.Message,"", 3000);

                   

                }
                StateHasChanged();



            }
            else
            {
                NotificationService.Notify(new NotificationMessage { 
                Severity = NotificationSeverity.Error,Summary ="Debes seleccionar un/a estudiante",
                Detail ="No se ha seleccionado un/a estudiante para consultar los datos correspondientes"});
            }
        }

    }
}
