/*
 * Blazor page for users in the pdi or gestor roles that loads the active course, fetches the
 * current user's subjects for it and shows them in a grid grouped by centre. Loading runs once on
 * initialisation: the active course is fetched first, and the subject request runs only when that
 * course is non-empty. Opening a subject shows a dialog, and a subject it returns replaces the
 * list entry with the same code before the page re-renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Client.Pages.PDI.CVAsignaturas;

[Authorize(Roles = "pdi,gestor")]
[Route("/pdi/cvasignaturas")]
public partial class CVAsignaturasPage : ComponentBase
{
    [Inject] IJSRuntime js { get; set; } = null!;
    [Inject] ProfesoresHttpService service { get; set; } = null!;
    [Inject] StateContainerService currentState { get; set; } = null!;
    [Inject] DialogService dialogService { get; set; } = null!;
    [Inject] NotificationService notificationService { get; set; } = null!;
    [Inject] NavigationManager navigationManager { get; set; } = null!;
    [Inject] IStringLocalizer<App> Loc { get; set; } = null!;
    private bool isLoading = false;
    GAPDataGrid<CVAsignaturaDTO> dataGrid = null!;
    private string? cursoActivo;
    List<CVAsignaturaDTO> datos = new List<CVAsignaturaDTO>();

    protected override async Task OnInitializedAsync()
    {
        await CargarDatos();
    }

    /// <summary>
    /// Grouping by centre name is added only on the grid's first render, so groupings the user
    /// changes later are kept; StateHasChanged makes the new group appear.
    /// </summary>
    private void Render(DataGridRenderEventArgs<CVAsignaturaDTO> args)
    {
        if (args.FirstRender)
        {
            var columnName = nameof(CVAsignaturaDTO.nombreCentro);
            args.Grid.Groups.Add(new GroupDescriptor() { Property = columnName, Title = "Centro", SortOrder = SortOrder.Descending });
            StateHasChanged();
        }
    }

    private async Task CargarDatos()
    {
        isLoading = true;
        Task.Yield();

        var resultCursoActivo = await service.GetCVCursoActivoAsync();
        if (resultCursoActivo is not null && resultCursoActivo.Ok)
            cursoActivo = resultCursoActivo?.Data ?? "";
        if (string.IsNullOrEmpty(cursoActivo))
            cursoActivo = "";
        if (!string.IsNullOrEmpty(cursoActivo))
        {
            // The request is keyed by the active course and the current user's idg_riu.
            var result = await service.GetCVAsignaturasCursosAsync(cursoActivo, currentState.CurrentUsuario.idg_riu);
            // A failed or empty response leaves an empty list, so the grid shows no rows.
            if (result is not null && result.Ok && result.Data is not null)
                datos = result.Data;
            else
                datos = new List<CVAsignaturaDTO>();
            datos = datos.OrderBy(x => x.nombreAsignatura).ToList();
        }
        isLoading = false;
        StateHasChanged();
    }

    private async Task AbrirAsignatura(CVAsignaturaDTO item)
    {
        // The dialog can't be closed with Esc or a close button, so only the dialog's own code
        // ends it and sets the result.
        var resultado = await dialogService.OpenAsync<CVAsignaturaComponent>($"{item.codigoAsignatura} - {item.nombreAsignatura}", new()
        {
            ["Asignatura"] = item,
            ["CursoActivo"] = cursoActivo
        }, new DialogOptions()
        {
            Width = "80%",
            ShowClose = false,
            CloseDialogOnEsc = false
        });
        if (resultado != null && resultado is CVAsignaturaDTO)
        {
            item = resultado as CVAsignaturaDTO;
            // Entries are matched by codigoAsignatura; if no entry matches, the returned subject
            // is not added to the list.
            var idx = datos.FindIndex(x => x.codigoAsignatura == item!.codigoAsignatura);
            if (idx > -1)
                datos[idx] = item!;
            StateHasChanged();
        }
    }
}
