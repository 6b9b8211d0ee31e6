/*
 * Shows the signed-in user's tutored students as a paged, filterable and sortable grid, with an
 * Excel export button. OnInitializedAsync reads the user's document type and number from the
 * shared state and starts CargarDatos, which fetches the students through the professors' HTTP
 * service. The render tree is built by hand from the datos field. When datos is null a progress
 * bar is shown, when it is empty a "no data" message is shown, and otherwise the grid is shown,
 * with one expandable detail row per student and a photo column.
 */
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.SharedMain.DTO.Models.Entidad;
using SV.Client.Services;
using SV.Client.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static SV.Client.Shared.LoadingComponent;
using SV.SharedMain.DTO.Comun;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SV.Client.Pages.PDI.Tutorados;

/// <summary>
/// Only users in the admin or pdi role can reach this route.
/// </summary>
[Authorize(Roles = "admin,pdi")]
[Route("/pdi/tutorados")]
public class TutoradosPage : ComponentBase
{
    #region props inyectadas
    [Inject] private DialogService dialogService { get; set; } = null;
    [Inject] private NotificationService notificationService { get; set; } = null;
    [Inject] private StateContainerService currentState { get; set; } = null;
    [Inject] private ProfesoresHttpService service { get; set; } = null;
    [Inject] private IStringLocalizer<App> Loc { get; set; } = null;
    #endregion
    /// <summary>
    /// Radzen fills in the current page, the page count and the total row count. For example, 25
    /// students with PageSize 10 give "Página 1 de 3 (total 25 estudiantes)".
    /// </summary>
    string pagingSummaryFormat = "Página {0} de {1} (total {2} estudiantes)";
    /// <summary>
    /// Null means loading and an empty list means nothing to show. BuildRenderTree branches on
    /// exactly these two cases before drawing the grid.
    /// </summary>
    List<PersonaBaseDTO> datos = new List<PersonaBaseDTO>();
    bool isLoading = false;
    int count = 0;
    /// <summary>
    /// Both values are set from the shared state in OnInitializedAsync and are passed to both the
    /// fetch and the Excel download.
    /// </summary>
    int tipoDocumento;
    string documento;

