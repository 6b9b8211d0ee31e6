/*
 * Shows a person's photo as a rounded PNG data URI fetched by
 * CommonHttpService.GetFotoBase64Async. The document type and number come from the parameters. If
 * either one is missing, it falls back to the current user held in StateContainerService, so with
 * no parameters the component shows the signed-in user's photo. Nothing renders until a non-empty
 * base64 string has been stored.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using SV.Client.Services;
using Radzen;
using Microsoft.Extensions.Localization;

namespace SV.Client.Shared
{
    public partial class ProfileImage : ComponentBase, IDisposable
    {
        [Inject]
        CommonHttpService service { get; set; } = null!;
        [Inject]
        StateContainerService currentState { get; set; } = null!;

        string base64image = "";

        [Parameter]
        public int? TipoDocumento { get; set; }

        [Parameter]
        public string Documento { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(base64image)) return;

            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "src", "data:image/png;base64," + base64image);
            builder.AddAttribute(2, "class", "profile rounded-circle mr-2 mt-2");
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await CargarDatos();
        }

        protected async Task CargarDatos()
        {
            // The fallback values are written back into the parameter properties, so they stay on
            // the component after this method.
            if (TipoDocumento == null)
            {
                TipoDocumento = currentState.CurrentUsuario.tipo_documento;
            }
            if (String.IsNullOrEmpty(Documento))
            {
                Documento = currentState.CurrentUsuario.numero_documento;
            }

            // By this point TipoDocumento holds either the parameter or the current user's value,
            // and the cast turns it into the int the service takes.
            base64image = await service.GetFotoBase64Async((int)TipoDocumento, Documento);

            this.StateHasChanged();
        }


        public void Dispose() { }
    }
}
