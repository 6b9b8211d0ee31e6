/*
 * Shows progress summaries per plan, one ProgresoResumenPlanComponent each, with a progress-bar
 * LoadingComponent until the list is loaded. The signed-in user's document identifies the caller.
 * When both TipoDocumento and Documento parameters are set, that person's summary is requested
 * through ProfesoresHttpService; otherwise the caller's own summary comes from
 * WeldaFenHttpService. The load starts without being awaited and re-renders through
 * StateHasChanged when it finishes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;

namespace SV.Client.Shared
{
    [Authorize(Roles = "pdi,alumno")]
    public partial class ProgresoResumenComponent : ComponentBase
    {
        [Parameter]
        public int TipoDocumento { get; set; }

        [Parameter]
        public string Documento { get; set; }


        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private StateContainerService currentState { get; set; } = null!;
        [Inject]
        private ProfesoresHttpService profesoresService { get; set; } = null!;

        [Inject]
        private WeldaFenHttpService service { get; set; } = null!;
        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<App> Loc { get; set; } = null!;

        private List<ProgresoResumenPlanDTO>? datos { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null list keeps the loading bar on screen, whether it is still loading or never
            // loaded; an empty list renders an empty row.
            if (datos != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row p-2");
                foreach (var plan in datos)
                {
                    builder.OpenComponent<ProgresoResumenPlanComponent>(2);
                    builder.AddComponentParameter(3, "Plan", plan);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<LoadingComponent>(4);
                builder.AddComponentParameter(5, "LoadingStyle", LoadingComponent.LoadingStyleEnum.ProgressBar);
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            CargarDatos();
        }

        private async void CargarDatos()
        {
            var tipodocumento = currentState.GetUsuarioTipoDocumento();
            var documento = currentState.GetUsuarioDocumento();

            // The method returns early only when both values are missing, leaving datos null and
            // the loading bar showing. A positive type with an empty number, or the reverse, still
            // reaches a service call.
            if (tipodocumento <= 0 && String.IsNullOrEmpty(documento)) return;

            ServiceResult<List<ProgresoResumenPlanDTO>> result;
            // Both parameters are required to switch services: a TipoDocumento of 0, or an empty
            // Documento, falls back to the caller's own summary.
            if (TipoDocumento > 0 && !String.IsNullOrEmpty(Documento))
            {
                result = await profesoresService.GetTutoradoProgresoResumenAsync(tipodocumento, documento, TipoDocumento, Documento);
            }
            else
            {
                result = await service.GetMiProgresoResumenAsync(tipodocumento, documento);
            }

            // A null result leaves datos as it was, and a result with null Data sets it to null;
            // in both cases the loading bar stays.
            if(result != null)
            {
                datos = result.Data?.ToList();

            }

            this.StateHasChanged();
        }
    }
}
