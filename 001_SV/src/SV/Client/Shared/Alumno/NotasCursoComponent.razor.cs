/*
 * Fetches and displays the grades of one academic year, either for the logged-in student or, when
 * TipoDocumento and Documento are set, for a tutee viewed through the teacher service. Each
 * parameter change starts a new fetch in OnParametersSet; datos, errorCarga and the peticionNotas
 * counter carry its outcome to BuildRenderTree. The render shows a progress bar while loading,
 * then one collapsible card per plan, an accordion item per exam sitting inside it and a subject
 * grid inside each item. ClickObservaciones opens a dialog with a subject's remarks when the year
 * is active.
 */
namespace SV.Client.Shared.Alumno;

using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using Newtonsoft.Json;

using Radzen;
using Radzen.Blazor;

using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Notas;

public class NotasCursoComponent : ComponentBase
{
    [Inject]
    private EstudiantesHttpService estudiantesService { get; set; }
    [Inject]
    private ProfesoresHttpService profesoresService { get; set; }
    [Inject]
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject]
    private StateContainerService currentState { get; set; }
    [Inject]
    private NotificationService NotificationService { get; set; }
    [Inject]
    private DialogService dialogService { get; set; } = null!;
    [Inject]
    private IStringLocalizer<App> Loc { get; set; } = null!;

    [Parameter]
    public string IdCurso { get; set; }

    [Parameter]
    public int TipoDocumento { get; set; }

    [Parameter]
    public string Documento { get; set; }

    private RadzenDataGrid<NotasAsignaturaDTO> dataGrid;

    private string[] aprobados = new string[] { "SOBRESALIENTE", "NOTABLE", "BIEN", "APROBADO" };
    private string[] suspensos = new string[] { "SUSPENSO" };
    /// <summary>
    /// Null both while loading and after a failure; errorCarga tells the two cases apart for
    /// BuildRenderTree.
    /// </summary>
    private NotasCursoDTO datos;
    private bool errorCarga;
    /// <summary>
    /// Counts the fetches started; each fetch keeps its own number so that a late response can tell
    /// it has been overtaken.
    /// </summary>
    private int peticionNotas;

    /// <summary>
    /// async void on a lifecycle override means Blazor does not wait for the fetch to finish. datos
    /// is cleared first so the progress bar appears, and StateHasChanged repaints once the data has
    /// arrived. If responses to quick changes of year come back out of order, only the latest
    /// request is applied.
    /// </summary>
    protected override async void OnParametersSet()
    {
        // Taken before any await, so every call owns a distinct number.
        var peticionActual = ++peticionNotas;
        datos = null;
        // Reset so that a failure on the previous year does not hide the progress bar of the new
        // fetch.
        errorCarga = false;

        var tipodocumento = currentState.GetUsuarioTipoDocumento();
        var documento = currentState.GetUsuarioDocumento();

        // Unlike the year list, this requires both the document type and the document number. It
        // returns with datos still null and shows an error instead of the loading bar.
        if (tipodocumento <= 0 || string.IsNullOrEmpty(documento))
        {
            errorCarga = true;
            NotificationService.Notify(NotificationSeverity.Error, (string)Loc["No se han podido cargar las notas"]);
            return;
        }
        // With no year id the method leaves datos null and errorCarga false, so the progress bar
        // stays on screen and nothing is fetched.
        if (string.IsNullOrEmpty(IdCurso)) return;

        ServiceResult<NotasCursoDTO> result;
        // When the page shows another person's grades, the teacher service gets the logged-in
        // user's document, the target's document and the year id; otherwise the student service
        // returns the logged-in user's own grades for that year.
        if (TipoDocumento > 0 && !string.IsNullOrEmpty(Documento))
        {
            result = await profesoresService.GetTutoradoNotasAsync(tipodocumento, documento, TipoDocumento, Documento, IdCurso);
        }
        else
        {
            result = await estudiantesService.GetEstudianteNotasAsync(tipodocumento, documento, IdCurso);
        }

        // For example, if year A starts request 1 and year B starts request 2 before either
        // answers, request 1 finds peticionNotas at 2 and returns without touching datos or
        // showing an error.
        if (peticionActual != peticionNotas) return;

        // If the call fails, datos stays null, the loading bar is hidden and an error is shown.
        if (result != null && result.Ok) datos = result.Data;
        else
        {
            errorCarga = true;
            NotificationService.Notify(NotificationSeverity.Error, (string)Loc["No se han podido cargar las notas"]);
        }

        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Three outcomes: a progress bar while loading, the plans once data has arrived, and
        // nothing at all after an error or when Planes is null.
        if (datos == null && !errorCarga)
        {
            __builder.OpenComponent<LoadingComponent>(0);
            __builder.AddComponentParameter(1, "LoadingStyle", LoadingComponent.LoadingStyleEnum.ProgressBar);
            __builder.CloseComponent();
        }
        else if (datos != null && datos.Planes != null)
        {
            foreach (var plan in datos.Planes)
            {
                // Every card in the loop reuses the same sequence numbers and sets no key, so
                // Blazor matches cards by position between renders.
                __builder.OpenComponent<GAPCollapsibleCard>(2);
                __builder.AddComponentParameter(3, "CardHeaderTitle", (string)Loc["Plan/Programa: {0}", plan.Descripcion]);
                // Only the first plan's card starts open; the test compares Ids, so a later plan
                // with the same Id as the first would also open.
                __builder.AddComponentParameter(4, "ShowCardBody", plan.Id == datos.Planes[0].Id);
                __builder.AddAttribute(5, "CardBody", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenComponent<RadzenAccordion>(6);
                    // Multiple lets several sittings stay expanded at once.
                    __builder2.AddComponentParameter(7, "Multiple", true);
                    __builder2.AddComponentParameter(8, "class", "p-0");
                    __builder2.AddAttribute(9, "Items", (RenderFragment)(__builder3 =>
                    {
                        // A null plan or null Convocatorias leaves the card body as an empty
                        // accordion.
                        if (plan != null && plan.Convocatorias != null)
                        {
                            foreach (var convocatoria in plan.Convocatorias)
                            {
                                __builder3.OpenComponent<RadzenAccordionItem>(10);
                                __builder3.AddComponentParameter(11, "Text", (string)Loc["Convocatoria: {0}", convocatoria.Descripcion]);
                                __builder3.AddComponentParameter(12, "Icon", "dns");
                                // The first sitting of each plan starts expanded.
                                __builder3.AddComponentParameter(13, "Selected", plan.Convocatorias.IndexOf(convocatoria) == 0);
                                __builder3.AddAttribute(14, "ChildContent", (RenderFragment)(__builder4 =>
                                {
                                    __builder4.OpenComponent<RadzenDataGrid<NotasAsignaturaDTO>>(15);
                                    __builder4.AddComponentParameter(16, "AllowFiltering", false);
                                    __builder4.AddComponentParameter(17, "AllowPaging", false);
                                    __builder4.AddComponentParameter(18, "PageSize", 10);
                                    __builder4.AddComponentParameter(19, "AllowSorting", true);
                                    __builder4.AddComponentParameter(20, "AllowColumnResize", true);
                                    // Each sitting's grid binds directly to its own subject list;
                                    // sorting is on while filtering and paging are off, so every
                                    // subject shows on one page.
                                    __builder4.AddComponentParameter(21, "Data", (IEnumerable<NotasAsignaturaDTO>)convocatoria.Asignaturas);
                                    __builder4.AddAttribute(22, "Columns", (RenderFragment)(__builder5 =>
                                    {
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(23);
                                        __builder5.AddComponentParameter(24, "Property", "Descripcion");
                                        __builder5.AddComponentParameter(25, "Title", (string)Loc["ASIGNATURA"]);
                                        __builder5.AddAttribute(26, "Template", (RenderFragment<NotasAsignaturaDTO>)(item => __builder6 =>
                                        {
                                            // The remarks icon shows only for an active year whose
                                            // subject has non-empty remarks; clicking it passes
                                            // that row's remarks to ClickObservaciones.
                                            if (datos.CursoActivo && !string.IsNullOrEmpty(item.Observaciones))
                                            {
                                                __builder6.OpenComponent<RadzenIcon>(27);
                                                __builder6.AddComponentParameter(28, "Icon", "live_help");
                                                __builder6.AddComponentParameter(29, "style", "cursor: pointer;");
                                                // A new callback is built for each row on every
                                                // render, capturing that row's item.
                                                __builder6.AddComponentParameter(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ClickObservaciones(item.Observaciones)));
                                                __builder6.CloseComponent();
                                            }
                                            __builder6.AddContent(31, item.Descripcion);
                                        }));
                                        __builder5.CloseComponent();
                                        __builder5.AddMarkupContent(32, "\r\n                                        ");
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(33);
                                        __builder5.AddComponentParameter(34, "Property", "Creditos");
                                        __builder5.AddComponentParameter(35, "Title", (string)Loc["CRÉDITOS"]);
                                        __builder5.AddComponentParameter(36, "TextAlign", TextAlign.Right);
                                        __builder5.CloseComponent();
                                        __builder5.AddMarkupContent(37, "\r\n                                        ");
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(38);
                                        __builder5.AddComponentParameter(39, "Property", "Tipo");
                                        __builder5.AddComponentParameter(40, "Title", (string)Loc["TIPO"]);
                                        __builder5.CloseComponent();
                                        __builder5.AddMarkupContent(41, "\r\n                                        ");
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(42);
                                        __builder5.AddComponentParameter(43, "Property", "Calificacion");
                                        __builder5.AddComponentParameter(44, "Title", (string)Loc["CALIFICACIÓN"]);
                                        __builder5.AddAttribute(45, "Template", (RenderFragment<NotasAsignaturaDTO>)(item => __builder6 =>
                                        {
                                            // Both this column and NOTA render
                                            // CalificacionComponent with the qualification as
                                            // Value; NOTA also passes Nota as Text.
                                            __builder6.OpenComponent<CalificacionComponent>(46);
                                            __builder6.AddComponentParameter(47, "Value", item.Calificacion);
                                            __builder6.CloseComponent();
                                        }));
                                        __builder5.CloseComponent();
                                        __builder5.AddMarkupContent(48, "\r\n                                        ");
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(49);
                                        // Sorting on this column uses the Nota property even
                                        // though its cell is drawn by the template.
                                        __builder5.AddComponentParameter(50, "Property", "Nota");
                                        __builder5.AddComponentParameter(51, "Title", (string)Loc["NOTA"]);
                                        __builder5.AddComponentParameter(52, "TextAlign", TextAlign.Right);
                                        __builder5.AddAttribute(53, "Template", (RenderFragment<NotasAsignaturaDTO>)(item => __builder6 =>
                                        {
                                            __builder6.OpenComponent<CalificacionComponent>(54);
                                            __builder6.AddComponentParameter(55, "Value", item.Calificacion);
                                            __builder6.AddComponentParameter(56, "Text", item.Nota);
                                            __builder6.CloseComponent();
                                        }));
                                        __builder5.CloseComponent();
                                        __builder5.AddMarkupContent(57, "\r\n                                        ");
                                        __builder5.OpenComponent<RadzenDataGridColumn<NotasAsignaturaDTO>>(58);
                                        __builder5.AddComponentParameter(59, "Property", "Definitiva");
                                        __builder5.AddComponentParameter(60, "Title", (string)Loc["DEF."]);
                                        __builder5.CloseComponent();
                                    }));
                                    __builder4.CloseComponent();
                                }));
                                __builder3.CloseComponent();
                            }
                        }
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
        }
    }

    protected async Task ClickObservaciones(string? observaciones)
    {
        // Opens a Radzen dialog whose body is the remarks inside a div; AddContent writes the
        // string as text, so any markup in it is shown escaped rather than rendered. Clicking the
        // overlay closes the dialog, and the returned task completes when it closes.
        await dialogService.OpenAsync("Observaciones",
            ds => __builder2 =>
            {
                __builder2.OpenElement(61, "div");
                __builder2.AddContent(62, observaciones);
                __builder2.CloseElement();
            }, new DialogOptions() { CloseDialogOnOverlayClick = true });
    }
}
