/*
 * Shows a subject's groups in a Radzen data grid, with a loading component until the group list
 * exists. Expanding a row fetches that group's responsible teachers from the service, keyed by
 * active course, current user, subject code and group activity code. The result is stored on the
 * group object itself, so later expansions reuse it. The expanded row template passes that list to
 * CVListaProfesoresComponent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Client.Pages.PDI.CVAsignaturas;

public class CVGruposComponent : ComponentBase
{
    [Parameter] public CVAsignaturaDTO? Asignatura { get; set; }
    [Parameter] public string? CursoActivo { get; set; }

    [Inject] IStringLocalizer<App> Loc { get; set; } = null!;
    [Inject] StateContainerService currentState { get; set; } = null!;
    [Inject] ProfesoresHttpService service { get; set; } = null!;
    [Inject] DialogService dialogService { get; set; } = null!;
    [Inject] NotificationService notificationService { get; set; } = null!;

    RadzenDataGrid<CVGrupoDTO>? gdGrupos;

    /// <summary>
    /// Fetches only when the group has no responsibles yet, so a group whose list came back empty
    /// is fetched again on every expansion. A failed result leaves the list as it was.
    /// </summary>
    async void GrupoExpand(CVGrupoDTO grupo)
    { // Carga lista de profesores responsables

        if (grupo.Responsables == null || grupo.Responsables.Count == 0) {
            // Asignatura is non-null here because the grid only renders once Asignatura.Grupos
            // exists.
            var responsablesResult = await service.GetCVAsignaturaGrupoResponsablesAsync(CursoActivo!, currentState.CurrentUsuario.idg_riu, Asignatura!.codigoAsignatura, grupo.codigoGrupoActividad);
            if (responsablesResult.Ok)
                grupo.Responsables = responsablesResult.Data;
        }

        // Being async void, the grid's callback finishes at the first await and renders before the
        // data arrives, so this second render shows the loaded list.
        StateHasChanged();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A null subject or null group list shows the loader, while an empty list reaches the grid
        // and shows EmptyTemplate.
        if (Asignatura?.Grupos == null)
        {
            __builder.OpenComponent<LoadingComponent>(0);
            __builder.CloseComponent();
            return;
        }

        __builder.OpenComponent<RadzenDataGrid<CVGrupoDTO>>(1);
        __builder.AddComponentParameter(2, "Data", Asignatura!.Grupos);
        __builder.AddComponentParameter(3, "RowExpand", EventCallback.Factory.Create<CVGrupoDTO>(this, GrupoExpand));
        __builder.AddComponentParameter(4, "AllowFiltering", false);
        __builder.AddComponentParameter(5, "AllowSorting", true);
        __builder.AddComponentParameter(6, "AllowColumnResize", true);
        __builder.AddComponentParameter(7, "ColumnWidth", "150px");
        __builder.AddComponentParameter(8, "class", "bg-primary");

        __builder.AddAttribute(9, "EmptyTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(10, "p");
            __builder2.AddAttribute(11, "style", "color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;");
            __builder2.AddContent(12, Loc["No hay datos para mostrar."]);
            __builder2.CloseElement();
        }));

        // Plantilla de fila expandida
        __builder.AddAttribute(13, "Template", (RenderFragment<CVGrupoDTO>)((grupo) => __builder2 =>
        {
            __builder2.OpenComponent<CVListaProfesoresComponent>(14);
            __builder2.AddComponentParameter(15, "Titulo", (string)Loc["Responsables"]);
            // Can still be null while the fetch is pending or after it fails.
            __builder2.AddComponentParameter(16, "Profesores", grupo?.Responsables);
            __builder2.CloseComponent();
        }));

        // Columnas
        __builder.AddAttribute(17, "Columns", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<RadzenDataGridColumn<CVGrupoDTO>>(18);
            // Column properties are matched by name to CVGrupoDTO members, so renaming a DTO
            // property silently breaks this column.
            __builder2.AddComponentParameter(19, "Property", "idGrupoActividad");
            __builder2.AddComponentParameter(20, "Title", (string)Loc["ID"]);
            __builder2.AddComponentParameter(21, "Width", "10%");
            __builder2.CloseComponent();

            __builder2.AddMarkupContent(22, "\r\n            ");
            __builder2.OpenComponent<RadzenDataGridColumn<CVGrupoDTO>>(23);
            __builder2.AddComponentParameter(24, "Property", "nombreGrupoActividad");
            __builder2.AddComponentParameter(25, "Title", (string)Loc["Grupo"]);
            __builder2.AddComponentParameter(26, "Width", "90%");
            __builder2.CloseComponent();
        }));

        __builder.AddComponentReferenceCapture(27, (__value) =>
        {
            gdGrupos = (Radzen.Blazor.RadzenDataGrid<SV.SharedMain.DTO.Models.Entidad.CVGrupoDTO>)__value;
        });

        __builder.CloseComponent();
    }

}
