/*
 * Renders a card whose header button shows and hides the body. The body is added to the tree only
 * while ShowCardBody is true, so collapsing removes its components instead of hiding them.
 * OnExpand is raised when the card starts open and on each toggle that opens it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOCollapsibleCard : ComponentBase
    {
        [Parameter]
        public RenderFragment CardBody { get; set; }

        [Parameter]
        public RenderFragment CardHeader { get; set; }

        [Parameter]
        public string CardHeaderTitle { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public bool ShowCardBody { get; set; } = false;

        [Parameter]
        public EventCallback OnExpand { get; set; }


        public string BtnClass => ShowCardBody ? "oi oi-collapse-up" : "oi oi-collapse-down";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "card " + Class);
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "card-header");
            __builder.OpenElement(4, "button");
            __builder.AddAttribute(5, "class", "btn btn-link");
            __builder.AddAttribute(6, "style", "color: black; text-decoration: none");
            // Created with this as receiver, so the card re-renders after Toggle flips
            // ShowCardBody.
            __builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
            __builder.OpenElement(8, "b");
            __builder.AddContent(9, CardHeaderTitle);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n        ");
            // CardHeader sits in the header after the title button and is rendered whether or not
            // the body is shown.
            __builder.AddContent(11, CardHeader);
            __builder.CloseElement();
            if (ShowCardBody)
            {
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "card-body pl-0 pr-0 pl-xl-2 pr-xl-2");
                __builder.AddContent(14, CardBody);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Handles a card that starts open through the parameter; Toggle is not called in that
            // case, so OnExpand is raised here instead.
            if (ShowCardBody && OnExpand.HasDelegate)
                await OnExpand.InvokeAsync();
        }

        public async void Toggle()
        {
            // ShowCardBody is flipped before the await, so the re-render from the click already
            // shows or removes the body; collapsing does not raise OnExpand.
            ShowCardBody = !ShowCardBody;
            if (ShowCardBody && OnExpand.HasDelegate)
                await OnExpand.InvokeAsync();
        }
    }
}
