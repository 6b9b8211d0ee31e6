using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Services;

namespace SV.Client.Shared;

/// <summary>
/// A person's photo from its base64 PNG text, as the services return it; without one, the
/// default profile image.
/// </summary>
public class FotoUsuario : ComponentBase
{
    [Inject] private CommonHttpService service { get; set; } = null!;

    [Parameter] public string Base64Image { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        builder.AddAttribute(1, "src", "data:image/png;base64," + (string.IsNullOrEmpty(Base64Image) ? service.DefaultProfileImage : Base64Image));
        builder.AddAttribute(2, "alt", "Foto");
        builder.AddAttribute(3, "class", "rounded-circle");
        builder.AddAttribute(4, "style", "width: 60px; height: 60px; object-fit: cover;");
        builder.CloseElement();
    }
}
