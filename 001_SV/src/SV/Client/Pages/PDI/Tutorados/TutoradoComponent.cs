/*
 * Builds a two-tab Radzen view by hand: each tab takes its title from the localizer, and its body
 * is a child component given the same document type and number from the Tutorado parameter.
 * Tutorado must be set before rendering, because both child fragments read its fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using SV.Client.Shared;
using SV.Client.Shared.Alumno;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Client.Pages.PDI.Tutorados;

/// <summary>
/// A tutee seen through the tutor's account: the grades per academic year and the progress
/// summary of each plan. Both children read the tutee through the professor service, because
/// they are given the tutee's document.
/// </summary>
public class TutoradoComponent : ComponentBase
{
    [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

    [Parameter] public PersonaBaseDTO Tutorado { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenTabs>(0);
        // The tab items go in the Tabs attribute as a fragment, not as child content. Sequence
        // numbers are fixed literals so the renderer can match each frame across renders.
        builder.AddAttribute(1, "Tabs", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<RadzenTabsItem>(2);
            // .Value takes the localized text; a missing key yields the key itself.
            tabs.AddAttribute(3, "Text", Loc["Notas"].Value);
            tabs.AddAttribute(4, "ChildContent", (RenderFragment)(notas =>
            {
                notas.OpenComponent<NotasComponent>(5);
                notas.AddComponentParameter(6, "TipoDocumento", Tutorado.tipo_documento);
                notas.AddComponentParameter(7, "Documento", Tutorado.documento);
                notas.CloseComponent();
            }));
            tabs.CloseComponent();

            tabs.OpenComponent<RadzenTabsItem>(8);
            tabs.AddAttribute(9, "Text", Loc["Progreso académico"].Value);
            tabs.AddAttribute(10, "ChildContent", (RenderFragment)(progreso =>
            {
                progreso.OpenComponent<ProgresoResumenComponent>(11);
                // Same two values as the grades tab, so both tabs show the same person.
                progreso.AddComponentParameter(12, "TipoDocumento", Tutorado.tipo_documento);
                progreso.AddComponentParameter(13, "Documento", Tutorado.documento);
                progreso.CloseComponent();
            }));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
