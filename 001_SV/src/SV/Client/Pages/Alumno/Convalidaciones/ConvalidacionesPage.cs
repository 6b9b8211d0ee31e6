/*
 * Page listing the signed-in student's academic plans and the convalidations of the selected plan.
 * Loading starts from OnInitializedAsync, where CargarDatos reads the student's document type and
 * number from the shared state container. It fetches the plans from the HTTP service, preselects
 * the first one and re-renders. The render tree places a plan dropdown and a PlanComponent for
 * SelectedPlan inside GAPListado. Picking a plan updates id_plan through two-way binding and
 * SelectedPlan through CambiarPlan.
 */
using System.Linq.Expressions;
using SV.Client.Shared.GAPComponents;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Convalidaciones;

namespace SV.Client.Pages.Alumno.Convalidaciones
{
    [Authorize(Roles = "admin,alumno")]
    [Route("/alumno/convalidaciones")]
    public class ConvalidacionesPage : ComponentBase
    {
        [Inject]
        private StateContainerService currentState { get; set; } = default!;
        [Inject]
        private NotificationService NotificationService { get; set; } = default!;
        [Inject]
        private WeldaFenHttpService service { get; set; } = default!;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = default!;
        /// <summary>
        /// Null until the fetch finishes, and stays null when no student is selected or the service
        /// returns no data.
        /// </summary>
        private List<ConvalidacionesPlanDTO> planes { get; set; }
        /// <summary>
        /// Bound dropdown value, holding the Id of a plan from planes.
        /// </summary>
        private string id_plan { get; set; }
        private ConvalidacionesPlanDTO SelectedPlan { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPListado<ConvalidacionesPlanDTO>>(0);
            builder.AddComponentParameter(1, "Items", planes);
            // The cast turns the LocalizedString into a string. AddComponentParameter takes
            // object, so without the cast the component would receive a LocalizedString.
            builder.AddComponentParameter(2, "Title", (string)Loc["Mis Convalidaciones/Adaptaciones"]);
            builder.AddComponentParameter(3, "TitleSize", "H1");
            builder.AddAttribute(4, "ContentTemplate", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenCard>(5);
                content.AddComponentParameter(6, "class", "mb-2");
                content.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<RadzenHeading>(8);
                    card.AddComponentParameter(9, "Size", "H3");
                    card.AddComponentParameter(10, "Text", (string)Loc["Plan Académico"]);
                    card.CloseComponent();
                    card.AddMarkupContent(11, "\r\n            ");
                    card.OpenComponent<RadzenDropDown<string>>(12);
                    card.AddComponentParameter(13, "Placeholder", (string)Loc["Selecciona plan"]);
                    // Each plan shows its Descripcion as text and yields its Id as value, which is
                    // why id_plan and CambiarPlan deal in Id strings.
                    card.AddComponentParameter(14, "Data", planes);
                    card.AddComponentParameter(15, "TextProperty", "Descripcion");
                    card.AddComponentParameter(16, "ValueProperty", "Id");
                    card.AddComponentParameter(17, "class", "form-select");
                    card.AddComponentParameter(18, "Change", EventCallback.Factory.Create<object>(this, CambiarPlan));
                    card.AddComponentParameter(19, "Value", id_plan);
                    card.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => id_plan = value));
                    card.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => id_plan));
                    card.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(22, "\r\n        ");
                content.OpenComponent<RadzenCard>(23);
                content.AddComponentParameter(24, "class", "p-0");
                content.AddAttribute(25, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<PlanComponent>(26);
                    card.AddComponentParameter(27, "Plan", SelectedPlan);
                    card.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void CambiarPlan(object args)
        {
            // args is the new dropdown value, and Convert.ToString makes it comparable with Id.
            // First throws if no plan has that Id, so the value must come from planes.
            SelectedPlan = planes.First(p => p.Id == Convert.ToString(args));
        }

        protected override async Task OnInitializedAsync()
        {
            // CargarDatos is async void and is not awaited, so initialization completes before the
            // data arrive and the first render sees planes as null.
            CargarDatos();
        }
        private async void CargarDatos()
        {
            int tipodocumento = currentState.GetUsuarioTipoDocumento();
            string documento = currentState.GetUsuarioDocumento();
            // Both a positive document type and a non-empty document are required; otherwise the
            // page only shows an info notification and fetches nothing.
            if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
            {
                ServiceResult<List<ConvalidacionesPlanDTO>> result = await service.GetConvalidacionesAsync(tipodocumento, documento);
                // Data is assigned even when Ok is false, so a call returning null Data leaves
                // planes null.
                planes = result.Data?.ToList();
                if (result.Ok)
                {
                    if (planes != null && planes.Count > 0)
                    {
                        // Preselecting the first plan and its Id makes the dropdown and the plan
                        // card agree on first display.
                        SelectedPlan = planes.First();
                        id_plan = SelectedPlan.Id;
                    }
                }
                // Needed because this runs after OnInitializedAsync has returned, so the framework
                // does not re-render on its own.
                StateHasChanged();
            }
            else
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Info,
                    Summary = "Debes seleccionar un/a estudiante",
                    Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes"
                });
            }
        }
    }
}
