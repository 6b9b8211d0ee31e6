using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.GAPComponents;

/// <summary>
/// Shows the optional title, then either a loading placeholder while Element is null or
/// ChildContent rendered with Element once it is set.
/// </summary>
public class GAPElement<TElement> : ComponentBase
{
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public TElement Element { get; set; }

    [Parameter]
    public RenderFragment<TElement> ChildContent { get; set; }

    /// <summary>
    /// Passed straight to RadzenHeading's Size parameter, so it must be a value that component
    /// accepts.
    /// </summary>
    [Parameter]
    public string TitleSize { get; set; } = "H2";

    // El método BuildRenderTree genera la interfaz de usuario del componente
    // Construye el árbol de renderizado del componente usando un RenderTreeBuilder
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Si la propiedad Title no es null ni vacía, renderiza el título
        if (!string.IsNullOrEmpty(Title))
        {
            // Abre un componente RadzenHeading para mostrar el título
            __builder.OpenComponent<Radzen.Blazor.RadzenHeading>(0);

            // Añade un parámetro que indica el tamaño del título (TitleSize)
            __builder.AddComponentParameter(1, "Size", this.TitleSize);

            // Añade un parámetro con el texto del título (Title)
            __builder.AddComponentParameter(2, "Text", this.Title);

            // Cierra el componente RadzenHeading
            __builder.CloseComponent();
        }

        // Si la propiedad Element es null, muestra el componente de carga (LoadingComponent)
        if (Element == null)
        {
            // Null is the only loading signal, so a value type for TElement never shows the
            // placeholder and an element that legitimately stays null keeps it forever.
            __builder.OpenComponent<LoadingComponent>(3);
            __builder.CloseComponent();
        }
        // Si Element no es null y ChildContent tampoco, renderiza el contenido hijo
        else if (ChildContent != null)
        {
            // Muestra el contenido hijo usando el Element como parámetro
            __builder.AddContent(4, this.ChildContent(Element));
        }
    }
}
