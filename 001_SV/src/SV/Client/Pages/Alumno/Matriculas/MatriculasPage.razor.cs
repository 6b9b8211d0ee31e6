/*
 * Shows the enrolled subjects of the current student. On initialization, CargarDatos reads the
 * user's document type and number from StateContainerService and fetches the courses through
 * WeldaFenHttpService. It then preselects the first course and that course's first plan. The page
 * renders a course dropdown, a plan dropdown and a PlanComponent for the chosen plan inside a
 * GAPListado. Each selection is held twice: id_curso and id_plan are the dropdown values, and
 * SelectedCurso and SelectedPlan are the objects the Change handlers resolve from them. The
 * download button turns SelectedPlan's subjects into an xlsx file with MiniExcel and hands it to
 * the JavaScript function downloadFromBase64.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

using Blazored.LocalStorage;
using Blazored.SessionStorage;

using Radzen;
using Radzen.Blazor;

using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Matriculas;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

using System.Linq.Expressions;
using Microsoft.JSInterop;
using MiniExcelLibs;

using SV.Client.Services;

using MatriculasAlumno = SV.SharedMain.DTO.Models.Entidad.Matriculas;
using SV.Client.Shared;
using SV.SharedMain.DTO.Export;

using Microsoft.Extensions.Localization;
using SV.Client.Shared.GAPComponents;
using System.Linq;


namespace SV.Client.Pages.Alumno.Matriculas
{
	[Authorize(Roles = "admin,alumno")]
	[Route("/alumno/matriculas")]
	public class MatriculasPage : ComponentBase
	{
		#region injections

		[Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
		[Inject] private WeldaFenHttpService service { get; set; }
		[Inject] private NotificationService NotificationService { get; set; }
		[Inject] private StateContainerService currentState { get; set; }
		[Inject] private IJSRuntime js { get; set; } = null!;

		#endregion

		#region Variables

		/// <summary>
		/// Stays null until the request returns, and is also null when the result carries no Data;
		/// the dropdown and the GAPListado both receive this value as is.
		/// </summary>
		private List<MatriculasCursoDTO> cursos { get; set; }
		/// <summary>
		/// Holds the course Id bound to the first dropdown, whose ValueProperty is "Id";
		/// SelectedCurso must be the course whose Id matches it.
		/// </summary>
		private string id_curso { get; set; }
		private string id_plan { get; set; }

		private MatriculasCursoDTO SelectedCurso { get; set; }
		private MatriculasPlanDTO SelectedPlan { get; set; }

		#endregion
		#region Methods and events

		/// <summary>
		/// CargarDatos returns void and is not awaited, so initialization finishes before the data
		/// arrives; CargarDatos calls StateHasChanged itself after it assigns the data.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			CargarDatos();
		}
		private void OnChangeCurso(object value)
		{
			// Both selections are cleared first, so an id that matches no course leaves nothing
			// selected instead of an old plan from a different course.
			SelectedCurso = null;
			SelectedPlan = null;

			if (cursos != null && cursos.Count > 0 && cursos.Exists(c => c.Id == id_curso))
			{
				// Choosing a course always resets the plan to that course's first plan: if plan P2
				// was selected and a course with plans [P1, P2] is then chosen, id_plan becomes
				// P1's Id. A course with no plans leaves SelectedPlan null while id_plan keeps its
				// old value.
				SelectedCurso = cursos.First(c => c.Id == id_curso);
				if (SelectedCurso != null && SelectedCurso.Planes != null && SelectedCurso.Planes.Count > 0)
				{
					SelectedPlan = SelectedCurso.Planes.First();
					id_plan = SelectedPlan.Id;
				}
			}
		}
		private void OnChangePlan(object value)
		{
			// The plan is searched only within the current course's Planes; an id that is not
			// found leaves SelectedPlan null, and PlanComponent then receives null.
			SelectedPlan = null;

			if (SelectedCurso != null)
			{
				if (SelectedCurso != null && SelectedCurso.Planes != null && SelectedCurso.Planes.Count > 0 && SelectedCurso.Planes.Exists(p => p.Id == id_plan))
					SelectedPlan = SelectedCurso.Planes.First(p => p.Id == id_plan);
			}
		}
		private async void CargarDatos()
		{
			int tipodocumento = currentState.GetUsuarioTipoDocumento();
			string documento = currentState.GetUsuarioDocumento();

			// A document type of 0 or less, or an empty document, means no student is selected;
			// the code shows an error notification and sends no request.
			if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
			{
				var result = await service.GetMatriculasAsync(tipodocumento, documento);
				// cursos is assigned before Ok is checked, so on failure the dropdown still lists
				// whatever Data came back.
				cursos = result.Data?.ToList();

				if (result.Ok)
				{
					SelectedCurso = cursos != null && cursos.Count > 0 ? cursos.FirstOrDefault() : null;
					id_curso = SelectedCurso?.Id;

					if (SelectedCurso != null)
					{
						SelectedPlan = SelectedCurso.Planes != null && SelectedCurso.Planes.Count > 0 ? SelectedCurso.Planes.FirstOrDefault() : null;
						id_plan = SelectedPlan?.Id;
					}
				}
				else
				{
					NotificationService.Notify(NotificationSeverity.Error, result.Message);
				}

				// This call is needed because the update happens after the awaited request, inside
				// a void method the framework does not track.
				StateHasChanged();
			}
			else
			{
				NotificationService.Notify(new NotificationMessage
				{
					Severity = NotificationSeverity.Error,
					Summary = "Debes seleccionar un/a estudiante",
					Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes"
				});
			}
		}

		/// <summary>
		/// Saves the subjects of the plan on screen as a spreadsheet, one row per subject.
		/// </summary>
		private async Task ExportExcel()
		{
			// If there is no plan, or the plan has no subject list, nothing is exported or
			// downloaded.
			if (SelectedPlan?.Asignaturas == null) return;
			// Builds one row per subject; the course and plan descriptions are repeated on every
			// row.
			var filas = SelectedPlan.Asignaturas.Select(a => new MatriculaExportDTO
			{
				Curso = SelectedCurso?.Descripcion,
				Plan = SelectedPlan.Descripcion,
				Codigo = a.Id,
				Asignatura = a.Descripcion,
				Creditos = a.Creditos,
				Tipo = a.Tipo,
				Convocatorias = a.Convocatorias,
				Matriculas = a.Matriculas,
			});
			using var stream = new MemoryStream();
			// MiniExcel writes the rows into the stream as xlsx. The bytes are then base64-encoded
			// so they can be sent to JavaScript as a string.
			stream.SaveAs(filas);
			await js.InvokeVoidAsync("downloadFromBase64", new { Content = Convert.ToBase64String(stream.ToArray()), FileName = "matriculas.xlsx", MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" });
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The sequence numbers are fixed per source position so Blazor can diff renders; any
			// new frame needs its own number.
			builder.OpenComponent<GAPListado<MatriculasCursoDTO>>(0);
			builder.AddComponentParameter(1, "Items", cursos);
			builder.AddComponentParameter(2, "Title", Loc["Asignaturas Matriculadas"].Value);
			builder.AddComponentParameter(3, "TitleSize", "H1");
			builder.AddComponentParameter(4, "ContentTemplate", (RenderFragment)(listado =>
			{
				listado.OpenComponent<RadzenCard>(5);
				listado.AddComponentParameter(6, "class", "mb-2");
				listado.AddComponentParameter(7, "ChildContent", (RenderFragment)(card =>
				{
					card.OpenElement(8, "div");
					card.AddAttribute(9, "class", "row");

					card.OpenElement(10, "div");
					card.AddAttribute(11, "class", "col-12 col-lg-4");
					card.OpenComponent<RadzenHeading>(12);
					card.AddComponentParameter(13, "Size", "H3");
					card.AddComponentParameter(14, "Text", Loc["Curso Académico"].Value);
					card.CloseComponent();
					card.OpenComponent<RadzenDropDown<string>>(15);
					card.AddComponentParameter(16, "Placeholder", Loc["Selecciona curso"].Value);
					card.AddComponentParameter(17, "Data", cursos);
					card.AddComponentParameter(18, "TextProperty", "Descripcion");
					card.AddComponentParameter(19, "ValueProperty", "Id");
					card.AddComponentParameter(20, "class", "form-select w-100");
					// OnChangeCurso ignores args and reads id_curso, so it depends on ValueChanged
					// having already stored the new value.
					card.AddComponentParameter(21, "Change", EventCallback.Factory.Create<object>(this, args => OnChangeCurso(args)));
					card.AddComponentParameter(22, "Value", id_curso);
					card.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => id_curso = value));
					card.AddComponentParameter(24, "ValueExpression", (Expression<Func<string>>)(() => id_curso));
					card.CloseComponent();
					card.CloseElement();

					card.OpenElement(25, "div");
					card.AddAttribute(26, "class", "col-12 col-lg-8");
					card.OpenComponent<RadzenHeading>(27);
					card.AddComponentParameter(28, "Size", "H3");
					card.AddComponentParameter(29, "Text", Loc["Plan Académico"].Value);
					card.CloseComponent();
					card.OpenComponent<RadzenDropDown<string>>(30);
					card.AddComponentParameter(31, "Placeholder", Loc["Selecciona plan"].Value);
					// The plan list follows SelectedCurso and is null when no course is selected.
					card.AddComponentParameter(32, "Data", SelectedCurso?.Planes);
					card.AddComponentParameter(33, "TextProperty", "Descripcion");
					card.AddComponentParameter(34, "ValueProperty", "Id");
					card.AddComponentParameter(35, "class", "form-select w-100");
					card.AddComponentParameter(36, "Change", EventCallback.Factory.Create<object>(this, args => OnChangePlan(args)));
					card.AddComponentParameter(37, "Value", id_plan);
					card.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => id_plan = value));
					card.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => id_plan));
					card.CloseComponent();
					card.CloseElement();

					card.CloseElement();
				}));
				listado.CloseComponent();

				listado.OpenComponent<RadzenCard>(40);
				listado.AddComponentParameter(41, "class", "p-2");
				listado.AddComponentParameter(42, "ChildContent", (RenderFragment)(card =>
				{
					card.OpenComponent<PlanComponent>(43);
					// SelectedPlan can be null here: before loading, after a failed lookup, or for
					// a course without plans.
					card.AddComponentParameter(44, "Plan", SelectedPlan);
					card.CloseComponent();
				}));
				listado.CloseComponent();
			}));
			builder.AddComponentParameter(45, "OnDownloadClick", EventCallback.Factory.Create(this, ExportExcel));
			builder.AddComponentParameter(46, "DownloadText", Loc["Descargar"].Value);
			builder.CloseComponent();
		}

#endregion
	}
}
