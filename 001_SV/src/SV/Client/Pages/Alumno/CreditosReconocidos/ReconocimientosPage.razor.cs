/*
 * Shows the signed-in student's recognized credits as a list of collapsible cards, one per plan.
 * On initialization the component starts CargarDatos without awaiting it. CargarDatos reads the
 * student's document type and number from the shared state container, asks the HTTP service for
 * the recognitions, fills datos and triggers a re-render. BuildRenderTree then passes datos to a
 * GAPListado, whose template renders each plan through RenderPlan. RenderPlan builds a header with
 * count and credit totals, plus a grid of subjects with their origins, all written by hand against
 * RenderTreeBuilder with literal sequence numbers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.CreditosReconocidos;

namespace SV.Client.Pages.Alumno.CreditosReconocidos;

/// <summary>
/// Only users in the admin or alumno roles can reach this route.
/// </summary>
[Authorize(Roles = "admin,alumno")]
[Route("/alumno/creditosreconocidos")]
public class ReconocimientosPage : ComponentBase
{
    #region Inyección de dependencias

    [Inject]
    WeldaFenHttpService service { get; set; } = null!;

    [Inject]
    NotificationService NotificationService { get; set; } = null!;

    [Inject]
    StateContainerService currentState { get; set; } = null!;

    [Inject]
    IStringLocalizer<App> Loc { get; set; } = null!;

    #endregion Inyección de dependencias

    #region Recursos del listado
    /// <summary>
    /// Null means there is nothing to show yet: before loading, while reloading, or when the
    /// response has no Data. An empty list means the service returned no result at all.
    /// </summary>
    private List<CreditosReconocidosPlanDTO>? datos { get; set; } = null;

    // Establecido a true en el método CargarDatos antes de refrescar el listado, false en el resto de ocasiones
    private bool isLoading = false;
    #endregion Recursos del listado

    #region métodos encargados de cargar recursos y actualizar listado

    protected override async Task OnInitializedAsync()
    {
        // Not awaited: CargarDatos returns at its first await, so this method finishes and the
        // first render happens with datos still null.
        CargarDatos(false);
    }

    /// <summary>
    /// Método para cargar los reconocimientos recibidos por el alumno conectado
    /// </summary>
    /// <param name="reload">
    /// Por defecto vale false, lo que supone que la carga de datos se realizará opcionalmente desde la caché local. Si
    /// se carga con true el método siempre ignorará la caché y solicitará al API los datos
    /// </param>
    private async void CargarDatos(bool reload = false)
    {
        // Clearing datos before yielding means every reload shows the list without stale items
        // while the request runs.
        isLoading = true;
        datos = null;

        // NOTA: Poner await Task.Yield() aquí permite que la interfaz gráfica se actualice mientras se carga el resto del listado
        await Task.Yield();

        int tipodocumento = currentState.GetUsuarioTipoDocumento();
        string documento = currentState.GetUsuarioDocumento();

        // Both values are required: a document type of zero or less, or an empty document, skips
        // the request and shows an error notification instead, leaving datos null.
        if (tipodocumento > 0 && !String.IsNullOrEmpty(documento))
        {
            var result = await service.GetCreditosReconocidosAsync(tipodocumento, documento, reload);

            // A null response becomes an empty list, while a response whose Data is null leaves
            // datos null; for example, a response carrying three plans gives a list of three
            // items.
            datos = result is null ? [] : result.Data?.ToList();

            // Needed because the framework does not await this async void method, so it would not
            // re-render on its own once the data arrives.
            StateHasChanged();
        }
        else
        {
            NotificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Error,
                Summary = "Debes seleccionar un/a estudiante",
                Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes",
            });
        }
        isLoading=false;
    }

    #endregion métodos encargados de cargar recursos y actualizar listado

    #region Renderizado

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // GAPListado receives datos as Items; the ContentTemplate below iterates datos with a
        // null-forgiving operator, so it relies on the list not invoking ContentTemplate while Items
        // is null (before loading, or when no student is selected).
        builder.OpenComponent<GAPListado<CreditosReconocidosPlanDTO>>(0);
        // Items is the datos field itself, so any reload that replaces or nulls the field changes
        // what the list receives on the next render.
        builder.AddComponentParameter(1, "Items", datos);
        builder.AddComponentParameter(2, "Title", Loc["Mis Creditos Reconocidos"].Value);
        builder.AddComponentParameter(3, "TitleSize", "H1");
        // Builds one RadzenCard per plan; the same sequence numbers repeat on every iteration
        // because they identify the code position, not the item, for Blazor's diffing.
        builder.AddAttribute(4, "ContentTemplate", (RenderFragment)(listBuilder =>
        {
            foreach (var item in datos!)
            {
                listBuilder.OpenComponent<RadzenCard>(5);
                listBuilder.AddComponentParameter(6, "class", "mb-2 p-1");
                listBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(cardBuilder => RenderPlan(cardBuilder, item)));
                listBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a plan in a panel that starts collapsed, so only the header with its totals is visible
    /// until the user expands it.
    /// </summary>
    private void RenderPlan(RenderTreeBuilder builder, CreditosReconocidosPlanDTO item)
    {
        builder.OpenComponent<RadzenPanel>(8);
        builder.AddComponentParameter(9, "AllowCollapse", true);
        builder.AddComponentParameter(10, "Collapsed", true);
        builder.AddComponentParameter(11, "class", "p-0");
        builder.AddAttribute(12, "HeaderTemplate", (RenderFragment)(headerBuilder => RenderPlanHeader(headerBuilder, item)));
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(contentBuilder => RenderPlanReconocimientos(contentBuilder, item)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The header shows the plan description, followed by one badge with the recognition count and
    /// another with the credit total.
    /// </summary>
    private void RenderPlanHeader(RenderTreeBuilder builder, CreditosReconocidosPlanDTO item)
    {
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "display:block;");

        builder.OpenElement(15, "h3");
        builder.AddAttribute(16, "class", "m-0 mb-2");
        builder.AddMarkupContent(17, "<span class=\"mr-2\">Plan/Programa</span> ");
        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", "badge bg-light text-dark m-0 p-2 m-0 p-1");
        builder.AddContent(20, item.Descripcion);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "m-0 hstack gap-2");

        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "class", "badge bg-secondary m-0 p-1 fs-6");
        // Number of recognitions in the plan; if Reconocimientos is null the badge shows only the
        // label.
        builder.AddContent(26, item?.Reconocimientos?.Count);
        builder.AddContent(27, " ");
        builder.AddContent(28, Loc["reconocimientos"].Value);
        builder.CloseElement();

        builder.OpenElement(30, "span");
        builder.AddAttribute(31, "class", "badge bg-dark ml-2 p-1 fs-6");
        // Total credits across the plan's recognitions; for example, entries of 6, 6 and 4 credits
        // show 16, and an empty list shows 0.
        builder.AddContent(32, item?.Reconocimientos?.Sum(x => x.Creditos));
        builder.AddContent(33, " ");
        builder.AddContent(34, Loc["créditos"].Value);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderPlanReconocimientos(RenderTreeBuilder builder, CreditosReconocidosPlanDTO item)
    {
        builder.OpenComponent<TALDALIOListado<CreditosReconocidosAsignaturaDTO>>(36);
        builder.AddComponentParameter(37, "Id", "dgCreditosReconocidosReconocimiento");
        builder.AddComponentParameter(38, "Title", "");
        // Rows are ordered by Curso from highest to lowest value; a null Reconocimientos passes
        // null as Data.
        builder.AddComponentParameter(39, "Data", (IEnumerable<CreditosReconocidosAsignaturaDTO>?)item.Reconocimientos?.OrderByDescending(x => x.Curso));
        builder.AddComponentParameter(40, "AllowFiltering", false);
        builder.AddComponentParameter(41, "AllowSorting", false);
        builder.AddComponentParameter(42, "AllowColumnResize", false);
        builder.AddComponentParameter(43, "AllowColumnPicking", false);
        // Per-row template built by OrigenesTemplate, listing where each recognized subject came
        // from.
        builder.AddAttribute(44, "Template", (RenderFragment<CreditosReconocidosAsignaturaDTO>)OrigenesTemplate);
        builder.AddAttribute(55, "Columns", (RenderFragment)RenderColumnas);
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that renders an "Origen" heading followed by one row for each origin
    /// string of the given subject.
    /// </summary>
    private RenderFragment OrigenesTemplate(CreditosReconocidosAsignaturaDTO context) => builder =>
    {
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "alert alert-light p-2 m-0");
        builder.OpenElement(47, "h3");
        builder.AddAttribute(48, "class", "h5");
        builder.AddContent(49, Loc["Origen"].Value);
        builder.CloseElement();
        // A subject without origins still gets the heading, with no rows under it.
        if (context?.Origenes != null)
        {
            foreach (string origen in context.Origenes)
            {
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "row");
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-12");
                builder.AddContent(54, origen);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    };

    /// <summary>
    /// Defines four fixed columns bound by property name; the widths add up to 100% (15 + 15 + 55 +
    /// 15), and the minimum widths apply when the grid is narrow.
    /// </summary>
    private void RenderColumnas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenDataGridColumn<CreditosReconocidosAsignaturaDTO>>(56);
        // Columns are bound by property name as a string, so renaming a DTO member requires
        // changing the matching string here as well.
        builder.AddComponentParameter(57, "Property", "Curso");
        builder.AddComponentParameter(58, "Title", Loc["Curso académico"].Value);
        builder.AddComponentParameter(59, "Width", "15%");
        builder.AddComponentParameter(60, "MinWidth", "150px");
        builder.CloseComponent();

        builder.OpenComponent<RadzenDataGridColumn<CreditosReconocidosAsignaturaDTO>>(62);
        builder.AddComponentParameter(63, "Property", "Id");
        builder.AddComponentParameter(64, "Title", Loc["Cod. Asignatura"].Value);
        builder.AddComponentParameter(65, "Width", "15%");
        builder.AddComponentParameter(66, "MinWidth", "150px");
        builder.CloseComponent();

        builder.OpenComponent<RadzenDataGridColumn<CreditosReconocidosAsignaturaDTO>>(68);
        builder.AddComponentParameter(69, "Property", "Descripcion");
        builder.AddComponentParameter(70, "Title", Loc["Asignatura"].Value);
        builder.AddComponentParameter(71, "Width", "55%");
        builder.AddComponentParameter(72, "MinWidth", "150px");
        builder.CloseComponent();

        builder.OpenComponent<RadzenDataGridColumn<CreditosReconocidosAsignaturaDTO>>(74);
        builder.AddComponentParameter(75, "Property", "Creditos");
        builder.AddComponentParameter(76, "Title", Loc["Créditos"].Value);
        builder.AddComponentParameter(77, "Width", "15%");
        builder.AddComponentParameter(78, "MinWidth", "100px");
        builder.CloseComponent();
    }

    #endregion Renderizado
}
