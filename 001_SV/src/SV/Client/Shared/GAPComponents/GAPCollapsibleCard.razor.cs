using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Net.Http.Json;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents;

public partial class GAPCollapsibleCard : ComponentBase
{
	/// <summary>
	/// Construye el árbol de renderizado de la targeta
	/// </summary>
	/// <param name="__builder"></param>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		// Class is appended after "card"; a null Class yields "card " with only a trailing space.
		__builder.AddAttribute(1, "class", "card " + Class);

		__builder.OpenElement(2, "div");
		__builder.AddAttribute(3, "class", "card-header");

		__builder.OpenElement(4, "button");
		__builder.AddAttribute(5, "class", "btn btn-link");
		__builder.AddAttribute(6, "style", "color: black; text-decoration: none");
		// Clicking the header button flips ShowCardBody, and the re-render that follows adds or
		// removes the body.
		__builder.AddAttribute(7, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Action(Toggle)));

		__builder.OpenElement(8, "b");
		__builder.AddContent(9, CardHeaderTitle);
		__builder.CloseElement(); // b

		__builder.CloseElement(); // button
		// This literal whitespace keeps the gap between the title button and the header content
		// that the markup would otherwise give.
		__builder.AddMarkupContent(10, "\r\n\t\t");

		// Header content renders beside the title inside the same header div, so it stays visible
		// while the card is collapsed.
		__builder.AddContent(11, CardHeader);
		__builder.CloseElement(); // div

		// Cuerpo de la targeta, es opcional
		if (ShowCardBody is true)
		{
			__builder.OpenElement(12, "div");
			__builder.AddAttribute(13, "class", "card-body pl-0 pr-0 pl-xl-2 pr-xl-2");
			__builder.AddContent(14, CardBody);
			__builder.CloseElement(); // div
		}
		__builder.CloseElement(); // div
	}

	/// <summary>
	/// Contenido del cuerpo de la targeta
	/// </summary>
	[Parameter]
	public RenderFragment CardBody { get; set; }

	/// <summary>
	/// Contenido de la cabecera de la targeta
	/// </summary>
	[Parameter]
	public RenderFragment CardHeader { get; set; }

	/// <summary>
	/// Título de la cabecera de la targeta
	/// </summary>
	[Parameter]
	public string CardHeaderTitle { get; set; }

	/// <summary>
	/// Estilo de la targeta
	/// </summary>
	[Parameter]
	public string Class { get; set; }

	/// <summary>
	/// Botones de abrir y cerrar la targeta
	/// </summary>
	public string BtnClass => ShowCardBody ? "oi oi-collapse-up" : "oi oi-collapse-down";

	/// <summary>
	/// Función que según llamada cambia la variable ShowCardBody
	/// </summary>
	public void Toggle() => ShowCardBody = !ShowCardBody;

	/// <summary>
	/// Variable que muestra y oculta el cuerpo de la targeta 
	/// </summary>
	[Parameter]
	public bool ShowCardBody { get; set; } = false;


}
