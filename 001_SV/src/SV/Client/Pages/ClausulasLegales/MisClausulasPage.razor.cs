/*
 * Shows the signed-in user's applications with their legal clauses. On initialization CargarDatos
 * fetches the list from MisAplicacionesHttpService into datos, shows an error notification when
 * the call fails, and forces a render. The same method is also passed to the GAPListado as its
 * reload callback. The render tree holds a collapsible legend that explains the clause badges and
 * card border colors, followed by one card per application, each handing its clauses to
 * MisClausulasComponent. ToggleAceptada holds the per-clause accept or revoke call, and RowRender
 * holds the row styling for accepted clauses.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;

namespace SV.Client.Pages.ClausulasLegales
{
    /// <summary>
    /// Only authenticated users can reach the page.
    /// </summary>
    [Authorize]
    [Route("/misclausulaslegales")]
    public class MisClausulasPage : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The listing receives datos, an EventCallback that reruns CargarDatos, the localized
            // title, the heading size "H2" and a fragment that holds the legend panel and the
            // application cards.
            __Blazor.SV.Client.Pages.ClausulasLegales.MisClausulasPage.TypeInference.CreateGAPListado_0(__builder, 0, 1, datos, 2, Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => CargarDatos()), 3, (Loc["Mis Cláusulas legales"]), 4, "H2", 5, (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The legend panel can be collapsed and starts collapsed, so only its
                // right-aligned "Leyendas" header shows until the user expands it.
                __builder2.OpenComponent<global::Radzen.Blazor.RadzenPanel>(6);
                __builder2.AddComponentParameter(7, "AllowCollapse", true);
                __builder2.AddComponentParameter(8, "Collapsed", true);
                __builder2.AddAttribute(9, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(10, "div");
                    __builder3.AddAttribute(11, "class", "text-right w-100 mr-3");
                    __builder3.OpenElement(12, "b");
                    __builder3.AddContent(13, Loc["Leyendas"]);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(15, "div");
                    __builder3.AddAttribute(16, "class", "row");
                    __builder3.OpenElement(17, "div");
                    __builder3.AddAttribute(18, "class", "col-12 col-md-6");
                    __builder3.OpenElement(19, "div");
                    __builder3.AddAttribute(20, "class", "alert alert-info");
                    // In the left column each badge style is paired with its localized
                    // explanation: warning for mandatory, dark for not revocable.
                    __builder3.OpenComponent<global::Radzen.Blazor.RadzenBadge>(21);
                    __builder3.AddComponentParameter(22, "BadgeStyle", BadgeStyle.Warning);
                    __builder3.AddComponentParameter(23, "Text", (string)Loc["Obligatoria"]);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(24, "\r\n                            ");
                    __builder3.AddContent(25, Loc["Esta cláusula es obligatoria. El usuario debe aceptarla para poder usar la aplicación a la que está asociada."]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(26, "\r\n                        ");
                    __builder3.OpenElement(27, "div");
                    __builder3.AddAttribute(28, "class", "alert alert-info");
                    __builder3.OpenComponent<global::Radzen.Blazor.RadzenBadge>(29);
                    __builder3.AddComponentParameter(30, "BadgeStyle", BadgeStyle.Dark);
                    __builder3.AddComponentParameter(31, "Text", (string)Loc["No revocable"]);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(32, "\r\n                            ");
                    __builder3.AddContent(33, Loc["Esta cláusula no es revocable. Una vez que se pulse sobre el botón para aceptarla no se podrá revocar."]);
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(34, "\r\n                    ");
                    __builder3.OpenElement(35, "div");
                    __builder3.AddAttribute(36, "class", "col-12 col-md-6");
                    // In the right column the card's border color encodes the acceptance state:
                    // danger when mandatory clauses are still pending, warning when all mandatory
                    // ones are accepted but others are not, and success when every clause is
                    // accepted.
                    __builder3.OpenComponent<global::Radzen.Blazor.RadzenCard>(37);
                    __builder3.AddComponentParameter(38, "class", "mb-3 p-0 border-danger");
                    __builder3.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(40, Loc["Hay cláusualas oblitatorias pendientes de aceptar."]);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(41, "\r\n\r\n                        ");
                    __builder3.OpenComponent<global::Radzen.Blazor.RadzenCard>(42);
                    __builder3.AddComponentParameter(43, "class", "mb-3 p-0 border-warning");
                    __builder3.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(45, Loc["Todas las cláusulas obligatorias han sido aceptadas, pero quedan cláusulas sin aceptar."]);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(46, "\r\n\r\n                        ");
                    __builder3.OpenComponent<global::Radzen.Blazor.RadzenCard>(47);
                    __builder3.AddComponentParameter(48, "class", "mb-3 p-0 border-success");
                    __builder3.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(50, Loc["Todas las cláusulas han sido aceptadas."]);
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                // One card is rendered per application, and MisClausulasComponent receives the
                // whole MiAplicacionDTO with des1_aplicacion as its title.
                foreach (var aplicacion in datos)
                {
                __builder2.OpenComponent<global::Radzen.Blazor.RadzenCard>(51);
                __builder2.AddComponentParameter(52, "class", "mb-2");
                __builder2.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::SV.Client.Pages.ClausulasLegales.MisClausulasComponent>(54);
                    __builder3.AddComponentParameter(55, "Aplicacion", aplicacion);
                    __builder3.AddComponentParameter(56, "Title", aplicacion.des1_aplicacion);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                }
            }
            ));
        }
        [Inject] private NotificationService notificationService { get; set; } = default!;
        [Inject] private MisAplicacionesHttpService service { get; set; } = default!;
        [Inject] private TooltipService tooltipService { get; set; } = default!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = default!;
        /// <summary>
        /// Holds the current application list, which is null while a load is in progress or when
        /// the service returned no data.
        /// </summary>
        private List<MiAplicacionDTO>? datos;
        protected override async Task OnInitializedAsync()
        {
            // CargarDatos returns void, so it cannot be awaited here. Initialization finishes at
            // once and the page renders before the data arrives, which is why CargarDatos calls
            // StateHasChanged itself.
            CargarDatos();
        }

        /// <summary>
        /// Clearing datos first means that, until the service answers, the page holds no data
        /// rather than the previous list. This also applies when the listing's reload callback runs
        /// this method.
        /// </summary>
        private async void CargarDatos()
        {
            datos = null;
            ServiceResult<List<MiAplicacionDTO>> result = await service.GetAllAsync();
            // A null Data leaves datos null; otherwise ToList puts the data into a new list.
            datos = result.Data?.ToList();
            // The notification shows the service message as an error for 3000 ms, and any data
            // returned along with the failure is still kept in datos.
            if (result.Ok == false)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = result.Message, Duration = 3000 });
            }
            // Required because neither caller awaits this method, so no automatic render follows
            // the finished load.
            StateHasChanged();
        }

        /// <summary>
        /// Sends the accept request (value true) or the revoke request (value false) for one clause
        /// of an application and course. On failure it shows an error and sets clausula.aceptada
        /// back to !value. For example, a failed acceptance shows "ERROR: " plus the clause
        /// description plus " ACEPTADA" and leaves aceptada false. On success it only shows a
        /// success notification with the same description and action word.
        /// </summary>
        private async Task ToggleAceptada(bool value, int cod_aplicacion, int cod_curso, MiClausulaDTO clausula)
        {
            ServiceResult<bool> result = await service.ToggleClausulaAceptadaAsync(cod_aplicacion, cod_curso, clausula.cod_clausula, value);
            string accion = value ? "ACEPTADA" : "REVOCADA";
            if (result.Ok == false)
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR: " + clausula.des1_clausula + " " + accion, Duration = 3000 });
                clausula.aceptada = !value;
            }
            else
            {
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = clausula.des1_clausula + " " + accion, Duration = 3000 });
            }
        }

        /// <summary>
        /// Makes a grid row bold when its clause is accepted and normal weight otherwise, by adding
        /// an inline style attribute to the row. This reads args.Data, so it needs a non-null row
        /// item.
        /// </summary>
        void RowRender(RowRenderEventArgs<MiClausulaDTO> args)
        {
            args.Attributes.Add("style", "font-weight: " + (args.Data.aceptada ? "bold" : "normal") + ";");
        }
    }
}
