/*
 * Renders a titled, bordered panel that lists logged messages newest first, with a button that
 * clears them. Messages persist in browser local storage under the component's Id, so the same Id
 * reloads the earlier list. Initialization sets an Id if none was given and loads the stored list.
 * Each Log call appends a message, saves the whole list and requests a re-render. Every render
 * after the first calls the JavaScript function "scrollToEnd" on the message container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOEventConsole : ComponentBase
    {
        [Parameter]
        public string Title { get; set; } = "Procesos";

        [Parameter]
        public string Id { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object>? Attributes { get; set; }

        private ElementReference? divEventConsole;
        private IList<Message> messages = new List<Message>();
        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

        class Message
        {
            public DateTime Date { get; set; }
            public string Text { get; set; }
            public TALDALIOEventConsoleServerity Severity { get; set; } = TALDALIOEventConsoleServerity.info;
        }

        public enum TALDALIOEventConsoleServerity
        {
            info = 0,
            warning = 1,
            danger = 2,
            success = 3,
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-4 p-4 border");
            // Splatted attributes are processed before the later style, so a caller's class
            // replaces the class above but a caller's style is overridden.
            builder.AddMultipleAttributes(2, Attributes);
            builder.AddAttribute(3, "style", "border-radius: 3px;");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex justify-content-between");
            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "style", "font-size: 1.3rem");
            builder.AddContent(8, this.Title);
            builder.CloseElement();
            builder.OpenComponent<RadzenButton>(9);
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearClick));
            builder.AddAttribute(11, "Text", "Limpiar");
            builder.AddAttribute(12, "ButtonStyle", ButtonStyle.Light);
            builder.AddAttribute(13, "Variant", Variant.Flat);
            builder.AddAttribute(14, "Size", ButtonSize.Small);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            // The element id comes from Id, so Id "abc" gives "event-console-abc".
            builder.AddAttribute(16, "id", "event-console-" + Id);
            builder.AddAttribute(17, "class", "border-top");
            builder.AddAttribute(18, "style", "min-height: 2rem; max-height: 20rem; overflow: auto;");
            builder.AddElementReferenceCapture(19, value => divEventConsole = value);
            if (this.messages != null && this.messages.Count > 0)
            {
                // Sorting here only changes display order, and the stored list stays in insertion
                // order.
                foreach (var item in messages.OrderByDescending(m => m.Date))
                {
                    builder.OpenElement(20, "div");
                    // The severity name becomes the alert class, so warning gives "alert
                    // alert-warning m-2 p-1".
                    builder.AddAttribute(21, "class", "alert alert-" + item.Severity + " m-2 p-1");
                    builder.AddAttribute(22, "style", "font-size: 0.75rem");
                    builder.OpenElement(23, "span");
                    builder.AddAttribute(24, "class", "text-dark font-weight-bold mr-2");
                    builder.AddContent(25, item.Date.Humanize());
                    builder.AddContent(26, ": ");
                    builder.CloseElement();
                    builder.OpenElement(27, "span");
                    // The text is inserted as HTML rather than escaped, so markup inside a message
                    // is rendered.
                    builder.AddContent(28, (MarkupString)item.Text);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Id keys both local storage and the element id, so a generated Id finds no earlier
            // messages.
            if (string.IsNullOrEmpty(this.Id)) this.Id = Guid.NewGuid().ToString();
            this.messages = await this.JSRuntime.GetFromLocalStorageAsync<List<Message>>(this.Id);
            // An absent storage entry yields null, which is replaced so Log can add to the list.
            if (this.messages == null) this.messages = new List<Message>();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The first render is skipped, so scrolling happens only on re-renders such as those
            // Log triggers.
            if (!firstRender)
            {
                ScrollToEnd();
            }
        }

        private async void ScrollToEnd()
        {
            if (divEventConsole.HasValue) await JSRuntime.InvokeVoidAsync("scrollToEnd", divEventConsole);
        }

        void OnClearClick()
        {
            this.Clear();
        }

        public void Clear()
        {
            this.messages?.Clear();
            // Saving the emptied list keeps a reload from bringing back the cleared messages.
            this.JSRuntime.SetInLocalStorageAsync(this.Id, this.messages);
            // InvokeAsync lets Clear and Log be called from outside the renderer's context.
            InvokeAsync(StateHasChanged);
        }

        public void Log(TALDALIOEventConsoleServerity severity, string message)
        {
            // Date uses local time and is only used for ordering and the relative text.
            this.messages.Add(new Message() { Severity = severity, Date = DateTime.Now, Text = message });
            this.JSRuntime.SetInLocalStorageAsync(this.Id, this.messages);
            InvokeAsync(StateHasChanged);
        }

        public void Log(TALDALIOEventConsoleServerity severity, object value)
        {
            this.Log(severity, System.Text.Json.JsonSerializer.Serialize(value));
        }

        public void Log(string message)
        {
            this.Log(TALDALIOEventConsoleServerity.info, message);
        }

        /// <summary>
        /// A string argument binds to the string overload, so Log("hi") shows hi while
        /// Log((object)"hi") shows "hi" with JSON quotes.
        /// </summary>
        public void Log(object value)
        {
            this.Log(TALDALIOEventConsoleServerity.info, System.Text.Json.JsonSerializer.Serialize(value));
        }
    }
}
