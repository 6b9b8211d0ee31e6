/*
 * A Blazor page component, built by hand with RenderTreeBuilder, that starts the mandate-signing
 * process on the server and reports the outcome. It renders a card with two columns: a heading, an
 * info note and a trigger button on one side, and an event console on the other. Clicking the
 * button opens a Radzen confirmation dialog. Only a confirmed dialog leads to the
 * ProcesosUGAHttpService call, and the result is written to the captured console. The
 * accionIniciada field ties the handler to the button's busy state.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.Common;

namespace SV.Client.Pages.Administrador.ProcesosUGA
{
    public class FirmaMandatos : ComponentBase
    {
        [Inject]
        DialogService dialogService { get; set; }
        [Inject]
        NotificationService notificationService { get; set; }
        [Inject]
        ProcesosUGAHttpService service { get; set; }
        [Inject]
        IStringLocalizer<Client.App> Loc { get; set; }

        /// <summary>
        /// Set to true for the whole click handler, including while the dialog is open, and read
        /// into the button's IsBusy on each render.
        /// </summary>
        private bool accionIniciada;

        /// <summary>
        /// Stays null until the reference capture in BuildRenderTree runs on the first render.
        /// </summary>
        TALDALIOEventConsole resultConsole;

        /// <summary>
        /// Sequence numbers are fixed literals, so the renderer's diff matches each frame to the
        /// same source position across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // firma mandatos
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", "mt-3");
            builder.AddAttribute(2, "ChildContent", new RenderFragment(card =>
            {
                card.OpenComponent<TALDALIORow>(3);
                card.AddAttribute(4, "ChildContent", new RenderFragment(row =>
                {
                    row.OpenComponent<TALDALIOColumn>(5);
                    // Each column takes size 6, so the controls and the console sit side by side.
                    row.AddAttribute(6, "Size", (int?)6);
                    row.AddAttribute(7, "ChildContent", new RenderFragment(column =>
                    {
                        column.OpenComponent<RadzenHeading>(8);
                        column.AddAttribute(9, "Size", "H3");
                        column.AddAttribute(10, "Text", Loc["Firma de mandatos"].Value);
                        column.CloseComponent();

                        column.OpenElement(11, "div");
                        column.AddAttribute(12, "class", "alert alert-info");
                        // Casting to MarkupString inserts the localized text as raw HTML, which
                        // lets the <b> tag render and means the translation is not encoded.
                        column.AddContent(13, (MarkupString)Loc["Pulsando el botón llama al servicio de <b>Firma de mandatos</b>"].ToString());
                        column.CloseElement();

                        column.OpenElement(14, "div");
                        column.AddAttribute(15, "class", "d-flex justify-content-end");
                        column.OpenComponent<RadzenButton>(16);
                        // Passing this as the receiver routes the event through ComponentBase,
                        // which re-renders after the handler's first await and again when it
                        // finishes. That is how the busy state appears and then clears.
                        column.AddAttribute(17, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, clickFirmaMandatos));
                        column.AddAttribute(18, "Text", Loc["Firmar mandatos"].Value);
                        column.AddAttribute(19, "ButtonStyle", ButtonStyle.Primary);
                        column.AddAttribute(20, "IsBusy", accionIniciada);
                        column.AddAttribute(21, "BusyText", Loc["Procesos UGA"].Value);
                        column.CloseComponent();
                        column.CloseElement();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<TALDALIOColumn>(22);
                    row.AddAttribute(23, "Size", (int?)6);
                    row.AddAttribute(24, "ChildContent", new RenderFragment(column =>
                    {
                        column.OpenComponent<TALDALIOEventConsole>(25);
                        column.AddAttribute(26, "Id", "procesosuga_firmamandatos");
                        column.AddAttribute(27, "Title", Loc["Procesado"].Value);
                        // Stores the console instance so the click handler can log to it after
                        // rendering.
                        column.AddComponentReferenceCapture(28, reference => resultConsole = (TALDALIOEventConsole)reference);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        async Task clickFirmaMandatos()
        {
            accionIniciada = true;
            // Awaits until the dialog is closed and returns the value passed to ds.Close.
            object result = await dialogService.OpenAsync("Firma de Mandatos", ds => dialog =>
            {
                dialog.OpenElement(0, "div");

                dialog.OpenElement(1, "p");
                dialog.AddAttribute(2, "class", "mb-4");
                dialog.AddContent(3, Loc["Vas procecer a la firma de los mandatos pendientes, ¿deseas continuar?"].Value);
                dialog.CloseElement();

                dialog.OpenElement(4, "div");
                dialog.AddAttribute(5, "class", "row");
                dialog.OpenElement(6, "div");
                dialog.AddAttribute(7, "class", "col");

                dialog.OpenComponent<RadzenButton>(8);
                dialog.AddAttribute(9, "Text", Loc["Firmar"].Value);
                // Returning true here is the only way to reach the service call below.
                dialog.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                dialog.AddAttribute(11, "Class", "mr-1");
                dialog.CloseComponent();

                dialog.OpenComponent<RadzenButton>(12);
                dialog.AddAttribute(13, "Text", Loc["Cancelar"].Value);
                dialog.AddAttribute(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                dialog.AddAttribute(15, "ButtonStyle", ButtonStyle.Secondary);
                dialog.AddAttribute(16, "Class", "mr-1");
                dialog.CloseComponent();

                dialog.CloseElement();
                dialog.CloseElement();

                dialog.CloseElement();
            });

            // Anything other than a boxed true, such as false from Cancelar, skips the service
            // call entirely.
            if (result is bool confirmado && confirmado)
            {
                resultConsole.Log("Lanzando firma de mandatos ...");
                var firma = await service.FirmaMandatosAsync();
                // Success needs all three: a response object, a true Ok flag, and a true Data
                // payload. For example, Ok true with Data false still logs the error line.
                if (firma != null && firma.Ok && firma.Data)
                {
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, Loc["Firma de mandatos completada correctamente."]);
                }
                else
                {
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, Loc["ERROR al firmar mandatos."]);
                }
            }
            // Runs after both the cancelled and the completed paths, so the button leaves its busy
            // state on the final re-render.
            accionIniciada = false;
        }
    }
}
