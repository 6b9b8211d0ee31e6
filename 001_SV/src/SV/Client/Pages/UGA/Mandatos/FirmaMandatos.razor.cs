/*
 * Lets a user start the signing of pending mandates from a button. A click marks the action as
 * started, which turns the button busy, and asks for confirmation in a Radzen dialog. Only a
 * confirmed dialog calls FirmaMandatosAsync on ProcesosUGAHttpService. Progress and outcome are
 * written to the TALDALIOEventConsole that the render tree captures into resultConsole, so that
 * console must have rendered before the handler logs. The busy flag is cleared when the handler
 * ends, whether the user confirmed or cancelled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using SV.Client.Services;
using Radzen;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;

namespace SV.Client.Pages.UGA.Mandatos
{
    public class FirmaMandatos : ComponentBase
    {
        /// <summary>
        /// Filled by the component reference capture in the right-hand column, and stays null until
        /// that column has rendered once.
        /// </summary>
        TALDALIOEventConsole resultConsole;
        /// <summary>
        /// Bound to the button's IsBusy. It is true from the moment of the click until the handler
        /// returns, including while the confirmation dialog is open.
        /// </summary>
        bool accionIniciada = false;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Radzen.Blazor.RadzenCard>(0);
            __builder.AddComponentParameter(1, "class", "mt-3");
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIORow>(3);
                __builder2.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIOColumn>(5);
                    // The card has two columns of size 6: the heading, the explanation and the
                    // button on the left, and the event console on the right.
                    __builder3.AddComponentParameter(6, "Size", 6);
                    __builder3.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::Radzen.Blazor.RadzenHeading>(8);
                        __builder4.AddComponentParameter(9, "Size", "H3");
                        __builder4.AddComponentParameter(10, "Text", (string)Loc["Firma de mandatos"]);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(11, "\r\n            ");
                        __builder4.OpenElement(12, "div");
                        __builder4.AddAttribute(13, "class", "alert alert-info");
                        // The localized text is cast to MarkupString so its <b> tag renders as
                        // HTML instead of being escaped.
                        __builder4.AddContent(14, (Microsoft.AspNetCore.Components.MarkupString)Loc["Pulsando el botón llama al servicio de <b>Firma de mandatos</b>"].ToString());
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(15, "\r\n            ");
                        __builder4.OpenElement(16, "div");
                        __builder4.AddAttribute(17, "class", "d-flex justify-content-end");
                        __builder4.OpenComponent<global::Radzen.Blazor.RadzenButton>(18);
                        // Binding through EventCallback makes Blazor re-render the component when
                        // the handler first awaits and again when it completes, which lets the
                        // busy state appear and then disappear.
                        __builder4.AddComponentParameter(19, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, clickFirmaMandatos)));
                        __builder4.AddComponentParameter(20, "Text", (string)Loc["Firmar mandatos"]);
                        __builder4.AddComponentParameter(21, "ButtonStyle", ButtonStyle.Primary);
                        __builder4.AddComponentParameter(22, "IsBusy", accionIniciada);
                        // While busy, the button shows this localized text in place of its normal
                        // label.
                        __builder4.AddComponentParameter(23, "BusyText", (string)Loc["Procesos UGA"]);
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(24, "\r\n        ");
                    __builder3.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIOColumn>(25);
                    __builder3.AddComponentParameter(26, "Size", 6);
                    __builder3.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIOEventConsole>(28);
                        // Fixed id and localized title for the console that receives this
                        // component's log lines.
                        __builder4.AddComponentParameter(29, "Id", "procesosuga_firmamandatos");
                        __builder4.AddComponentParameter(30, "Title", (string)Loc["Procesado"]);
                        // Stores the rendered console instance so clickFirmaMandatos can log to
                        // it.
                        __builder4.AddComponentReferenceCapture(31, (__value) => {
          resultConsole = (TALDALIOEventConsole)__value;
}
                        );
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        [Inject] private DialogService dialogService { get; set; } = default!;
        [Inject] private NotificationService notificationService { get; set; } = default!;
        [Inject] private ProcesosUGAHttpService service { get; set; } = default!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = default!;

        private async Task clickFirmaMandatos()
        {
             // Set first so the button shows its busy state both while the dialog is open and
             // while the call runs.
             accionIniciada = true;
            // The awaited result is the value the pressed button hands to ds.Close: true for
            // Firmar, false for Cancelar.
            dynamic confirma = await dialogService.OpenAsync("Firma de Mandatos", ds => (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(32, "div");
                __builder2.AddAttribute(33, "class", "m-3");
                __builder2.OpenElement(34, "p");
                __builder2.AddAttribute(35, "class", "mb-4");
                __builder2.AddContent(36, Loc["Vas procecer a la firma de los mandatos pendientes, ¿deseas continuar?"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(37, "\r\n                ");
                __builder2.OpenElement(38, "div");
                __builder2.AddAttribute(39, "class", "row");
                __builder2.OpenElement(40, "div");
                __builder2.AddAttribute(41, "class", "col");
                __builder2.OpenComponent<global::Radzen.Blazor.RadzenButton>(42);
                __builder2.AddComponentParameter(43, "Text", (string)Loc["Firmar"]);
                __builder2.AddComponentParameter(44, "Click", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ds.Close(true)));
                __builder2.AddComponentParameter(45, "Class", "mr-1");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(46, "\r\n                        ");
                __builder2.OpenComponent<global::Radzen.Blazor.RadzenButton>(47);
                __builder2.AddComponentParameter(48, "Text", (string)Loc["Cancelar"]);
                __builder2.AddComponentParameter(49, "Click", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ds.Close(false)));
                __builder2.AddComponentParameter(50, "ButtonStyle", ButtonStyle.Light);
                __builder2.AddComponentParameter(51, "Class", "mr-1");
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(52, "\r\n");
            }
            ));
            // A null result counts as cancel. Only true goes on to the service call; false skips
            // straight to clearing the busy flag.
            if ((bool)(confirma ?? false))
            {
                // The start message is logged before the service call, so the user sees the run
                // begin even if the call takes a while.
                resultConsole.Log("Lanzando firma de mandatos ...");
                ServiceResult<bool> result = await service.FirmaMandatosAsync();
                // Success needs a non-null result, Ok true and Data true. For example, Ok true
                // with Data false still logs the error line, as does any failed call.
                if (result != null && result.Ok == true && result.Data)
                {
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.success, Loc["Firma de mandatos completada correctamente."]);
                }
                else
                {
                    resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.danger, Loc["ERROR al firmar mandatos."]);
                }
            }
            // Runs after both the confirmed and the cancelled path, so the button returns to its
            // normal state on the final render.
            accionIniciada=false;
        }
    }
}
