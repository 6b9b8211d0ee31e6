/*
 * Renders a list page with an optional toolbar of New, Refresh and Download buttons, an optional
 * title, and a body that depends on the state of Items. A button appears only when the parent has
 * attached the matching callback. Each button's click handler marks that button busy, awaits the
 * parent's callback, and then clears the busy flag. The button instances are captured as component
 * references during rendering so the handlers can reach them. The body shows a loading indicator
 * or NullTemplate when Items is null, a default message or EmptyTemplate when it is empty, and
 * otherwise the content templates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SV.Client.Shared.GAPComponents
{
    public class GAPListado<TElement> : ComponentBase
    {
        /// <summary>
        /// Set by reference capture while the matching button is rendered. Only the handler bound
        /// to that same button reads it.
        /// </summary>
        private RadzenButton btnNew = null!;
        private RadzenButton btnRefresh = null!;
        private RadzenButton btnDownload = null!;
        [Parameter]
        public string Title { get; set; } = null!;
        [Parameter]
        public string TitleSize { get; set; } = "H1";

        [Parameter]
        public IEnumerable<TElement> Items { get; set; } = null!;

        [Parameter]
        public RenderFragment EmptyTemplate { get; set; } = null!;
        [Parameter]
        public RenderFragment NullTemplate { get; set; } = null!;
        [Parameter]
        public RenderFragment ContentTemplate { get; set; } = null!;
        [Parameter]
        public RenderFragment<TElement> ElementContentTemplate { get; set; } = null!;

        [Parameter]
        public EventCallback OnRefreshClick { get; set; }
        [Parameter]
        public string RefreshText { get; set; } = null!;

        [Parameter]
        public EventCallback OnNewClick { get; set; }
        [Parameter]
        public string NewText { get; set; } = null!;
     
        [Parameter]
        public EventCallback OnDownloadClick { get; set; }
        [Parameter]
        public string DownloadText { get; set; } = null!;

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalAttributes { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "hstack gap-3");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "pt-2 pb-2");
            // A button is rendered only when its callback has a delegate, so its handler cannot
            // fire unless the reference has been captured.
            if (OnNewClick.HasDelegate)
            {
                // Each button takes six sequence numbers (6–11, 12–17, 18–23), which leaves 24
                // free for the title.
                AddButton(builder, 6, "add", NewText, OnNewAsync, ButtonStyle.Primary, button => btnNew = button);
            }
            if (OnRefreshClick.HasDelegate)
            {
                AddButton(builder, 12, "autorenew", RefreshText, OnRefreshAsync, ButtonStyle.Light, button => btnRefresh = button);
            }
            if (OnDownloadClick.HasDelegate)
            {
                AddButton(builder, 18, "file_download", DownloadText, OnDownloadAsync, ButtonStyle.Secondary, button => btnDownload = button);
            }
            builder.CloseElement();
            // The title is rendered as an h2 only when it is not null or empty.
            if (!string.IsNullOrEmpty(Title))
            {
                builder.OpenElement(24, "h2");
                builder.AddContent(25, Title);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(27, "div");
            // A null Items means the data is not loaded yet. Without a NullTemplate, the
            // LoadingComponent is shown in its place.
            if (Items == null)
            {
                if (NullTemplate == null)
                {
                    builder.OpenComponent<LoadingComponent>(28);
                    builder.CloseComponent();
                }
                else
                {
                    builder.AddContent(29, NullTemplate);
                }
            }
            else if (Items.Count() == 0)
            {
                if (EmptyTemplate == null)
                {
                    // Default text shown when the list is empty and no EmptyTemplate is given.
                    builder.AddContent(30, "No hay datos para mostrar");
                }
                else
                {
                    builder.AddContent(31, EmptyTemplate);
                }
            }
            else
            {
                // The two templates are independent. When both are set, ContentTemplate renders
                // first and then one ElementContentTemplate per item.
                if (ContentTemplate != null)
                {
                    builder.AddContent(32, ContentTemplate);
                }
                if (ElementContentTemplate != null)
                {
                    foreach (var item in Items)
                    {
                        // The same sequence number is reused on each loop iteration, and each item
                        // fragment is added in enumeration order.
                        builder.AddContent(33, ElementContentTemplate(item));
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one RadzenButton using offsets 0 to 5 from the given sequence. The click is
        /// wrapped as an EventCallback on this component, and the rendered instance is handed to
        /// the capture action.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string icon, string text, Func<Task> onClick, ButtonStyle style, Action<RadzenButton> capture)
        {
            builder.OpenComponent<RadzenButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "Icon", icon);
            builder.AddComponentParameter(sequence + 2, "Text", text);
            builder.AddComponentParameter(sequence + 3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(sequence + 4, "ButtonStyle", style);
            // Reference capture delivers the created button instance after rendering, and the
            // capture action stores it in the matching field.
            builder.AddComponentReferenceCapture(sequence + 5, value => capture((RadzenButton)value));
            builder.CloseComponent();
        }

        private async Task OnNewAsync()
        {
            // The busy flag is set before awaiting, and it is cleared only after the parent's
            // callback completes. The Refresh and Download handlers follow the same pattern.
            btnNew.IsBusy = true;
            await OnNewClick.InvokeAsync();
            btnNew.IsBusy = false;
        }

        private async Task OnRefreshAsync()
        {
            btnRefresh.IsBusy = true;
            await OnRefreshClick.InvokeAsync();
            btnRefresh.IsBusy = false;
        }

        private async Task OnDownloadAsync()
        {
            btnDownload.IsBusy = true;
            await OnDownloadClick.InvokeAsync();
            btnDownload.IsBusy = false;
        }
    }
}
