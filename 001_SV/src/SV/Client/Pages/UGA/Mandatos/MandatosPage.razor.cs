/*
 * Page at /uga/mandatos, open only to users in the "uga" role, that shows a localized "Mandatos"
 * heading above the FirmaMandatos component, which does the actual work.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace SV.Client.Pages.UGA.Mandatos
{
    [Authorize(Roles = "uga")]
    [Route("/uga/mandatos")]
    public class MandatosPage : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "h2");
            __builder.AddContent(1, Loc["Mandatos"]);
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n\r\n");
            // No parameters are passed; FirmaMandatos gets its services by injection.
            __builder.OpenComponent<global::SV.Client.Pages.UGA.Mandatos.FirmaMandatos>(3);
            __builder.CloseComponent();
        }
        [Inject] private IStringLocalizer<App> Loc { get; set; } = default!;
    }
}
