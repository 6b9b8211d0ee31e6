/*
 * Renders a form for loading a batch by number and year, and runs that load against the processes
 * HTTP service after the user confirms. The whole UI is built by hand in BuildRenderTree. The form
 * binds directly to the DTO held in datos, and that same object is sent to the service. The event
 * console is captured by reference during rendering so that cargarSet can write progress, success
 * and error entries to it. The isCreating flag links the two halves by putting the submit button
 * into its busy state from confirmation through the server call.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using SV.Client.Common;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIO;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Enums;
using SV.SharedMain.DTO.LocalStorage;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SV.Client.Pages.Administrador.ProcesosUGA
{
    public class RecepcionSET : ComponentBase
    {
        #region Dependencies
        [Inject]
        Radzen.DialogService dialogService { get; set; }
		[Inject]
		SV.Client.Services.ProcesosUGAHttpService service { get; set; }
		[Inject]
		IStringLocalizer<App> Loc { get; set; }

        #endregion

        #region Compoent Declarations

        /// <summary>
        /// Set true at the start of every submit and reset at the end, including when the user
        /// declines the confirmation.
        /// </summary>
        private bool isCreating;
		private SV.SharedMain.DTO.Models.Entidad.ProcesosUGA.LoteCargaDTO datos;
		/// <summary>
		/// Assigned by the reference capture once the console renders, so every Log call uses ?. in
		/// case it is still null.
		/// </summary>
		private TALDALIOEventConsole resultConsole;

        #endregion

		#region Ciclo de vida del componente

		protected override void OnInitialized()
		{
			// Only the year gets a default. The submit button stays disabled until numlote is
			// above zero, so the user must enter a positive batch number.
			datos = new SV.SharedMain.DTO.Models.Entidad.ProcesosUGA.LoteCargaDTO()
			{
				anyo = DateTime.Now.Year
			};
		}

		/// <summary>
		/// Reached through OnValidSubmit, so it only runs after the DataAnnotations validator
		/// accepts datos.
		/// </summary>
		private async Task cargarSet(Microsoft.AspNetCore.Components.Forms.EditContext editContext)
		{
			isCreating = true;

			// Confirm returns a nullable bool, and comparing with true makes a dismissed dialog
			// behave like "No", skipping the load.
			if (await dialogService.Confirm($"Te dispones a cargar un SET con los siguientes datos. Año: {datos.anyo}, número de lote: {datos.numlote}, ¿Deseas continuar?", "Confirmación de recepción", new Radzen.ConfirmOptions()
			{
				OkButtonText = "Si",
				CancelButtonText = "No"
			}) == true)
            {
				resultConsole?.Log($"Cargando Set ... ");

				var result = await this.service.CargarSETAsync(datos);
				// The else branch covers both a null result and Ok being false, which is why it
				// reads result?.Message; a null message interpolates as empty text.
				if (result is not null && result.Ok)
				{
					// A blank server message adds nothing, while a message such as "OK" becomes an
					// extra <li>OK</li> inside the success list.
					string respuesta = string.IsNullOrWhiteSpace(result.Data.mensaje_respuesta) ? "" : "<li>" + result.Data.mensaje_respuesta + "</li>";
					resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Success, $"Proceso completado: <ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li>{respuesta}</ul>");
				}
				else
				{
					resultConsole?.Log(TALDALIOEventConsole.TALDALIOEventConsoleServerity.Error, $"ERROR al cargar SET. {result?.Message}.<ul><li>Año: {datos.anyo}</li><li>Número de lote: {datos.numlote}</li></ul>");
				}
			}

			// An explicit re-render takes the button out of its busy state and shows the new
			// console entries once the handler ends.
			isCreating = false;
			StateHasChanged();
		}

		#endregion

		#region Interfaz

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (datos == null)
			{
				builder.OpenComponent<LoadingComponent>(0);
				builder.CloseComponent();
				return;
			}

			// Sequence numbers are fixed literals so Blazor's diffing can match each node across
			// renders. They must stay unique within this method when nodes are added.
			builder.OpenComponent<RadzenCard>(1);
			builder.AddAttribute(2, "class", "mt-3");
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(cardBuilder =>
			{
				cardBuilder.OpenComponent<TALDALIORow>(4);
				cardBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(rowBuilder =>
				{
					rowBuilder.OpenComponent<TALDALIOColumn>(6);
					rowBuilder.AddAttribute(7, "Size", (int?)6);
					rowBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(columnBuilder =>
					{
						columnBuilder.OpenComponent<EditForm>(9);
						columnBuilder.AddAttribute(10, "Model", (object)datos);
						// Passing this as receiver makes the component re-render after the
						// handler's awaits, which shows the busy state during the dialog.
						columnBuilder.AddAttribute(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, cargarSet));
						columnBuilder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
						{
							formBuilder.OpenComponent<RadzenHeading>(13);
							formBuilder.AddAttribute(14, "Size", "H3");
							formBuilder.AddAttribute(15, "Text", (string)Loc["Recepción SET"]);
							formBuilder.CloseComponent();

							formBuilder.OpenElement(16, "div");
							formBuilder.AddAttribute(17, "class", "alert alert-info");
							// MarkupString renders the localized text as raw HTML so the <b> tag
							// takes effect. Translations of this key must therefore contain valid
							// markup.
							formBuilder.AddContent(18, new MarkupString(Loc["Selecciona los datos para cargar y pulsa el botón <b>Cargar</b>. Se solicitará confirmación antes de lanzar el proceso."].ToString()));
							formBuilder.CloseElement();

							formBuilder.OpenComponent<DataAnnotationsValidator>(19);
							formBuilder.CloseComponent();

							formBuilder.OpenComponent<TALDALIOFormField<int>>(20);
							formBuilder.AddAttribute(21, "Label", (string)Loc["Número de lote"]);
							formBuilder.AddAttribute(22, "Placeholder", "");
							formBuilder.AddAttribute(23, "Value", datos.numlote);
							// ValueChanged writes straight into datos, and ValueExpression lets
							// the field locate that property for validation messages.
							formBuilder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<int>(this, value => datos.numlote = value));
							formBuilder.AddAttribute(25, "ValueExpression", (Expression<Func<int>>)(() => datos.numlote));
							formBuilder.CloseComponent();

							formBuilder.OpenComponent<TALDALIOFormField<int>>(26);
							formBuilder.AddAttribute(27, "Label", (string)Loc["Año"]);
							formBuilder.AddAttribute(28, "Placeholder", "");
							formBuilder.AddAttribute(29, "Value", datos.anyo);
							formBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int>(this, value => datos.anyo = value));
							formBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<int>>)(() => datos.anyo));
							formBuilder.CloseComponent();

							formBuilder.OpenElement(32, "div");
							formBuilder.AddAttribute(33, "class", "d-flex justify-content-end mt-3");
							formBuilder.OpenComponent<RadzenButton>(34);
							formBuilder.AddAttribute(35, "Text", (string)Loc["CARGAR"]);
							formBuilder.AddAttribute(36, "ButtonType", Radzen.ButtonType.Submit);
							formBuilder.AddAttribute(37, "ButtonStyle", Radzen.ButtonStyle.Primary);
							// Re-evaluated on every render, so the button enables as soon as a
							// positive batch number is typed.
							formBuilder.AddAttribute(38, "Disabled", datos.numlote <= 0);
							formBuilder.AddAttribute(39, "IsBusy", isCreating);
							formBuilder.AddAttribute(40, "BusyText", "creando ...");
							formBuilder.CloseComponent();
							formBuilder.CloseElement();
						}));
						columnBuilder.CloseComponent();
					}));
					rowBuilder.CloseComponent();

					rowBuilder.OpenComponent<TALDALIOColumn>(41);
					rowBuilder.AddAttribute(42, "Size", (int?)6);
					rowBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(columnBuilder =>
					{
						columnBuilder.OpenComponent<TALDALIOEventConsole>(44);
						columnBuilder.AddAttribute(45, "Id", "procesosuga_cargarset");
						columnBuilder.AddAttribute(46, "Title", (string)Loc["Procesado"]);
						// Stores the rendered console instance in resultConsole for cargarSet to
						// log into.
						columnBuilder.AddComponentReferenceCapture(47, value => resultConsole = (TALDALIOEventConsole)value);
						columnBuilder.CloseComponent();
					}));
					rowBuilder.CloseComponent();
				}));
				cardBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		#endregion
	}
}
