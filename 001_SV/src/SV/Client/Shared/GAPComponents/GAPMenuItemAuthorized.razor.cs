using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;

namespace SV.Client.Shared.GAPComponents
{
    /// <summary>
    /// Panel menu item that can be limited to roles: a comma-separated list allows only those
    /// roles, "*" allows any authenticated user, and empty shows the item to everyone.
    /// </summary>
    public class GAPMenuItemAuthorized : ComponentBase
    {
        /// <summary>
        ///Icono del menú. Click en <a href='https://material.io/resources/icons/?style=outline'>https://material.io/resources/icons/?style=outline</a> para obtener una lista de los iconos disponibles.
        /// </summary>
        [Parameter]
        public string Icon { get; set; } = null!;
        /// <summary>
        /// Etiqueta del elemento del menú
        /// </summary>
        [Parameter]
        public string Text { get; set; } = null!;
        /// <summary>
        /// Url de redirección del elemento del menú.
        /// </summary>
        [Parameter]
        public string Path { get; set; } = null!;

        /// <summary>
        /// Elementos dentro del menú cuando se trata de un submenú.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; } = null!;

        /// <summary>
        /// Rol o roles (separados por comas) para los cuales mostrar los elementos del menú.
        /// Si no se indica el elemento se mostrará a todos.
        /// </summary>
        [Parameter]
        public string Roles { get; set; } = null!;

        /// <summary>
        /// Indica si el elemento está seleccionado
        /// </summary>
        [Parameter]
        public bool Selected { get; set; } = false!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Exactly one of the three branches runs, so each uses its own fixed sequence range
            // (0, 10, 18) to keep the render diff stable.
            if (!string.IsNullOrEmpty(Roles) && Roles != "*")
            {
                builder.OpenComponent<AuthorizeView>(0);
                builder.AddComponentParameter(1, "Roles", Roles);
                // Selected is forwarded only in the role-restricted case; the other two cases
                // leave it at the menu item's default.
                builder.AddComponentParameter(2, "Authorized", (RenderFragment<AuthenticationState>)(context => itemBuilder => AddMenuItem(itemBuilder, 3, true)));
                builder.CloseComponent();
            }
            if (!string.IsNullOrEmpty(Roles) && Roles == "*")
            {
                builder.OpenComponent<AuthorizeView>(10);
                builder.AddComponentParameter(11, "Authorized", (RenderFragment<AuthenticationState>)(context => itemBuilder => AddMenuItem(itemBuilder, 12, false)));
                builder.CloseComponent();
            }
            if (string.IsNullOrEmpty(Roles))
            {
                AddMenuItem(builder, 18, false);
            }
        }

        private void AddMenuItem(RenderTreeBuilder builder, int sequence, bool withSelected)
        {
            builder.OpenComponent<RadzenPanelMenuItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", Text);
            builder.AddComponentParameter(sequence + 2, "Icon", Icon);
            builder.AddComponentParameter(sequence + 3, "Path", Path);
            if (withSelected)
            {
                builder.AddComponentParameter(sequence + 4, "Selected", Selected);
            }
            // The child content is passed as is, so a submenu passes its items through and a
            // plain item without ChildContent stays null.
            builder.AddComponentParameter(sequence + 5, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }
}
