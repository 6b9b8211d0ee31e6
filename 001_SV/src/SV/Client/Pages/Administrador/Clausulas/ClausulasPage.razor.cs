/*
 * Admin-only Blazor page that lists legal clauses and opens a dialog to create or edit one.
 * CargarDatos fetches every clause from the "clausulas" endpoint into datos and shows any error
 * message as a notification. NewRow and EditRow open ClausulaComponent in a dialog, passing a
 * clause as "Value", and reload the whole list only when the dialog closes with a successful
 * ServiceResult.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services; 
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using static System.Reflection.Metadata.BlobBuilder;
namespace SV.Client.Pages.Administrador.Clausulas;


[Authorize(Roles = "admin")]
public partial class ClausulasPage
{
    [Inject]
    private ClausulasLegalesHttpService service { get; set; }
    [Inject]
    private NotificationService notificationService { get; set; }
    [Inject]
    private DialogService dialogService { get; set; }

    [Inject]
    private StateContainerService currentState { get; set; }
    RadzenDataGrid<ClausulaDTO> dataGrid;
    [Inject]
    private IStringLocalizer<App> Loc { get; set; } = null!;
    private bool isLoading = false;
    private List<ClausulaDTO> datos { get; set; }
    private ClausulaDTO SelectedItem { get; set; }
    protected override async Task OnInitializedAsync()
    {

        // CargarDatos is async void and is not awaited, so initialization finishes before the data
        // arrives; the page repaints when CargarDatos calls StateHasChanged.
        CargarDatos();

    }


    private async void CargarDatos()
    {
        isLoading = true;
        // Clearing datos first means the grid shows no stale rows while the request is running.
        datos = null;
        

        var result = await service.GetAllAsync<SharedMain.DTO.Models.Entidad.ClausulasLegales.ClausulaDTO>("clausulas");
        // The null-conditional leaves datos null when the result carries no Data, so the grid then
        // shows nothing.
        datos = result.Data?.ToList();
        if (!result.Ok)
        {
            notificationService.Notify(NotificationSeverity.Error, result.Message, "");
        }
        isLoading = false;

        // This call is needed because the framework does not track the async void call and will
        // not re-render on its own after the await.
        StateHasChanged();
    }
    private async Task NewRow()
    {
        // A dialog closed without a result yields null, which the check below skips; the cast
        // expects the component to close with a ServiceResult of ClausulaDTO.
        var resultado = (ServiceResult<SharedMain.DTO.Models.Entidad.ClausulasLegales.ClausulaDTO>)await dialogService.OpenAsync<ClausulaComponent>("Nueva Clausula",
        new Dictionary<string, object> { { "Value", new ClausulaDTO() } },
         new DialogOptions { Width = "90%", Height = "90%", ShowClose = true });
        // Verificar que el tipo de vuelta y su contenido sean correctos

        if (resultado != null && resultado.Ok)
        {
            CargarDatos();

        }

    }

    private async Task EditRow(ClausulaDTO item)
    {
        // The grid's own item instance is passed to the dialog, not a fresh DTO as in NewRow.
        var resultado = (ServiceResult<SharedMain.DTO.Models.Entidad.ClausulasLegales.ClausulaDTO>)await dialogService.OpenAsync<ClausulaComponent>("Editar Clausula",
        new Dictionary<string, object> { { "Value", item } },
         new DialogOptions { Width = "90%", Height = "90%", ShowClose = true });
        // Verificar que el tipo de vuelta y su contenido sean correctos

        if (resultado != null && resultado.Ok)
        {
            CargarDatos();

        }

    }
}
