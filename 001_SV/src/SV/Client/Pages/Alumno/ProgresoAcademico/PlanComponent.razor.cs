/*
 * Displays one academic progress plan handed in by a parent page, and re-renders whenever that
 * parent supplies new parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Progreso;

namespace SV.Client.Pages.Alumno.ProgresoAcademico
{
    public partial class PlanComponent
    {
        [Inject]
        private WeldaFenHttpService service { get; set; }

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        private StateContainerService currentState { get; set; }

        /// <summary>
        /// Plan whose progress is shown, supplied by the parent component.
        /// </summary>
        [Parameter]
        public ProgresoPlanDTO Plan { get; set; }

        [Inject]
        private NotificationService NotificationService { get; set; }

        /// <summary>
        /// Requests a re-render each time parameters are set, so the view follows a newly supplied
        /// Plan.
        /// </summary>
        protected override async void OnParametersSet()
        {
            StateHasChanged();
        }
    }
}
