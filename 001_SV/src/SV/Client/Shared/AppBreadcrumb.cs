/*
 * Renders the breadcrumb trail held in StateContainerService and keeps it in step with that shared
 * state. On initialization it clears the stored links, takes the service's list and subscribes to
 * its PropertyChanged event. Each "BreadcrumbLinks" notification re-reads the list and re-renders.
 * Clicking an earlier crumb asks the service to truncate the trail at that index and navigates to
 * the returned link's Address. Dispose removes the subscription again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SV.Client.Services;
using System.ComponentModel;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared
{
    public partial class AppBreadcrumb:ComponentBase, IDisposable
    {
        [Inject] NavigationManager navigationManager { get; set; }
        [Inject] StateContainerService currentState { get; set; }

        /// <summary>
        /// Read from the shared state; when it is null or empty, BuildRenderTree emits nothing at
        /// all, not even the nav element.
        /// </summary>
        public List<AppBreadcrumbLink> Links { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Each new instance starts from an empty trail; links added afterwards reach it only
            // through the PropertyChanged handler below.
            currentState.ClearBreadcrumbLinks();
            Links = currentState.BreadcrumbLinks;
            currentState.PropertyChanged += OnCurrenStateChanged;
            StateHasChanged();
        } // OnInitializedAsync

        /// <summary>
        /// i is a position in Links. TruncateBreadcrumb may return null, and in that case no
        /// navigation happens.
        /// </summary>
        private void revertToPosition(int i)
        {
            AppBreadcrumbLink link = currentState.TruncateBreadcrumb(i);
            if (link != null)
                navigationManager.NavigateTo(link.Address);
        } // revertToPosition

        private void OnCurrenStateChanged(object sender, PropertyChangedEventArgs args)
        {
            // Notifications for any other property of the shared state are ignored and cause no
            // re-render.
            if (args.PropertyName == "BreadcrumbLinks")
            {
                Links = currentState.BreadcrumbLinks;
                StateHasChanged();
            }
        } // OnCurrentStateChanged

        public void Dispose()
        {
            // Without this the state service would keep a reference to the component and call
            // StateHasChanged on it after it has been disposed.
            currentState.PropertyChanged -= OnCurrenStateChanged;
        } // Dispose

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Links != null && Links.Count > 0)
            {
                __builder.OpenElement(0, "nav");
                __builder.AddAttribute(1, "style", "--bs-breadcrumb-divider: '>';");
                __builder.AddAttribute(2, "aria-label", "breadcrumb");
                __builder.AddAttribute(3, "class", "d-none d-md-block ml-md-3");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "container-fluid d-flex flex-wrap justify-content-md-riht");
                __builder.OpenElement(6, "ol");
                __builder.AddAttribute(7, "class", "breadcrumb");
                {
                    for (int i = 0; i < Links.Count; i++)
                    {
                        // Each click closure needs its own copy. A C# for loop shares one i across
                        // iterations, so a lambda capturing i would see Links.Count once the loop
                        // ends.
                        int index = i;
                        {
                            // The last link is the current page: it gets the active class and
                            // aria-current and is plain text. With three links, items 0 and 1 are
                            // clickable anchors and item 2 is not.
                            if (i == (Links.Count - 1))
                            {
                                __builder.OpenElement(8, "li");
                                __builder.AddAttribute(9, "class", "breadcrumb-item active mt-bread-item");
                                __builder.AddAttribute(10, "aria-current", "page");
                                __builder.AddContent(11, Links[i].Title);
                                __builder.CloseElement();
                            }
                            else
                            {
                                __builder.OpenElement(12, "li");
                                __builder.AddAttribute(13, "class", "breadcrumb-item");
                                __builder.OpenElement(14, "a");
                                __builder.AddAttribute(15, "class", "mt-bread-item-link");
                                __builder.AddAttribute(16, "style", "cursor: pointer;");
                                __builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => revertToPosition(index)));
                                __builder.AddContent(18, Links[i].Title);
                                __builder.CloseElement();
                                __builder.CloseElement();
                            }
                        }
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

    }
}
