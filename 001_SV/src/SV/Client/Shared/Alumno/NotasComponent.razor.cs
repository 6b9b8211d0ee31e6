/*
 * Loads the academic years available for a student, lets the user pick one and shows that year's
 * grades through NotasCursoComponent. The year list comes from the student service for the
 * logged-in user, or from the teacher service when TipoDocumento and Documento name a tutee. The
 * selected year id, id_curso, is the state shared by the dropdown and the grades card: changing it
 * re-renders the card with a new IdCurso.
 */
namespace SV.Client.Shared.Alumno;

using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

using Newtonsoft.Json;

using Radzen;
using Radzen.Blazor;

using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.Notas;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class NotasComponent : ComponentBase
{
    [Inject]
    private ProfesoresHttpService profesoresService { get; set; }
    [Inject]
    private EstudiantesHttpService estudiantesService { get; set; }
    [Inject]
    private NotificationService NotificationService { get; set; }
    [Inject]
    private StateContainerService currentState { get; set; }
    [Inject]
    private IStringLocalizer<App> Loc { get; set; } = null!;

    [Parameter]
    public int TipoDocumento { get; set; }

    [Parameter]
    public string Documento { get; set; }

    private List<CursoDTO> cursos { get; set; }

    /// <summary>
    /// Null until the year list arrives, and whenever that list is empty; while it is null or empty
    /// the grades card is not rendered.
    /// </summary>
    private string? id_curso { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // CargarDatos is async void and is not awaited, so this returns at once and the first
        // render runs with cursos still null; CargarDatos calls StateHasChanged itself once the
        // list is in.
        CargarDatos();
    }

    private async void CargarDatos()
    {
        cursos = null;
        id_curso = null;

        var tipodocumento = currentState.GetUsuarioTipoDocumento();
        var documento = currentState.GetUsuarioDocumento();

        // Returns only when both the type and the number are missing, leaving cursos null; if just
        // one of them is missing the request is still made.
        if (tipodocumento <= 0 && string.IsNullOrEmpty(documento)) return;

        ServiceResult<IEnumerable<CursoDTO>> result;
        // A positive TipoDocumento with a non-empty Documento means another person's years are
        // shown, so the teacher service gets both the logged-in user's identity and the target's;
        // otherwise the logged-in user's own years are fetched.
        if (TipoDocumento > 0 && !string.IsNullOrEmpty(Documento))
        {
            result = await profesoresService.GetTutoradoNotasCursosAsync(tipodocumento, documento, TipoDocumento, Documento);
        }
        else
        {
            result = await estudiantesService.GetEstudianteCursosAsync(tipodocumento, documento);
        }

        if (result.Ok)
        {
            cursos = result.Data.ToList();
            // The first year returned is preselected, so the grades card appears without any user
            // input; e.g. years with ids "A" and "B" select "A".
            id_curso = cursos != null && cursos.Count > 0 ? cursos[0].Id : null;
        }
        else
        {
            // On failure the dropdown gets an empty list and id_curso stays null, so no grades
            // card is shown.
            cursos = new List<CursoDTO>();
        }

        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<RadzenCard>(0);
        __builder.AddComponentParameter(1, "class", "mb-2");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<RadzenHeading>(3);
            __builder2.AddComponentParameter(4, "Size", "H3");
            __builder2.AddComponentParameter(5, "Text", (string)Loc["Curso Académico"]);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(6, "\r\n    ");
            __builder2.OpenComponent<RadzenDropDown<string>>(7);
            __builder2.AddComponentParameter(8, "Placeholder", (string)Loc["Selecciona curso"]);
            __builder2.AddComponentParameter(9, "Data", cursos);
            __builder2.AddComponentParameter(10, "TextProperty", "Descripcion");
            __builder2.AddComponentParameter(11, "ValueProperty", "Id");
            __builder2.AddComponentParameter(12, "class", "form-select w-100");
            __builder2.AddComponentParameter(13, "Value", id_curso);
            // Picking another year sets id_curso; the re-render that follows passes it as IdCurso
            // to NotasCursoComponent, whose OnParametersSet then fetches that year's grades.
            __builder2.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => id_curso = __value));
            __builder2.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => id_curso));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        if (!string.IsNullOrEmpty(id_curso))
        {
            __builder.OpenComponent<RadzenCard>(16);
            __builder.AddComponentParameter(17, "class", "p-0");
            __builder.AddAttribute(18, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<NotasCursoComponent>(19);
                __builder2.AddComponentParameter(20, "TipoDocumento", TipoDocumento);
                __builder2.AddComponentParameter(21, "Documento", Documento);
                __builder2.AddComponentParameter(22, "IdCurso", id_curso);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
