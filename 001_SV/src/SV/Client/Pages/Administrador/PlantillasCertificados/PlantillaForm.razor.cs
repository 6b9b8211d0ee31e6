/*
 * Code-behind for a Blazor page that views, creates, edits, duplicates and deletes a certificate
 * template. On start it loads the type list, then either fetches the template by Id and shows it
 * read-only or starts a blank record in insert mode. The template's sample data is held in a
 * separate request object: it is deserialized from the record's sample_data JSON on load and
 * serialized back into it on save. A user lookup searches users by document to pick the signature
 * recipient. OpenPDF asks the service for a rendered PDF and shows it in a dialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using System.Text.Json;
using TALDALIO.GAP.Client.Helpers;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Pages.Administrador.PlantillasCertificados
{
    public partial class PlantillaForm
    {
        [Inject]
        UsersOdataService usersService { get; set; } = null!;

        [Inject]
        NavigationManager navigationManager { get; set; } = null!;

        [Inject]
        DialogService dialogService { get; set; } = null!;

        [Inject]
        NotificationService notificationService { get; set; } = null!;

        [Inject]
        CommonHttpService commonService { get; set; } = null!;

        [Inject]
        ConvocatoriasExtraordinariasHttpService service { get; set; } = null!;
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;
        


        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Starts read-only. Initialization sets Insert for new records; duplicating, saving and
        /// cancelling move between the two modes.
        /// </summary>
        private FormMode currentMode = FormMode.ReadOnly;
        private PlantillaCertificadoDTO? datos { get; set; }

        private List<TipoBaseDTO>? tipos = null!;
        GAPForm<PlantillaCertificadoDTO> form;
        /// <summary>
        /// After initialization this is never null, since both branches of OnInitializedAsync leave
        /// an instance here. OnSaveAsync serializes it into sample_data.
        /// </summary>
        SolicitudConvocatoriaExtraordinariaDTO? sampleData;
        string? base64Sample;

        List<UsuarioDTO>? usuarios = null!;
        /// <summary>
        /// Cleared on every user lookup. When set, its idg_riu overrides the recipient on save.
        /// </summary>
        UsuarioDTO selectedUsuario = null!;
        /// <summary>
        /// True only while OpenPDF is waiting for the PDF or for its dialog to close.
        /// </summary>
        bool pdfAbierto = false;
        bool loadingUsuarios = false;
        


        protected override async Task OnInitializedAsync()
        {
            await CargarTipos();

            // Any Id of zero or below is treated as a new record.
            if (Id > 0)
            {
                datos = await CargarPlantilla(Id);
                currentMode= FormMode.ReadOnly;
            }
            else
            {
                datos = new PlantillaCertificadoDTO();
                sampleData = new();
                currentMode = FormMode.Insert;
            }

        }
        /// <summary>
        /// Resetting id to 0 makes OnSaveAsync take the insert branch, so saving creates a new
        /// record. For example, a description of "Diploma" becomes "Diploma - copia". The URL
        /// changes to the duplicate route without a forced reload, and Id keeps the source record's
        /// value.
        /// </summary>
        private void DuplicarRegistro()
        {
            datos.id = 0;
            datos.descripcion = datos.descripcion + " - copia";
            form.RefreshModel();
            currentMode = FormMode.Insert;
            navigationManager.NavigateTo($"administrador/plantillascertificados/{Id}/duplicar", false);
        }


        private async Task<PlantillaCertificadoDTO?> CargarPlantilla(int id)
        {
            PlantillaCertificadoDTO? item = null;
            if (id > 0)
            {
                item = await service.GetPlantillasCertificadosAsync(id);
                // If sample_data is missing or is not valid JSON, the exception is swallowed and
                // sampleData keeps its previous value. The fallback below then supplies an empty
                // object.
                try
                {
                    sampleData = JsonSerializer.Deserialize<SolicitudConvocatoriaExtraordinariaDTO>(item.sample_data!);
                }
                catch { }
            }
            if (sampleData == null) sampleData = new();
            
            return item;
        }
        private async Task CargarTipos()
        {
            // Cleared before the fetch so the list is empty while loading, then the page
            // re-renders once the types arrive.
            tipos = null;

            tipos = await service.GetTiposAsync();
            

            StateHasChanged();
        }

        async Task OpenPDF(int id)
        {
            pdfAbierto = true;           
            // A null result means no PDF could be produced, and only an error notification is
            // shown.
            string? pdfBase64 = await service.GetPlantillasCertificadosPDFAsync(id);
            if (pdfBase64 == null)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al cargar PDF" });
            }
            else
            {
                // Radzen's OpenAsync completes when the dialog closes, so pdfAbierto stays true
                // for as long as the preview is open.
                var resultado = await dialogService.OpenAsync<TALDALIOPdfDocumentoViewer>("Vista previa",
                                   new Dictionary<string, object>() { { "Base64Document", pdfBase64 } },
                                       new DialogOptions() { Width = "90%", Height = "700px", Resizable = true, Draggable = true, ShowClose = true, Style = "padding:0px;" });
            }
            pdfAbierto = false;

        }


        private async Task LoadUsuarios(LoadDataArgs args)
        {
            loadingUsuarios = true;
            usuarios = null; 
            selectedUsuario = null!;

            // Builds an OData filter with single quotes doubled, so the input O'Neil becomes
            // contains(documento,'O''Neil'). A null filter yields contains(documento,'').
            string filter = @$"contains(documento,'{args.Filter?.Replace("'", "''")}')";

            var response = await usersService.GetUsersAsync($"{filter}", 5, null, null, null, null, false);
            // When no user matches, usuarios stays null.
            if (response != null && response.Value != null && response.Value.Count() > 0)
            {
                usuarios = response.Value.ToList();

            }
            loadingUsuarios = false;
            InvokeAsync(StateHasChanged);
        }
        async Task changeUsuario(object selected)
        {
            // Choosing nothing leaves the current recipient unchanged.
            selectedUsuario = (UsuarioDTO)selected;
            if (selectedUsuario != null)
                datos.idg_riu_destinatario_firma = selectedUsuario.idg_riu;
            StateHasChanged();
        }

        private async Task OnSaveAsync(PlantillaCertificadoDTO item)
        {
            // The form stays disabled during the service call and is re-enabled after either
            // outcome.
            form.Disabled = true;
            item.sample_data = JsonSerializer.Serialize(sampleData);
            if (selectedUsuario != null)
                item.idg_riu_destinatario_firma = selectedUsuario.idg_riu;
            PlantillaCertificadoDTO? result;
            // A positive id means update, while zero (a new or duplicated record) means insert.
            if (item.id > 0)
            {
                result = await service.UpdatePlantillaCertificadoAsync(item);

                if (result != null && result.id > 0)
                {
                    
                    try
                    {
                        // Round-trips the JSON that was just saved, so sampleData matches the
                        // stored form.
                        sampleData = JsonSerializer.Deserialize<SolicitudConvocatoriaExtraordinariaDTO>(item.sample_data!);
                    }
                    catch { }
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
                    // A successful update keeps the user on the page in read-only mode. A
                    // successful insert instead returns to the list.
                    currentMode = FormMode.ReadOnly;
                }
                else
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
            }
            else
            {
                result = await service.InsertPlantillasCertificadosAsync(item);


                if (result != null && result.id > 0)
                {
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro creado" });
                    navigationManager.NavigateTo("administrador/plantillascertificados", false);
                }
                else
                    notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al crear" });
            }
            form.Disabled = false;
        }

        private async Task OnDeleteAsync(PlantillaCertificadoDTO item)
        {
            form.Disabled = true;
            // Deletes by id. A false result leaves the page open and shows an error.
            bool result = await service.DeletePlantillasCertificadosAsync(item.id);
            if (result)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
                navigationManager.NavigateTo("administrador/plantillascertificados", false);
            }
            else
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
            form.Disabled = false;
        }

        private async Task OnCancelAsync()
        {
            // Cancelling on an existing record only returns to read-only mode, while cancelling a
            // new record goes back to the list.
            if (Id > 0)
            {
                currentMode = FormMode.ReadOnly;
            }
            else
            {
                navigationManager.NavigateTo("administrador/plantillascertificados", false);
            }
        }

    }

}
