/*
 * Shows, for the current user, a card with a table of courses and the three certificate levels
 * held in each. On initialization it reads the user UID from StateContainerService and starts
 * loading the statistics from WeldaFenPDIHttpService without awaiting. The first render therefore
 * shows the grid without data. When the call returns, the list goes into datos and StateHasChanged
 * triggers a second render. Each row shows the course short name and one TALDALIOCertifica cell
 * per level, passed as temporal while the matching Definitivo flag is false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using Radzen;
using Microsoft.AspNetCore.Authorization;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Client.Shared
{
    [Authorize(Roles = "pdi")]
    public partial class EstadisticasCertificadosCursos : ComponentBase
    {
        [Inject] StateContainerService currentState { get; set; }
        [Inject] WeldaFenPDIHttpService service { get; set; }
        [Inject] IStringLocalizer<App> Loc { get; set; }

        /// <summary>
        /// Read once in OnInitializedAsync; a later change of user in the shared state does not
        /// reload this component's data.
        /// </summary>
        private string usuarioUid;
        private List<EstadisticasCertificadosCursosDTO> datos { get; set; }

        protected override async Task OnInitializedAsync()
        {
            usuarioUid = currentState.GetUsuarioUID();
            // CargarDatos is async void and is not awaited. OnInitializedAsync finishes before the
            // data arrives, and the first render proceeds with datos still null.
            CargarDatos();
        }
        private async void CargarDatos()
        {
            // With a null or empty UID no request is made, datos stays null and the grid never
            // receives rows.
            if (!string.IsNullOrEmpty(usuarioUid))
            {
                ServiceResult<List<EstadisticasCertificadosCursosDTO>> result = await service.GetEstadisticasCertificadosCursosAsync(usuarioUid);
                // If the result's Data is null, datos stays null rather than becoming an empty
                // list. Otherwise ToList builds a new list from the returned sequence.
                datos = result.Data?.ToList();
                // The lifecycle render has already happened by this point. Without this call the
                // loaded rows would not appear until some other event caused a render.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Layout is row, then col-12, then a RadzenCard holding a heading with a link icon and
        /// then the data grid. The integer in each builder call is a sequence number that Blazor's
        /// diff uses to match frames between renders. When editing, keep them unique within the
        /// method and in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "col-12");
            __builder.OpenComponent<RadzenCard>(4);
            __builder.AddComponentParameter(5, "class", "mb-2");
            __builder.AddAttribute(6, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(7, "h3");
                __builder2.AddContent(8, Loc["Certificados de Campus Virtual"]);
                __builder2.AddContent(9, " ");
                __builder2.OpenComponent<RadzenLink>(10);
                __builder2.AddComponentParameter(11, "Icon", "link");
                // Icon-only link with no text, placed after the heading's localized title.
                __builder2.AddComponentParameter(12, "Path", "pdi/estadisticas");
                __builder2.AddComponentParameter(13, "class", "ml-2");
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(14, "\r\n            ");
                __builder2.OpenComponent<RadzenDataGrid<EstadisticasCertificadosCursosDTO>>(15);
                // Receives null before loading finishes, and also when no UID was available.
                __builder2.AddComponentParameter(16, "Data", RuntimeHelpers.TypeCheck<IEnumerable<EstadisticasCertificadosCursosDTO>>(datos));
                __builder2.AddComponentParameter(17, "AllowPaging", RuntimeHelpers.TypeCheck(true));
                // Five rows per page: with 12 courses the pager gives three pages of 5, 5 and 2
                // rows.
                __builder2.AddComponentParameter(18, "PageSize", RuntimeHelpers.TypeCheck(5));
                __builder2.AddComponentParameter(19, "AllowFiltering", RuntimeHelpers.TypeCheck(false));
                __builder2.AddComponentParameter(20, "FilterMode", RuntimeHelpers.TypeCheck(FilterMode.Advanced));
                __builder2.AddComponentParameter(21, "FilterCaseSensitivity", RuntimeHelpers.TypeCheck(FilterCaseSensitivity.CaseInsensitive));
                __builder2.AddComponentParameter(22, "AllowSorting", RuntimeHelpers.TypeCheck(true));
                __builder2.AddComponentParameter(23, "AllowMultiColumnSorting", RuntimeHelpers.TypeCheck(true));
                // Rendered by the grid when it has no rows to show, with a localized message.
                __builder2.AddAttribute(24, "EmptyTemplate", (RenderFragment)((__builder3) => {
                    __builder3.OpenElement(25, "p");
                    __builder3.AddAttribute(26, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
                    __builder3.AddContent(27, Loc["No hay datos para mostrar."]);
                    __builder3.CloseElement();
                }));
                __builder2.AddAttribute(28, "Columns", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<RadzenDataGridColumn<EstadisticasCertificadosCursosDTO>>(29);
                    // Property names are strings matched against EstadisticasCertificadosCursosDTO
                    // fields. They are not checked at compile time, so they must follow any rename
                    // of the DTO fields.
                    __builder3.AddComponentParameter(30, "Property", "shortname");
                    __builder3.AddComponentParameter(31, "Title", RuntimeHelpers.TypeCheck<string>(Loc["Curso"]));
                    __builder3.AddComponentParameter(32, "Filterable", RuntimeHelpers.TypeCheck(true));
                    __builder3.AddComponentParameter(33, "Sortable", RuntimeHelpers.TypeCheck(true));
                    // Column widths add up to 100%: 70% for the course and 10% for each of the
                    // three certificate columns.
                    __builder3.AddComponentParameter(34, "Width", "70%");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(35, "\r\n                    ");
                    __builder3.OpenComponent<RadzenDataGridColumn<EstadisticasCertificadosCursosDTO>>(36);
                    // Property still drives sorting on this field, even though the cell itself is
                    // drawn by the Template below.
                    __builder3.AddComponentParameter(37, "Property", "certificadoN0");
                    __builder3.AddComponentParameter(38, "Title", RuntimeHelpers.TypeCheck<string>(Loc["C. Uso"]));
                    __builder3.AddComponentParameter(39, "Filterable", RuntimeHelpers.TypeCheck(false));
                    __builder3.AddComponentParameter(40, "Sortable", RuntimeHelpers.TypeCheck(true));
                    __builder3.AddComponentParameter(41, "TextAlign", RuntimeHelpers.TypeCheck(TextAlign.Center));
                    __builder3.AddComponentParameter(42, "Width", "10%");
                    __builder3.AddAttribute(43, "Template", (RenderFragment<EstadisticasCertificadosCursosDTO>)((context) => (__builder4) => {
                        __builder4.OpenComponent<TALDALIOCertifica>(44);
                        __builder4.AddComponentParameter(45, "Value", RuntimeHelpers.TypeCheck(context.certificadoN0));
                        // ValueTemporal is the negation of the Definitivo flag. certificadoN0 true
                        // with certificadoN0Definitivo false passes Value true and ValueTemporal
                        // true; once Definitivo is true, ValueTemporal becomes false.
                        __builder4.AddComponentParameter(46, "ValueTemporal", RuntimeHelpers.TypeCheck(!context.certificadoN0Definitivo));
                        __builder4.AddComponentParameter(47, "Texto", RuntimeHelpers.TypeCheck<string>(Loc["Certificado de Uso"]));
                        // Each level has its own colour: Bronce for the use certificate, Silver
                        // for level 1 and Gold for level 2. The other two columns repeat this
                        // template and change only the field pair, the localized text and the
                        // colour.
                        __builder4.AddComponentParameter(48, "Color", RuntimeHelpers.TypeCheck(TALDALIOCertifica.CertColor.Bronce));
                        __builder4.AddComponentParameter(49, "Height", RuntimeHelpers.TypeCheck(50));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(50, "\r\n                    ");
                    __builder3.OpenComponent<RadzenDataGridColumn<EstadisticasCertificadosCursosDTO>>(51);
                    __builder3.AddComponentParameter(52, "Property", "certificadoN1");
                    __builder3.AddComponentParameter(53, "Title", RuntimeHelpers.TypeCheck<string>(Loc["C. N1"]));
                    __builder3.AddComponentParameter(54, "Filterable", RuntimeHelpers.TypeCheck(false));
                    __builder3.AddComponentParameter(55, "Sortable", RuntimeHelpers.TypeCheck(true));
                    __builder3.AddComponentParameter(56, "TextAlign", RuntimeHelpers.TypeCheck(TextAlign.Center));
                    __builder3.AddComponentParameter(57, "Width", "10%");
                    __builder3.AddAttribute(58, "Template", (RenderFragment<EstadisticasCertificadosCursosDTO>)((context) => (__builder4) => {
                        __builder4.OpenComponent<TALDALIOCertifica>(59);
                        __builder4.AddComponentParameter(60, "Value", RuntimeHelpers.TypeCheck(context.certificadoN1));
                        __builder4.AddComponentParameter(61, "ValueTemporal", RuntimeHelpers.TypeCheck(!context.certificadoN1Definitivo));
                        __builder4.AddComponentParameter(62, "Texto", RuntimeHelpers.TypeCheck<string>(Loc["Certificado de Nivel 1"]));
                        __builder4.AddComponentParameter(63, "Color", RuntimeHelpers.TypeCheck(TALDALIOCertifica.CertColor.Silver));
                        __builder4.AddComponentParameter(64, "Height", RuntimeHelpers.TypeCheck(50));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(65, "\r\n                    ");
                    __builder3.OpenComponent<RadzenDataGridColumn<EstadisticasCertificadosCursosDTO>>(66);
                    __builder3.AddComponentParameter(67, "Property", "certificadoN2");
                    __builder3.AddComponentParameter(68, "Title", RuntimeHelpers.TypeCheck<string>(Loc["C. N2"]));
                    __builder3.AddComponentParameter(69, "Filterable", RuntimeHelpers.TypeCheck(false));
                    __builder3.AddComponentParameter(70, "Sortable", RuntimeHelpers.TypeCheck(true));
                    __builder3.AddComponentParameter(71, "TextAlign", RuntimeHelpers.TypeCheck(TextAlign.Center));
                    __builder3.AddComponentParameter(72, "Width", "10%");
                    __builder3.AddAttribute(73, "Template", (RenderFragment<EstadisticasCertificadosCursosDTO>)((context) => (__builder4) => {
                        __builder4.OpenComponent<TALDALIOCertifica>(74);
                        __builder4.AddComponentParameter(75, "Value", RuntimeHelpers.TypeCheck(context.certificadoN2));
                        __builder4.AddComponentParameter(76, "ValueTemporal", RuntimeHelpers.TypeCheck(!context.certificadoN2Definitivo));
                        __builder4.AddComponentParameter(77, "Texto", RuntimeHelpers.TypeCheck<string>(Loc["Certificado de Nivel 2"]));
                        __builder4.AddComponentParameter(78, "Color", RuntimeHelpers.TypeCheck(TALDALIOCertifica.CertColor.Gold));
                        __builder4.AddComponentParameter(79, "Height", RuntimeHelpers.TypeCheck(50));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
