/*
 * Renders one enrollment plan, received from the parent page as the Plan parameter. It shows the
 * plan's description as a heading, then a collapsible card holding a sortable six-column grid of
 * the plan's subjects. The render tree wraps everything in GAPElement with Plan as its Element.
 * The content reads the Plan property directly rather than the fragment's own argument.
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


using SV.Client.Services;
using MatriculasAlumno = SV.SharedMain.DTO.Models.Entidad.Matriculas;
using SV.Client.Shared;
using SV.Client.Shared.GAPComponents;

using Microsoft.Extensions.Localization;

namespace SV.Client.Pages.Alumno.Matriculas
{
	public class PlanComponent : ComponentBase
	{
		#region injections

		[Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
		[Inject] private WeldaFenHttpService service { get; set; }
		[Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
		[Inject] private StateContainerService currentState { get; set; }
		[Inject] private NotificationService NotificationService { get; set; }
		#endregion
		#region Propiedades
		/// <summary>
		/// Set by MatriculasPage from its SelectedPlan; the content below dereferences it without a
		/// null check when it renders.
		/// </summary>
		[Parameter] public MatriculasPlanDTO Plan { get; set; }

		#endregion

		/// <summary>
		/// Asks for a re-render each time the parent supplies parameters, such as after a plan
		/// change on the page.
		/// </summary>
		protected override async void OnParametersSet()
		{	
			StateHasChanged();			
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<GAPElement<MatriculasPlanDTO>>(0);
			builder.AddComponentParameter(1, "Element", Plan);
			// The lambda's plan argument is not read; every value inside comes from the Plan
			// property.
			builder.AddComponentParameter(2, "ChildContent", (RenderFragment<MatriculasPlanDTO>)(plan => element =>
			{
				element.OpenComponent<RadzenHeading>(3);
				element.AddComponentParameter(4, "Size", "H3");
				element.AddComponentParameter(5, "Text", Plan.Descripcion);
				element.CloseComponent();

				element.OpenComponent<GAPCollapsibleCard>(6);
				element.AddComponentParameter(7, "CardHeaderTitle", Loc["Asignaturas matriculadas"].Value);
				element.AddComponentParameter(8, "ShowCardBody", true);
				element.AddComponentParameter(9, "Class", "mb-2");
				element.AddComponentParameter(10, "CardBody", (RenderFragment)(cardBody =>
				{
					cardBody.OpenComponent<GAPListado<MatriculasAsignaturaDTO>>(11);
					// The same subject list is passed to GAPListado as Items and to the grid as
					// Data.
					cardBody.AddComponentParameter(12, "Items", Plan.Asignaturas);
					cardBody.AddComponentParameter(13, "class", "mb-4");
					cardBody.AddComponentParameter(14, "ContentTemplate", (RenderFragment)(listado =>
					{
						listado.OpenComponent<RadzenDataGrid<MatriculasAsignaturaDTO>>(15);
						listado.AddComponentParameter(16, "ColumnWidth", "150px");
						listado.AddComponentParameter(17, "AllowFiltering", false);
						listado.AddComponentParameter(18, "AllowPaging", false);
						listado.AddComponentParameter(19, "PageSize", 10);
						// Sorting is on and filtering is off. Columns bind by property-name
						// strings, so renaming a MatriculasAsignaturaDTO property means updating
						// these strings too.
						listado.AddComponentParameter(20, "AllowSorting", true);
						listado.AddComponentParameter(21, "Data", (IEnumerable<MatriculasAsignaturaDTO>)Plan.Asignaturas);
						listado.AddComponentParameter(22, "Columns", (RenderFragment)(columns =>
						{
							// These six columns show the same subject fields that ExportExcel in
							// MatriculasPage writes to each spreadsheet row.
							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(23);
							columns.AddComponentParameter(24, "Property", "Id");
							columns.AddComponentParameter(25, "Title", Loc["COD"].Value);
							columns.CloseComponent();

							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(26);
							columns.AddComponentParameter(27, "Property", "Descripcion");
							columns.AddComponentParameter(28, "Title", Loc["ASIGNATURA"].Value);
							columns.CloseComponent();

							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(29);
							columns.AddComponentParameter(30, "Property", "Creditos");
							columns.AddComponentParameter(31, "Title", Loc["CRÉDITOS"].Value);
							columns.CloseComponent();

							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(32);
							columns.AddComponentParameter(33, "Property", "Tipo");
							columns.AddComponentParameter(34, "Title", Loc["TIPO"].Value);
							columns.CloseComponent();

							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(35);
							columns.AddComponentParameter(36, "Property", "Convocatorias");
							columns.AddComponentParameter(37, "Title", Loc["CONVOCATORIAS"].Value);
							columns.CloseComponent();

							columns.OpenComponent<RadzenDataGridColumn<MatriculasAsignaturaDTO>>(38);
							columns.AddComponentParameter(39, "Property", "Matriculas");
							columns.AddComponentParameter(40, "Title", Loc["Nº MATRÍCULAS"].Value);
							columns.CloseComponent();
						}));
						listado.CloseComponent();
					}));
					cardBody.CloseComponent();
				}));
				element.CloseComponent();
			}));
			builder.CloseComponent();
		}
	}
}
