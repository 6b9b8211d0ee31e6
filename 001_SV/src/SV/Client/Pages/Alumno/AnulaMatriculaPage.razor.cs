/*
 * Shows the signed-in student's enrolled studies and lets them annul the enrollment in a plan
 * after confirming it. CargarDatos reads the user's document from the shared state container,
 * fetches the studies through the students HTTP service and drops the skeleton class once data is
 * present. clickAnular marks that plan's button busy and opens a Radzen dialog built as a render
 * fragment. The dialog's two buttons close it with true or false, and only true sends the annul
 * request. A success or error notification follows, and a success reloads the list before the busy
 * flag is cleared and the page re-renders.
 */
using SV.SharedMain.DTO.Models.Entidad;
using SV.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Pages.Alumno
{
    [Authorize]
    [Route("/alumno/anulamatricula")]
    public partial class AnulaMatriculaPage
    {
        // Variables
        List<SV.SharedMain.DTO.Models.Entidad.EstudioDTO> datos;
        bool[] anulables;
        /// <summary>
        /// Buttons keyed by cod_plan; clickAnular toggles IsBusy only for plans found here, so a
        /// plan with no entry simply gets no spinner.
        /// </summary>
        Dictionary<string, RadzenButton> botones = new Dictionary<string, RadzenButton>();
        string usuarioDocumento;
        // Clase para controlar el cambio de las clases
        private string loadingClass = "loading-skeleton";
        /// <summary>
        /// Holds loadingClass while datos is null and an empty string once studies have loaded.
        /// </summary>
        private string currentClass = "";
        // Inyecciones
        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private DialogService dialogService { get; set; } = null!;
        [Inject]
        private StateContainerService currentState { get; set; } = null!;
        [Inject]
        private EstudiantesHttpService svc { get; set; } = null!;
        [Inject]
        private IStringLocalizer<SV.Client.App> Loc { get; set; } = null!;
        protected async override Task OnInitializedAsync()
        {
            // Not awaited, so initialization returns at once; CargarDatos calls StateHasChanged
            // itself when the fetch completes.
            CargarDatos();
        }
        private async void CargarDatos()
        {
            // Clearing datos first makes a reload after annulment show the skeleton again until
            // the new list arrives.
            datos = null;
            currentClass = loadingClass;
            usuarioDocumento = currentState.GetUsuarioDocumento();
            // With no document in state no request is sent, datos stays null and the skeleton
            // class remains.
            if (!string.IsNullOrEmpty(usuarioDocumento))
            {
                datos = await svc.GetEstudianteEstudiosAsync(usuarioDocumento);
                StateHasChanged();
            }
            // An empty class when the service returned a list, otherwise the skeleton class stays.
            currentClass = (datos != null) ? "" : loadingClass;
        }
        // Funciones
        private async void clickAnular(SV.SharedMain.DTO.Models.Entidad.EstudioDTO item)
        {
            // Activar el spiner
            if (botones != null && botones.Count > 0 && botones.ContainsKey(item.cod_plan))
                botones[item.cod_plan].IsBusy = true;
            // Abrir cuadro de confirmación
            var confirma = await dialogService.OpenAsync("Anulación de matrícula", ds => builder =>
            {
                // Sequence numbers 0 to 16 are fixed render-tree positions, and every OpenElement
                // or OpenComponent below is matched by a Close call.
                builder.OpenElement(0, "div");
                builder.OpenElement(1, "p");
                builder.AddAttribute(2, "class", "mb-4");
                // The MarkupString cast lets the bold tag in the localized text render as HTML,
                // with item.des_plan filling {0}.
                builder.AddContent(3, (MarkupString)Loc["Va procecer a la anulación de la matrícula en el plan <b>{0}</b>, ¿desea continuar?", item.des_plan].Value);
                builder.CloseElement();
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "row");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col");
                builder.OpenComponent<RadzenButton>(8);
                builder.AddAttribute(9, "Text", Loc["Anular"].Value);
                // The value passed to Close is what OpenAsync returns as confirma: true here,
                // false from Cancel.
                builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                builder.AddAttribute(11, "Class", "mr-1");
                builder.CloseComponent();
                builder.OpenComponent<RadzenButton>(12);
                builder.AddAttribute(13, "Text", Loc["Cancelar"].Value);
                builder.AddAttribute(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                builder.AddAttribute(15, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddAttribute(16, "Class", "mr-1");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            });
            // Resolver el confirma
            if (confirma != null && confirma)
            {
                // Realizar la anulación del estudio
                bool resultado = await svc.PutEstudianteEstudioAnulaAsync(usuarioDocumento, item.cod_plan);
                // resultado is the service's answer to the PUT built from the user's document and
                // the plan code.
                if (resultado)
                {
                    notificationService.Notify(NotificationSeverity.Success, Loc["Anulación completada."], "", 3000);
                    // Reloading refreshes the list so it reflects the annulled plan.
                    CargarDatos();
                }
                else
                {
                    notificationService.Notify(NotificationSeverity.Error, Loc["ERROR al anular matrícula."], "", 3000);
                }
            }
            // Desactivar el spiner
            if (botones != null && botones.Count > 0 && botones.ContainsKey(item.cod_plan))
                botones[item.cod_plan].IsBusy = false;
            // Re-renders so the cleared busy flag and any state changed above become visible.
            StateHasChanged();

        }

    }
}
