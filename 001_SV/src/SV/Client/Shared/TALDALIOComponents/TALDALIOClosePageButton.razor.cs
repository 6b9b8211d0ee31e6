/*
 * Renders a light close-icon button that returns to the page stored in the most recent breadcrumb
 * of the shared StateContainerService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;
using SV.Client.Services;

namespace SV.Client.Shared.TALDALIOComponents
{
    public partial class TALDALIOClosePageButton : ComponentBase
    {
        [Inject]
        NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        StateContainerService currentState { get; set; } = null!;

        /// <summary>
        /// Removes the latest breadcrumb from the shared state and navigates to its Address. When
        /// PopBreadcrumb returns null, the click does nothing.
        /// </summary>
        protected void cerrar()
        {
            var lastBreadCrumb = currentState.PopBreadcrumb();

            if (lastBreadCrumb != null)
                // Navigate to lastBreadCrumb.Address
                navigationManager.NavigateTo(lastBreadCrumb.Address);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "Icon", "close");
            builder.AddComponentParameter(2, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, cerrar));
            builder.AddAttribute(4, "class", "p-1");
            builder.CloseComponent();
        }

    }
}
