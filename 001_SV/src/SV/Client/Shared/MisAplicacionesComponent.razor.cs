/*
 * Lists the applications returned by MisAplicacionesHttpService.GetAllAsync as cards inside a
 * TALDALIORow. Each card has a title, an HTML summary and a button linking to /application/{id}.
 * Initialization starts the load without awaiting it. The load clears the list, stores the
 * result's Data when the call returns, and calls StateHasChanged so the cards render. While datos
 * is null the row renders empty.
 */
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared
{
    public partial class MisAplicacionesComponent : ComponentBase
    {
        [Inject]
        private StateContainerService currentState { get; set; } = null!;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;

        [Inject]
        private NotificationService notificationService { get; set; } = null!;
        [Inject]
        private MisAplicacionesHttpService service { get; set; } = null!;

        /// <summary>
        /// Null before the first load finishes, and also when the service result carries no Data.
        /// </summary>
        private List<MiAplicacionDTO>? datos = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TALDALIORow>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(row =>
            {
                // A null or empty list still renders the TALDALIORow, just without cards.
                if (datos == null || datos.Count == 0) return;

                for (int index = 0; index < datos.Count; index++)
                {
                    var app = datos[index];
                    // The first card always spans the full width, and the last card does too when
                    // the total count is even; the others pair up two per line from the md
                    // breakpoint. For example, with 4 items, indexes 0 and 3 are full width and 1
                    // and 2 are half width. With 3 items, only index 0 is full width, leaving 1
                    // and 2 as a pair.
                    bool fullWidth = index == 0 || (datos.Count == index + 1 && datos.Count % 2 == 0);

                    row.OpenElement(2, "div");
                    row.AddAttribute(3, "class", "col-12 " + (fullWidth ? "" : "col-md-6"));

                    row.OpenComponent<RadzenCard>(4);
                    row.AddComponentParameter(5, "class", "mt-3");
                    row.AddComponentParameter(6, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenElement(7, "h3");
                        card.AddContent(8, app.des1_aplicacion);
                        card.CloseElement();

                        card.AddMarkupContent(9, "\n");

                        card.OpenElement(10, "div");
                        card.AddAttribute(11, "style", "white-space:normal");
                        // Casting resumen to MarkupString inserts it as HTML instead of encoding
                        // it as text.
                        card.AddContent(12, (MarkupString)app.resumen);
                        card.CloseElement();

                        card.AddMarkupContent(13, "\n");

                        card.OpenElement(14, "div");
                        card.AddAttribute(15, "class", "d-flex justify-content-end");
                        card.OpenElement(16, "a");
                        card.AddAttribute(17, "href", "/application/" + app.id_aplicacion);
                        card.AddAttribute(18, "class", "btn btn-primary");
                        card.AddContent(19, Loc["Ir a aplicación"].Value);
                        card.CloseElement();
                        card.CloseElement();
                    }));
                    row.CloseComponent();

                    row.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            CargarDatos(true);
        }

        private async void CargarDatos(bool forceReload = false)
        {
            // Resetting to null means any render that happens before the response arrives shows an
            // empty row.
            datos = null;

            var result = await service.GetAllAsync();
            datos = result.Data?.ToList();

            // The method finishes after OnInitializedAsync has already returned, so without this
            // call the loaded list would not be drawn.
            StateHasChanged();
        }
    };
}
