/*
 * Lists the current user's tutoring schedules in a Radzen grid and lets them add, edit, delete and
 * switch them on or off. Loading fills datos from the HTTP service using the current user's
 * idg_riu, and isLoading is true while the request runs. Adding and editing open TutoriaComponent
 * in a dialog and reload the whole list when the dialog returns true. Deleting and toggling
 * instead change the affected row in place once the server answers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.Extensions;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SV.Client.Pages.PDI.Tutorias;

public partial class TutoriasPage : ComponentBase
{
    [Inject]
    private DialogService dialogService { get; set; } = null!;

    [Inject]
    private NotificationService notificationService { get; set; } = null!;

    [Inject]
    private StateContainerService currentState { get; set; } = null!;

    [Inject]
    private WeldaFenPDIHttpService service { get; set; } = null!;

    [Inject]
    private IStringLocalizer<App> Loc { get; set; } = null!;

    /// <summary>
    /// Format string with three positional placeholders for the grid's paging text.
    /// </summary>
    private string pagingSummaryFormat = "Página {0} de {1} (total {2} tutorías)";
    /// <summary>
    /// Grid reference, used to call Reload after a row is removed from datos.
    /// </summary>
    RadzenDataGrid<HorarioTutoriaDTO>? dataGrid;

    List<HorarioTutoriaDTO> datos = new List<HorarioTutoriaDTO>();
    bool isLoading = false;
    int count = 0;

    protected override async Task OnInitializedAsync()
    {
        // Not awaited, so initialization finishes before the data arrives; CargarDatos triggers
        // its own re-render.
        CargarDatos();
    }

    private async void CargarDatos()
    {
        this.isLoading = true;
        // If there is no current user, or the response carries no Data, datos stays null after the
        // load.
        this.datos = null;

        if (this.currentState.CurrentUsuario != null)
        {
            var data = await service.GetProfesorTutoriasAsync(this.currentState.CurrentUsuario.idg_riu);
            if (data != null && data.Data != null)
                this.datos = data.Data;
        }

        this.isLoading = false;
        // The render that follows initialization happens before this method finishes, so the
        // loaded rows are shown only after this explicit call.
        StateHasChanged();
    }

    async Task NewRow()
    {
        // A fresh empty DTO is passed as the dialog's Value parameter.
        var resultado = await this.dialogService.OpenAsync<TutoriaComponent>("Nueva Tutoria",
          new Dictionary<string, object?> { { "Value", new HorarioTutoriaDTO() } },
          new DialogOptions { Width = "80%", Height = "70%", ShowClose = true });

        // Only a true result reloads; null or any other value leaves the list unchanged.
        if (resultado != null && resultado is bool && resultado)
        {
            this.CargarDatos();
        }
    }

    async Task EditRow(HorarioTutoriaDTO item)
    {
        // Copies keys from the nested Campus, Edificio and Ubicacion objects into the flat id
        // fields, null when an object is missing, then passes the same instance to the dialog.
        item.id_campus = item.Campus?.id_campus;
        item.cod_edificio = item.Edificio?.cod_edificio;
        item.cod_ubicacion = item.Ubicacion?.cod_ubicacion;

        var resultado = await this.dialogService.OpenAsync<TutoriaComponent>("Editar Tutoría",
          new Dictionary<string, object?> { { "Value", item } },
          new DialogOptions { Width = "80%", Height = "70%", ShowClose = true });

        if (resultado != null && resultado)
        {
            this.CargarDatos();
        }
    }

    async Task DeleteRow(HorarioTutoriaDTO item)
    {
        var aceptado = await this.dialogService.Confirm(
            "Te dispones a eliminar este registro, ¿Deseas continuar?",
            "Confirmación de aliminación",
            new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" }
        );

        // Confirm yields a nullable bool, so a dismissed dialog counts as a refusal.
        if (aceptado != null && aceptado.Value)
        {
            ServiceResult<List<ErrorDTO>>? result = await this.service.DeteleProfesorTutoriaAsync(item.idg_riu, item.cod_horario_tutoria, item);

            if (result != null && result.Ok)
            {
                this.notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });

                // Removes the row locally by cod_horario_tutoria instead of reloading; if the code
                // is not found, FindIndex returns -1 and nothing is removed.
                int idx = this.datos.FindIndex(x => x.cod_horario_tutoria == item.cod_horario_tutoria);
                if (idx > -1) this.datos.RemoveAt(idx);

                this.dataGrid?.Reload();
                StateHasChanged();
            }
            else this.notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }
    }

    private async void ToggleTutoriaActiva(bool value, HorarioTutoriaDTO item)
    {
        // The flag is set before the request and flipped back if the service reports failure.
        item.activa = value;

        // The user id comes from currentState rather than from the item, with CurrentUsuario
        // asserted non-null.
        var ok = await service.ToggleActivaProfesorTutoriaAsync(currentState.CurrentUsuario!.idg_riu, item);
        if (!ok)
        {
            this.notificationService.Notify(NotificationSeverity.Error, "ERROR", "Error al cambiar estado", duration: 3000);
            item.activa = !value;
        }
        else
        {
            this.notificationService.Notify(NotificationSeverity.Success, "CORRECTO", "Estado cambiado", duration: 3000);
        }

        StateHasChanged();
    }
}