    /// <summary>
    /// The same inline style is used for the empty-list paragraph and for the grid's EmptyTemplate.
    /// </summary>
    const string estiloSinDatos = "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titulo => titulo.AddContent(2, Loc["Mis Tutorados"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");

        builder.OpenElement(4, "h2");
        builder.AddContent(5, Loc["Mis Tutorados"].Value);
        builder.CloseElement();

        // CargarDatos sets datos to null for the whole time the request is running, so this branch
        // is the loading indicator.
        if (datos == null)
        {
            builder.OpenComponent<LoadingComponent>(6);
            builder.AddComponentParameter(7, "LoadingStyle", LoadingStyleEnum.ProgressBar);
            builder.CloseComponent();
        }
        else if (datos.Count == 0)
        {
            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "style", estiloSinDatos);
            builder.AddContent(10, Loc["No hay datos para mostrar."].Value);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex justify-content-end");
            builder.OpenComponent<RadzenButton>(13);
            builder.AddComponentParameter(14, "Icon", "file_download");
            builder.AddComponentParameter(15, "Text", Loc["Excel"].Value);
            // The click handler runs ExportExcel, which keeps the same document guard as the data
            // load.
            builder.AddComponentParameter(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            builder.AddComponentParameter(17, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(18, "class", "mt-2 mb-2");
            builder.AddComponentParameter(19, "IsBusy", isLoading);
            builder.AddComponentParameter(20, "BusyText", "Excel");
            builder.AddComponentParameter(21, "Disabled", datos == null);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<RadzenDataGrid<PersonaBaseDTO>>(22);
            builder.AddComponentParameter(23, "Data", (IEnumerable<PersonaBaseDTO>)datos);
            builder.AddComponentParameter(24, "IsLoading", isLoading);
            builder.AddComponentParameter(25, "AllowPaging", true);
            builder.AddComponentParameter(26, "PageSize", 10);
            builder.AddComponentParameter(27, "PagerHorizontalAlign", HorizontalAlign.Center);
            builder.AddComponentParameter(28, "ShowPagingSummary", true);
            builder.AddComponentParameter(29, "PagingSummaryFormat", pagingSummaryFormat);
            builder.AddComponentParameter(30, "AllowFiltering", true);
            builder.AddComponentParameter(31, "FilterMode", FilterMode.Simple);
            builder.AddComponentParameter(32, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(33, "AllowSorting", true);
            builder.AddComponentParameter(34, "AllowMultiColumnSorting", true);
            builder.AddComponentParameter(35, "AllowColumnResize", true);
            // The grid is only drawn when datos has rows, so this template covers the case where
            // the grid itself has no rows to display.
            builder.AddAttribute(36, "EmptyTemplate", (RenderFragment)(vacio =>
            {
                vacio.OpenElement(37, "p");
                vacio.AddAttribute(38, "style", estiloSinDatos);
                vacio.AddContent(39, Loc["No hay datos para mostrar."].Value);
                vacio.CloseElement();
            }));
            // The row detail template renders a TutoradoComponent for the student in the expanded
            // row.
            builder.AddAttribute(40, "Template", (RenderFragment<PersonaBaseDTO>)(tutorado => detalle =>
            {
                detalle.OpenComponent<TutoradoComponent>(41);
                detalle.AddComponentParameter(42, "Tutorado", tutorado);
                detalle.CloseComponent();
            }));
            builder.AddAttribute(43, "Columns", (RenderFragment)(columnas =>
            {
                columnas.OpenComponent<RadzenDataGridColumn<PersonaBaseDTO>>(44);
                columnas.AddComponentParameter(45, "Property", "foto");
                columnas.AddComponentParameter(46, "Title", Loc["Foto"].Value);
                columnas.AddComponentParameter(47, "Filterable", false);
                columnas.AddComponentParameter(48, "Sortable", false);
                // The photo column shows the student's base64 image through FotoUsuario instead of
                // showing the raw property text.
                columnas.AddAttribute(49, "Template", (RenderFragment<PersonaBaseDTO>)(persona => celda =>
                {
                    celda.OpenComponent<FotoUsuario>(50);
                    celda.AddComponentParameter(51, "Base64Image", persona.foto);
                    celda.CloseComponent();
                }));
                columnas.CloseComponent();

                // Each AgregarColumna call takes four sequence numbers, from secuencia-1 to
                // secuencia+2. The call with 53 therefore uses 52 to 55, and starting each call 4
                // higher keeps the numbers of the columns from overlapping.
                AgregarColumna(columnas, 53, "nombre", "Nombre");
                AgregarColumna(columnas, 57, "apellido1", "Apellido");
                AgregarColumna(columnas, 61, "apellido2", "2º Apellido");
                AgregarColumna(columnas, 65, "documento", "Documento");
                AgregarColumna(columnas, 69, "email", "e-Mail");
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Adds a plain text column bound to the property name, with a localized title, and puts
    /// whitespace markup in front of it.
    /// </summary>
    void AgregarColumna(RenderTreeBuilder columnas, int secuencia, string propiedad, string titulo)
    {
        columnas.AddMarkupContent(secuencia - 1, "\r\n            ");
        columnas.OpenComponent<RadzenDataGridColumn<PersonaBaseDTO>>(secuencia);
        columnas.AddComponentParameter(secuencia + 1, "Property", propiedad);
        columnas.AddComponentParameter(secuencia + 2, "Title", Loc[titulo].Value);
        columnas.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        tipoDocumento = currentState.GetUsuarioTipoDocumento();
        documento = currentState.GetUsuarioDocumento();
        // The call is not awaited, so the first render happens before the data arrives, and
        // CargarDatos redraws the page itself when it finishes.
        CargarDatos();
    }
    async void CargarDatos()
    {
        isLoading = true;
        // Setting datos to null makes the next render show the progress bar instead of the grid or
        // the empty message.
        datos = null;
        // When the document is empty or the type is 0 or less, no request is made and datos stays
        // null, so the progress bar stays on screen.
        if (!string.IsNullOrEmpty(documento) && tipoDocumento > 0)
        {
            var data = await service.GetTutoradosAsync(tipoDocumento, documento);
            // A null response or null Data also leaves datos null. Only a non-null list replaces
            // it, and that list can be empty.
            if (data != null && data.Data != null)
                datos = data.Data;
        }
        isLoading = false;
        // This call is needed because CargarDatos finishes after initialization, so the framework
        // would not otherwise draw the loaded data.
        StateHasChanged();
    }
    async Task ShowTutorado(PersonaBaseDTO args)
    {
        var result = await dialogService.OpenAsync<TutoradoComponent>(args.nombre_completo, new Dictionary<string, object>() { { "Tutorado", args } }, new DialogOptions() { Width = "90%", Height = "70%", ShowClose = true });
    }
    async Task ExportExcel()
    {
        // This is the same guard as in CargarDatos, so no download is requested without a document
        // and a positive document type.
        if (!string.IsNullOrEmpty(documento) && tipoDocumento > 0)
        {
            await service.DownloadTutoradosExcel(tipoDocumento, documento);
        }
    }
}
