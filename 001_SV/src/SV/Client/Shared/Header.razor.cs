/*
 * Renders the page header as a nav bar holding a linked logo block and the LoginDisplay component,
 * with no parameters or state. The logo markup carries three images whose Bootstrap display
 * classes show one of them per screen width: one for large screens, one for small up to large, and
 * one for extra-small.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared {
    public partial class Header : ComponentBase {

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "header-nav");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container-fluid d-flex justify-content-between");
            // The logo block is static, so it goes in as one raw markup chunk under a single
            // sequence number.
            builder.AddMarkupContent(4,
                "<a href=\"/\" class=\"d-flex align-items-center mb-0 me-md-auto text-dark text-decoration-none header-logo\">"
                + "<img src=\"img/logo-svg.svg\" class=\"rounded float-left border-left d-none d-lg-block\" alt=\"logo_taldalio\" width=\"320\" height=\"auto\">\n"
                + "<img src=\"img/logo_TALDALIO.png\" class=\"float-left d-none d-sm-block d-lg-none\" alt=\"logo_taldalio\" width=\"304\" height=\"auto\">\n"
                + "<img src=\"img/simbolo_taldalio.png\" class=\"float-left d-sm-none\" alt=\"Logotipo TALDALIO\" width=\"50\" height=\"auto\">"
                + "</a>\n");

            builder.OpenComponent<LoginDisplay>(5);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
