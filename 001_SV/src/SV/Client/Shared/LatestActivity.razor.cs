/*
 * Shows a row of linked cards, one per entry of the dictionary returned by
 * StateContainerService.GetActivity. Each key becomes the card's link target and each value
 * becomes its heading. Initialization starts the load without awaiting it, so the first render
 * finds no data and draws nothing. The load calls StateHasChanged once the dictionary is stored,
 * so the cards appear on the next render.
 */
using SV.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared
{
    public partial class LatestActivity : ComponentBase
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
        /// Null until the load completes; keys are used as hrefs and values as displayed text.
        /// </summary>
        private Dictionary<string,string>? datos = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null dictionary (not yet loaded) and an empty one both render nothing at all, not
            // even the outer row div.
            if (datos == null || datos.Count == 0) return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");

            // The sequence numbers inside the loop are the same on every pass, so the diff matches
            // cards by their order in the dictionary.
            foreach (var activity in datos)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-12 col-lg-6 col-xl-3");

                builder.OpenElement(4, "a");
                builder.AddAttribute(5, "href", activity.Key);
                builder.AddAttribute(6, "style", "text-decoration:none;");

                builder.OpenComponent<RadzenCard>(7);
                builder.AddComponentParameter(8, "class", "mt-3 bg-info text-white p-1 p-xl-3");
                builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenElement(10, "div");
                    card.AddAttribute(11, "class", "d-flex justify-content-start");

                    card.OpenElement(12, "div");
                    card.OpenComponent<RadzenIcon>(13);
                    card.AddComponentParameter(14, "Icon", "book");
                    card.AddComponentParameter(15, "Style", "font-size: 72px;");
                    card.CloseComponent();
                    card.CloseElement();

                    card.AddMarkupContent(16, "\n");

                    card.OpenElement(17, "div");
                    card.OpenElement(18, "h3");
                    card.AddContent(19, activity.Value);
                    card.CloseElement();
                    card.CloseElement();

                    card.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The call is not awaited, so OnInitializedAsync returns and the first render runs
            // with datos still null.
            CargarDatos();
        }

        private async void CargarDatos()
        {
            // The data arrives after the lifecycle method has already returned, so StateHasChanged
            // is what triggers the render that shows it.
            datos = await currentState.GetActivity();
            this.StateHasChanged();
        }
    };

}
