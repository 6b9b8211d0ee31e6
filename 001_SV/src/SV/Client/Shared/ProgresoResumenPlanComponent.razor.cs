/*
 * Renders a collapsible card summarising a plan's credit progress: a table row per credit type, an
 * arc gauge with one ring per type plus an outer total ring, and a colour legend. BuildRenderTree
 * builds the card and panel, and hands the table to RenderTabla and the gauge scales to
 * RenderEscalas. All of them read the Plan parameter and share the Colores lookup, with any type
 * name not found there falling back to ColorPorDefecto. Nothing is rendered while Plan is null,
 * and the radioMax field written by RenderEscalas keeps its value between renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.Client.Services;

namespace SV.Client.Shared
{
    [Authorize(Roles = "pdi,alumno")]
    public class ProgresoResumenPlanComponent : ComponentBase
    {
        /// <summary>
        /// Outer radius for the total ring; it starts at 1.25 and RenderEscalas only ever raises
        /// it, to one 0.25 step past the largest type ring, and it is not reset between renders.
        /// </summary>
        double radioMax = 1.25;

        [Parameter]
        public ProgresoResumenPlanDTO Plan { get; set; }
        [Inject] private NotificationService notificationService { get; set; } = null;
        [Inject] private StateContainerService currentState { get; set; } = null;
        [Inject] private WeldaFenHttpService service { get; set; } = null;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;
        private string[] colores = new string[]{"rgb(40, 180, 99)",
                            "rgb(249, 32, 99)",
                            "rgb(203, 255, 0)",
                            "rgb(203, 255, 0)",
                            "rgb(0, 253, 234)",
                            "rgb(203, 255, 0)",
                            "rgb(249, 32, 99)",
        };

        /// <summary>
        /// Keys must match tipo.Descripcion exactly, case included; the "TOTAL" key is read with
        /// the indexer for the legend and the total ring, so removing it would throw.
        /// </summary>
        Dictionary<string, string> Colores = new Dictionary<string, string>{
                    {"TRONCAL", "rgb(192, 57, 43)"},
                    {"OPTATIVA", "rgb(58, 201, 192)"},
                    {"TRABAJO FIN DE MASTER", "rgb(220, 118, 51)"},
                    {"LIBRE CONFIGURACION","rgb(93, 173, 226)"},
                    {"OBLIGATORIA","rgb(165, 105, 189)"},
            {"TOTAL", "rgb(88, 214, 141)"},
                    {"PROYECTO FIN DE CARRERA","rgb(222, 38, 84)"},
                    {"PRACTICAS EXTERNAS","rgb(115, 189, 226)"},
                    {"TRABAJO FIN DE GRADO","rgb(247, 199, 64)"},
                    {"FORMACION BASICA","rgb(219, 44, 88)"}
                    };

        private const string ColorPorDefecto = "rgb(52, 73, 94)";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no plan the component renders nothing at all, so the child render methods can
            // assume Plan is set.
            if (Plan == null)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-12 col-lg-6");
            builder.OpenComponent<RadzenCard>(2);
            builder.AddComponentParameter(3, "class", "mb-2 mt-2 p-0");
            // The sequence numbers are fixed constants per call site because Blazor's diff uses
            // them to match frames between renders; computing them would break that matching.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenPanel>(5);
                card.AddComponentParameter(6, "AllowCollapse", true);
                // The panel starts collapsed, so the table is hidden until the user expands it.
                card.AddComponentParameter(7, "Collapsed", true);
                card.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenElement(9, "h4");
                    header.AddAttribute(10, "class", "m-0 d-flex align-items-center fs-6 fw-bold");
                    header.AddContent(11, ((BaseDTO)Plan).Descripcion);
                    header.CloseElement();
                }));
                card.AddAttribute(12, "ChildContent", (RenderFragment)RenderTabla);
                card.CloseComponent();

                // The gauge and legend are siblings of the panel inside the card, so they stay
                // visible while the panel is collapsed.
                card.OpenElement(35, "div");
                card.AddAttribute(36, "class", "row");
                card.OpenElement(37, "div");
                card.AddAttribute(38, "class", "col-12 col-lg-6");
                card.OpenComponent<RadzenArcGauge>(39);
                card.AddComponentParameter(40, "style", "width: 100%; height: 100%; min-height:300px; margin-top: 0px; margin-bottom: -110px;");
                card.AddAttribute(41, "ChildContent", (RenderFragment)RenderEscalas);
                card.CloseComponent();
                card.CloseElement();

                card.OpenElement(59, "div");
                card.AddAttribute(60, "class", "col-12 col-lg-6 m-2");
                if (Plan != null && Plan.Tipos.Count > 0)
                {
                    // The legend lists the types in Plan.Tipos order, skipping the one named
                    // exactly "Total", with the same colour choice as the gauge rings so legend
                    // and rings line up.
                    foreach (var tipo in Plan.Tipos.Where(t => t.Descripcion != "Total"))
                    {
                        // A type missing from Colores, say "PRACTICUM", gets ColorPorDefecto here
                        // and in RenderEscalas alike.
                        if (!Colores.TryGetValue(tipo.Descripcion, out var color)) color = ColorPorDefecto;
                        card.OpenElement(61, "div");
                        card.OpenElement(62, "span");
                        card.AddAttribute(63, "style", "width: 20px;height: 20px; background-color:" + color + ";display: inline-block;");
                        card.CloseElement();
                        card.AddContent(64, " ");
                        card.AddContent(65, tipo.Descripcion);
                        card.CloseElement();
                    }
                }
                // The TOTAL legend entry is appended even when Tipos is empty, matching the total
                // ring that RenderEscalas draws.
                card.OpenElement(66, "div");
                card.OpenElement(67, "span");
                card.AddAttribute(68, "style", "width: 20px;height: 20px; background-color:" + Colores["TOTAL"] + ";display: inline-block;");
                card.CloseElement();
                card.AddContent(69, " TOTAL");
                card.CloseElement();
                card.CloseElement();
                card.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one row per entry in Plan.Tipos, including any "Total" entry. Totales is
        /// Conseguidos plus Pendientes and does not involve Requeridos, e.g. 120 earned and 30
        /// pending give 150 whatever the required figure is.
        /// </summary>
        private void RenderTabla(RenderTreeBuilder tabla)
        {
            tabla.OpenElement(13, "div");
            tabla.AddAttribute(14, "class", "table-responsive");
            tabla.OpenElement(15, "table");
            tabla.AddAttribute(16, "class", "table table-sm");
            // The header labels are literal strings and are not passed through Loc.
            tabla.AddMarkupContent(17, "<thead><tr><th>Tipo</th><th>Conseguidos</th><th>Pendientes</th><th>Requeridos</th><th>Totales</th></tr></thead>");
            tabla.OpenElement(18, "tbody");
            foreach (var tipo in Plan.Tipos)
            {
                tabla.OpenElement(19, "tr");
                tabla.OpenElement(20, "td");
                tabla.AddContent(21, tipo.Descripcion);
                tabla.CloseElement();
                tabla.OpenElement(23, "td");
                tabla.AddContent(24, tipo.CreditosConseguidos);
                tabla.CloseElement();
                tabla.OpenElement(26, "td");
                tabla.AddContent(27, tipo.CreditosPendientes);
                tabla.CloseElement();
                tabla.OpenElement(29, "td");
                tabla.AddContent(30, tipo.CreditosRequeridos);
                tabla.CloseElement();
                tabla.OpenElement(32, "td");
                tabla.AddContent(33, tipo.CreditosConseguidos + tipo.CreditosPendientes);
                tabla.CloseElement();
                tabla.CloseElement();
            }
            tabla.CloseElement();
            tabla.CloseElement();
            tabla.CloseElement();
        }

        /// <summary>
        /// Adds one gauge scale per non-"Total" type, then one outer scale for the whole plan. A
        /// type's radius is 0.25 plus 0.25 times its index in Plan.Tipos, e.g. [TRONCAL, OPTATIVA,
        /// Total] gives 0.25 and 0.5 and leaves radioMax at 1.25, while a fifth type at index 4
        /// gets 1.25 and lifts radioMax to 1.5.
        /// </summary>
        private void RenderEscalas(RenderTreeBuilder gauge)
        {
            if (Plan == null || Plan.Tipos.Count <= 0)
                return;

            foreach (var item in Plan.Tipos.Where(t => t.Descripcion != "Total"))
            {
                // FindIndex matches on Descripcion, so duplicate names share the first index and
                // draw on the same radius, and a "Total" entry placed earlier still takes up an
                // index.
                double radio = 0.25 + Plan.Tipos.FindIndex(t => t.Descripcion == item.Descripcion) * 0.25;
                radioMax = Math.Max(radioMax, radio + 0.25);
                if (!Colores.TryGetValue(item.Descripcion, out var color)) color = ColorPorDefecto;

                gauge.OpenComponent<RadzenArcGaugeScale>(42);
                // Each ring's full arc is the required credits and its filled part the earned
                // credits.
                gauge.AddComponentParameter(43, "Max", (double)item.CreditosRequeridos);
                gauge.AddComponentParameter(44, "Radius", radio);
                // The lambda captures this iteration's item and color, which C# gives a fresh
                // variable on each foreach pass, so every ring keeps its own values.
                gauge.AddAttribute(45, "ChildContent", (RenderFragment)(escala =>
                {
                    escala.OpenComponent<RadzenArcGaugeScaleValue>(46);
                    escala.AddComponentParameter(47, "Value", (double)item.CreditosConseguidos);
                    escala.AddComponentParameter(48, "ShowValue", false);
                    escala.AddComponentParameter(49, "Fill", color);
                    escala.CloseComponent();
                }));
                gauge.CloseComponent();
            }

            gauge.OpenComponent<RadzenArcGaugeScale>(50);
            // The total ring uses the plan-level Conseguidos plus Pendientes, not a sum over the
            // types.
            gauge.AddComponentParameter(51, "Max", (double)(Plan.CreditosConseguidos + Plan.CreditosPendientes));
            // It is read after the loop, so it already reflects the largest ring from this render.
            gauge.AddComponentParameter(52, "Radius", radioMax);
            gauge.AddAttribute(53, "ChildContent", (RenderFragment)(escala =>
            {
                escala.OpenComponent<RadzenArcGaugeScaleValue>(54);
                escala.AddComponentParameter(55, "Value", (double)Plan.CreditosConseguidos);
                escala.AddComponentParameter(56, "ShowValue", false);
                escala.AddComponentParameter(57, "Fill", Colores["TOTAL"]);
                escala.CloseComponent();
            }));
            gauge.CloseComponent();
        }
    }
}
