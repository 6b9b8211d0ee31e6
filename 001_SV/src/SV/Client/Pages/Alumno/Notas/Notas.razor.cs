/*
 * Page at /alumno/notas, limited to the admin and alumno roles. On initialization it copies the
 * current user's document type and number into fields. It renders a localized heading followed by
 * a NotasComponent, which receives no parameters from this page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Blazored.LocalStorage;
using Blazored.SessionStorage;

using Radzen;
using Radzen.Blazor;

using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.SharedMain.DTO.Comun;

using SV.Client.Services;

using SV.Client.Shared;
using SV.Client.Shared.Alumno;
using SV.Client.Shared.GAPComponents;

using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Authorization;

namespace SV.Client.Pages.Alumno.Notas
{
	[Authorize(Roles = "admin,alumno")]
	[Route("/alumno/notas")]

	public class NotasPage : ComponentBase
	{
		#region injections

		[Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
		[Inject] private StateContainerService currentState { get; set; }
		#endregion

		#region Variables
		/// <summary>
		/// Start values until OnInitializedAsync reads them from StateContainerService.
		/// </summary>
		private int tipoDocumento = 0;
		private string documento = null;
		#endregion

		#region Methods and events
		protected override async Task OnInitializedAsync()
		{
			tipoDocumento = currentState.GetUsuarioTipoDocumento();
			documento = currentState.GetUsuarioDocumento();
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "h2");
			builder.AddContent(1, Loc["Mis Notas"].Value);
			builder.CloseElement();

			builder.OpenComponent<NotasComponent>(2);
			builder.CloseComponent();
		}
		#endregion
	}
}
