/*
 * Renders a card with two columns: an action panel with a button that starts mandate signing, and
 * an event console that shows the outcome. The button handler sets a busy flag and opens a
 * confirmation dialog whose body comes from ContenidoConfirmacion. Only when that dialog closes
 * with true does it call FirmaMandatosAsync on the service. Progress and results go to the console
 * instance captured during rendering, so the handler depends on the card having rendered first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;

namespace SV.Client.Pages.UGA.ProcesosUGA;
public class FirmaMandatos : ComponentBase
{
    [Inject] DialogService dialogService { get; set; } = null!;
    [Inject] NotificationService notificationService { get; set; } = null!;
    [Inject] ProcesosUGAHttpService service { get; set; } = null!;
    [Inject] IStringLocalizer<App> Loc { get; set; } = null!;

    /// <summary>
    /// Set by the reference capture in RenderConsola; it stays null until the console has rendered
    /// once.
    /// </summary>
    private TALDALIOEventConsole resultConsole = null!;
    /// <summary>
    /// True while clickFirmaMandatos runs, including while the dialog is open; it is passed to the
    /// button's IsBusy.
    /// </summary>
    private bool accionIniciada = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenCard>(0);
        builder.AddComponentParameter(1, "class", "mt-3");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<TALDALIORow>(3);
            cardBuilder.AddComponentParameter(4, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<TALDALIOColumn>(5);
                rowBuilder.AddComponentParameter(6, "Size", (int?)6);
                rowBuilder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderAccion);
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<TALDALIOColumn>(8);
                rowBuilder.AddComponentParameter(9, "Size", (int?)6);
                rowBuilder.AddComponentParameter(10, "ChildContent", (RenderFragment)RenderConsola);
                rowBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAccion(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenHeading>(0);
        builder.AddComponentParameter(1, "Size", "H3");
        builder.AddComponentParameter(2, "Text", Loc["Firma de mandatos"].Value);
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "alert alert-info");
        // MarkupString makes the localized text render as HTML, so the b tags show as bold text
        // instead of appearing literally.
        builder.AddContent(5, new MarkupString(Loc["Pulsando el botón llama al servicio de <b>Firma de mandatos</b>"].Value));
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex justify-content-end");
        builder.OpenComponent<RadzenButton>(8);
        // The callback is created with this component as its receiver, so Blazor rerenders this
        // component around the async handler and the IsBusy value is refreshed.
        builder.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickFirmaMandatos));
        builder.AddComponentParameter(10, "Text", Loc["Firmar mandatos"].Value);
        builder.AddComponentParameter(11, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(12, "IsBusy", accionIniciada);
        builder.AddComponentParameter(13, "BusyText", Loc["Procesos UGA"].Value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderConsola(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TALDALIOEventConsole>(0);
        builder.AddComponentParameter(1, "Id", "procesosuga_firmamandatos");
        builder.AddComponentParameter(2, "Title", Loc["Procesado"].Value);
        // Runs after render and stores the console instance that the click handler writes its
        // messages to.
        builder.AddComponentReferenceCapture(3, value => resultConsole = (TALDALIOEventConsole)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the dialog body. Each button closes dialog ds with a bool that becomes the result
    /// awaited in clickFirmaMandatos: true for Firmar and false for Cancelar.
    /// </summary>
    private RenderFragment ContenidoConfirmacion(DialogService ds) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "p");
        builder.AddAttribute(2, "class", "mb-4");
        builder.AddContent(3, Loc["Vas procecer a la firma de los mandatos pendientes, ¿deseas continuar?"].Value);
        builder.CloseElement();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col");

        builder.OpenComponent<RadzenButton>(8);
        builder.AddComponentParameter(9, "Text", Loc["Firmar"].Value);
        builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
        builder.AddComponentParameter(11, "Class", "mr-1");
        builder.CloseComponent();

        builder.OpenComponent<RadzenButton>(12);
        builder.AddComponentParameter(13, "Text", Loc["Cancelar"].Value);
        builder.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
        builder.AddComponentParameter(15, "ButtonStyle", ButtonStyle.Secondary);
        builder.AddComponentParameter(16, "Class", "mr-1");
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    private async Task clickFirmaMandatos() {
        accionIniciada = true;
        // The dynamic variable holds whatever the dialog closes with. The `is true` check accepts
        // only a boolean true, so Cancelar's false or any other close result skips the service
        // call.
        dynamic confirma = await dialogService.OpenAsync("Firma de Mandatos", ds => ContenidoConfirmacion(ds));
        if (confirma is true) {
            resultConsole.Log("Lanzando firma de mandatos ...");
            var result = await service.FirmaMandatosAsync();
            // Success needs a non-null result with both Ok and Data true. A reply with Ok true but
            // Data false still logs the error message.
            if (result != null && result.Ok && result.Data) {
                resultConsole?.Log( TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, Loc["Firma de mandatos completada correctamente."]);
            }
            else {
                resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, Loc["ERROR al firmar mandatos."]);
            }
        }
        // Cleared on both the confirmed and the cancelled paths, so the button leaves its busy
        // state.
        accionIniciada = false;

    }
}
