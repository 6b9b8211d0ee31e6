/*
 * Loads the selected student's courses, each with its receipts, and shows the receipts of the
 * first course, then swaps the list when another course is picked. The student's document type and
 * number come from the shared state container. If they are missing, or the service returns no
 * courses, an error notification is shown instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad.Recibos;

namespace SV.Client.Pages.Alumno.Recibos;

[Authorize(Roles = "admin,alumno")]
public partial class RecibosPage
{
    #region Injected Services
    [Inject]
    private WeldaFenHttpService service { get; set; }
    [Inject]
    private NotificationService NotificationService { get; set; }
    [Inject]
    private StateContainerService currentState { get; set; }
    #endregion
    #region Attribs
    private List<RecibosReciboDTO> recibos; //Lista de recibos
    List<RecibosCursoDTO> cursos { get; set; }
    string id_curso; //Curso elegido en el desplegable
    #endregion
    #region Public Functions
    protected override async Task OnInitializedAsync()
    {
        // CargarDatos is async void and not awaited, so initialization completes before the data
        // arrives.
        CargarDatos();
        await Task.CompletedTask;
    }
    private async void CargarDatos()
    {
        var tipodocumento = currentState.GetUsuarioTipoDocumento();
        var documento = currentState.GetUsuarioDocumento();
        if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
        {
            var result = await service.GetRecibosCursosAsync(tipodocumento, documento);
            cursos = result.Data?.ToList();
            // A null or empty course list counts as a failure, and the service's message is shown.
            if (cursos != null && cursos.Count > 0)
            {
                var selectedCurso = cursos?.FirstOrDefault();
                if (selectedCurso != null)
                {
                    id_curso = selectedCurso.Id;
                    recibos = selectedCurso.Recibos;
                }
            }
            else
            {
                NotificationService.Notify(NotificationSeverity.Error, result.Message, duration: 3000);
            }
            // This rerender is needed because the data lands after OnInitializedAsync has already
            // returned.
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
    #endregion
    #region Private Functions
    void OnChangeCurso(object value)
    {
        // The list is cleared first, so a course id with no match shows no receipts.
        recibos = null;
        // A null value formats to an empty string, which matches no course.
        string id_curso = $"{value}";
        var selectedCurso = cursos.FirstOrDefault(x => x.Id == id_curso);
        if (selectedCurso != null)
        {
            recibos = selectedCurso.Recibos;
        }
    }
    #endregion
}
