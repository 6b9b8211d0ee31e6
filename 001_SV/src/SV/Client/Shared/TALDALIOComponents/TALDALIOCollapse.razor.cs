/*
 * Renders a collapsible section: a clickable title link with an arrow icon, above a content
 * container whose collapse class changes with the state. Each instance gets a fresh GUID in
 * OnInitialized, and that GUID ties the link's href to the container's id. A click on the link
 * flips Collapsed. The next render turns the new value into the container class and the icon
 * rotation, and OnExpand is raised when the section opens. Collapsed serves as both the
 * starting-state parameter and the live state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOCollapse : ComponentBase
    {
        /// <summary>
        /// Título del a tarjeta colapsable
        /// </summary>
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Clase del título del colapsable
        /// </summary>
        [Parameter]
        public string TitleClass { get; set; }

        /// <summary>
        /// Contenido de la targeta
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Clase del contenedor del contenido
        /// </summary>
        [Parameter]
        public string ContentClass { get; set; } = "card card-body";

        /// <summary>
        /// Establece si el componente se inicia colapsado o expandido
        /// </summary>
        [Parameter]
        public bool Collapsed { get; set; } = false;

        /// <summary>
        /// Acción de expandir
        /// </summary>
        [Parameter]
        public EventCallback OnExpand { get; set; }

        /// <summary>
        /// Extra attributes for the container <div>
        /// </summary>
        [Parameter (CaptureUnmatchedValues = true)]
        public Dictionary<string, object> ExtraAttributes { get; set; }


        /// <summary>
        /// Set once per instance in OnInitialized, so it stays the same across re-renders and two
        /// instances on one page get different ids.
        /// </summary>
        private string Id;
        private string RefId { get { return "#" + Id; } }
        private string Name { get { return "collapse" + Id; } }
        /// <summary>
        /// Expanded adds the Bootstrap class show and collapsed leaves only collapse; for example,
        /// Collapsed false gives the class "collapse show".
        /// </summary>
        private string CollapsetClass { get { return Collapsed ? "" : "show"; } }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // Stops clicks inside the section from bubbling up, so a collapse nested in a
            // clickable parent element does not trigger that parent's handler.
            __builder.AddEventStopPropagationAttribute(1, "onclick", true);
            // Any parameters not matched by a property land here and are placed on the outer div.
            __builder.AddMultipleAttributes(2, ExtraAttributes);
            __builder.OpenElement(3, "p");
            __builder.OpenElement(4, "a");
            // Created with this as receiver, so the component re-renders after linkClic runs and
            // the class and icon follow the new state.
            __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, linkClic));
            __builder.AddAttribute(6, "class", TitleClass);
            __builder.AddAttribute(7, "data-toggle", "collapse");
            __builder.AddAttribute(8, "href", RefId);
            __builder.AddAttribute(9, "role", "button");
            __builder.AddAttribute(10, "aria-expanded", "false");
            __builder.AddAttribute(11, "aria-controls", Name);
            __builder.AddContent(12, CreateIcon());
            __builder.AddMarkupContent(13, "\r\n            ");
            __builder.AddContent(14, Title);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n    ");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "collapse " + CollapsetClass);
            __builder.AddAttribute(18, "id", Id);
            if (ChildContent != null)
            {
                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", ContentClass);
                __builder.AddContent(21, ChildContent);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            Id = System.Guid.NewGuid().ToString();
        }

        private async void linkClic()
        {
            // The flip happens before any await, so the re-render caused by the click already sees
            // the new state; OnExpand fires only on the change to expanded, not on collapse.
            Collapsed = !Collapsed;
            if (!Collapsed && OnExpand.HasDelegate) await OnExpand.InvokeAsync();
        }

        public RenderFragment CreateIcon() =>
        builder =>
        {
            builder.OpenElement(0, "i");
            builder.AddAttribute(1, "class", "rzi rz-navigation-item-icon-children m-0 p-0 mr-2");
            // The rotation turns the down arrow to point up while the section is expanded.
            if (!Collapsed) builder.AddAttribute(2, "style", "transform: rotate(180deg);");
            builder.AddContent(3, "keyboard_arrow_down");
            builder.CloseElement();
        };
    }
}
