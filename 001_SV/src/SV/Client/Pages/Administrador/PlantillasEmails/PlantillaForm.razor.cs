/*
 * Edit page for an email template, which opens read-only for an existing Id and in insert mode
 * otherwise. On start it loads the tipos and estados lists, then the template and its sample_data
 * JSON, which it turns into a SolicitudConvocatoriaExtraordinariaDTO held in sampleData. Saving
 * turns sampleData back into JSON on the item and then updates or inserts depending on item.id.
 * Duplicating reuses the loaded data with id 0, so the next save takes the insert path. Delete and
 * the insert path return to the template list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad;
using System.Collections.Generic;
using Radzen;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using System.Linq;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.Administrador.PlantillasEmails;


public partial class PlantillaForm
{
    [Inject] private NavigationManager navigationManager { get; set; } = null;
    [Inject] private DialogService dialogService { get; set; } = null;
    [Inject] private NotificationService notificationService { get; set; } = null;
    [Inject] private CommonHttpService commonService { get; set; } = null;
    [Inject] private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;
    [Inject] private IStringLocalizer<App> Loc { get; set; } = null;
    [Parameter] public int Id { get; set; }

    PlantillaEmailDTO datos { get; set; }
    List<TipoBaseDTO> tipos;
    List<TipoBaseDTO> estados;
    SolicitudConvocatoriaExtraordinariaDTO sampleData;

    /// <summary>
    /// Starts read-only. OnInitializedAsync switches it to Insert when there is no Id, and
    /// DuplicarRegistro switches it to Insert too.
    /// </summary>
    FormMode currentMode = FormMode.ReadOnly;
    /// <summary>
    /// Set to true while a save or delete call is in flight.
    /// </summary>
    bool formDisabled = false;
    protected override async Task OnInitializedAsync()
    {
        await CargarTipos();
        await CargarEstados();
        if (Id > 0)
        {
            datos = await CargarPlantilla(Id);
            currentMode = FormMode.ReadOnly;
        }
        else
        {
            datos = new PlantillaEmailDTO();
            currentMode = FormMode.Insert;
        }


    }

    GAPForm<PlantillaEmailDTO> form;
    private void DuplicarRegistro()
    {
        // With id 0, OnSaveAsync calls InsertPlantillaEmailAsync instead of updating the source
        // record.
        datos.id = 0;
        datos.descripcion = datos.descripcion + " - copia";
        form?.RefreshModel(); // Refrescar los datos del formulario
        currentMode = FormMode.Insert;
        // The route keeps the source Id, so the Id parameter stays above 0 while the model's id is
        // 0.
        navigationManager.NavigateTo($"administrador/plantillasemails/{Id}/duplicar", false, false);
    }

    private async Task<PlantillaEmailDTO> CargarPlantilla(int id)
    {
        PlantillaEmailDTO item = null;
        if (id > 0)
        {
            item = await service.GetPlantillaEmailAsync(id);
            // Sample data is only parsed when the template has a non-empty sample_data string. If
            // the JSON is invalid, the error is written to the console and loading goes on.
            if (item is not null && !string.IsNullOrEmpty(item.sample_data))
            {
                try
                {
                    sampleData = JsonSerializer.Deserialize<SolicitudConvocatoriaExtraordinariaDTO>(item.sample_data );
                    
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            
        }
        // Guarantees OnSaveAsync always has an object to serialize, even for new templates or
        // unreadable JSON.
        if(sampleData == null) sampleData = new SolicitudConvocatoriaExtraordinariaDTO();  // Initialize sampleData if it is null

        return item;
    }
    private async Task CargarTipos()
    {
        // Clears the previous list before the call, so a re-render during the await shows no stale
        // entries.
        tipos = null;
        tipos = await service.GetTiposAsync();
        StateHasChanged();
    }
    private async Task CargarEstados()
    {
        estados = null;
        estados = await service.GetEstadosAsync();
        if (estados is not null && estados.Count > 0)
        {
            // Sorts in ascending orden. For example, orden values 3, 1, 2 are listed as 1, 2, 3.
            estados = estados.OrderBy(e => e.orden).ToList();
        }
        StateHasChanged();
    }


    private async Task OnSaveAsync(PlantillaEmailDTO item)
    { 
        formDisabled = true;
        // Any sample data edited in the form is written back into the template as JSON before
        // sending.
        item.sample_data = JsonSerializer.Serialize(sampleData); // Serialize sampleData to JSON string
        PlantillaEmailDTO result;
        
        if (item.id > 0)
        {
            result = await service.UpdatePlantillaEmailAsync(item);
            // Success requires a returned record with a positive id. A null result or id 0 counts
            // as an error.
            if (result != null && result.id > 0)
            {
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
                // After a successful update the page stays on the record, while a successful
                // insert leaves for the list.
                currentMode = FormMode.ReadOnly;
            }
            else
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }
        else // Nuevo registro
        {
            result = await service.InsertPlantillaEmailAsync(item);
            if (result != null && result.id > 0)
            {
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro creado" });
                //Ir a la lista
                navigationManager.NavigateTo($"administrador/plantillasemails", false, false);
            }
            else
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al crear" });
        }
        formDisabled = false;
    }

    private async Task OnDeleteAsync(PlantillaEmailDTO item)
    {
        formDisabled = true;
        // The service returns a bool, and only true counts as deleted.
        bool result = await service.DeletePlantillasEmailAsync(item.id);
        if (result)
        {
            notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
            //Ir a la lista
            navigationManager.NavigateTo($"administrador/plantillasemails", false, false);
        }
        else
        {
            notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al eliminar registro" });
        }
        formDisabled = false;
    }
    private async Task OnCancelAsync()
    {
        // Checks the Id page parameter rather than datos.id. A duplicate with datos.id 0 still
        // returns to read-only here.
        if (Id > 0)
        {
            currentMode = FormMode.ReadOnly;
        }
        else
        { //Ir a la lista
            navigationManager.NavigateTo($"administrador/plantillasemails", false, false);
        }
    }
}
