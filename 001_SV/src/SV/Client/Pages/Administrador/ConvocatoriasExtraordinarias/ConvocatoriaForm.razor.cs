/*
 * Blazor form component that shows, creates, edits and deletes a ConvocatoriaExtraordinariaDTO
 * inside a dialog, building its markup in code rather than from a Razor template. On start it
 * decides between insert and read-only mode from the incoming Value, then loads courses and types,
 * preselecting the first of each for new records through the captured form reference. The GAPForm
 * renders the fields from BuildCampos and calls back into OnSaveAsync or OnDeleteAsync, which call
 * the HTTP service, notify the user and either close the dialog with true or switch back to
 * read-only.
 */
namespace SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Radzen;
    using SV.Client.Shared.GAPComponents;
    using SV.Client.Shared.TALDALIOComponents;
    using SV.Client.Services;
    using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
    using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
    using SV.SharedMain.DTO.Models.Entidad;
    using TALDALIO.GAP.Client.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Localization;

    /// <summary>
    /// The form reference is only assigned by the component reference capture during rendering, so
    /// code that writes to form._FormModel depends on a render having run first.
    /// </summary>
    public class ConvocatoriaForm: ComponentBase
    {
        private List<TipoBaseDTO> tipos;
        private List<CursoDTO> cursos;
        private GAPForm<ConvocatoriaExtraordinariaDTO> form;
        /// <summary>
        /// Defaults to insert; the GAPForm can change it through ModeChanged, and a successful
        /// update resets it to read-only.
        /// </summary>
        private FormMode currentMode = FormMode.Insert;

        [Inject]
        private DialogService dialogService { get; set; } = null;

        [Inject]
        private NotificationService notificationService { get; set; } = null;

        [Inject]
        private CommonHttpService commonService { get; set; } = null;

        [Inject]
        private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null;

        [Parameter]
        public ConvocatoriaExtraordinariaDTO Value { get; set; }

        /// <summary>
        /// A Value with id 5 opens read-only, while a null Value or one with id 0 stays in insert
        /// mode. Courses load before types, and each load calls StateHasChanged so the select
        /// options refresh as soon as each list arrives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (Value != null && Value.id > 0)
                currentMode = FormMode.ReadOnly;

            await CargarCursos();
            await CargarTipos();
        }

        private async Task CargarCursos()
        {
            cursos = await commonService.GetCursosAsync();

            // Si es Insert, preseleccionar el primero
            if (cursos != null && cursos.Count > 0 && (Value?.id ?? 0) <= 0 && String.IsNullOrEmpty(Value?.curso))
            {
                form._FormModel.curso = cursos.First().Id;
                changeCurso(cursos.First().Id, form._FormModel);
            }

            StateHasChanged();
        }

        private async Task CargarTipos()
        {
            tipos = null;
            tipos = await service.GetTiposAsync();

            // Mirrors the course preselection: this applies only to a new record whose id_tipo is
            // 0 or less, so an existing type is never overwritten.
            if (tipos != null && tipos.Count > 0 && (Value?.id ?? 0) <= 0 && (Value?.id_tipo ?? 0) <= 0)
            {
                form._FormModel.id_tipo = tipos.First().id;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Looks up the course by Id and copies its f_inicio and f_fin into the record's start and
        /// end dates. When no course matches, Find returns null and the dates are left unchanged.
        /// This is called both on preselection and from the course select's Change event.
        /// </summary>
        private void changeCurso(string curso, ConvocatoriaExtraordinariaDTO current)
        {
            var val = cursos.Find(x => x.Id == curso);
            if ((val != null) && (val.Id == curso))
            {
                current.fecha_inicio = val.f_inicio;
                current.fecha_fin = val.f_fin;
            }
        }
        /// <summary>
        /// An id above 0 means the record already exists and is updated; otherwise it is inserted.
        /// </summary>
        private async Task OnSaveAsync(ConvocatoriaExtraordinariaDTO item)
        {
            if (item.id > 0)
            {
                await SaveUpdateAsync(item);
            }
            else
            {
                await SaveCreateAsync(item);
            }
        }

        private async Task SaveUpdateAsync(ConvocatoriaExtraordinariaDTO item)
        {
            var resultado = await service.UpdateAsync(item);

            // The service result counts as a success only when it is non-null with a positive id.
            // On success the dialog stays open and the form returns to read-only; on failure the
            // mode is left as it was.
            if ((resultado != null) && (resultado.id > 0))
            {
                notificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = "Correcto",
                    Detail = "Registro guardado"
                });

                currentMode = FormMode.ReadOnly;
            }
            else notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }

        private async Task SaveCreateAsync(ConvocatoriaExtraordinariaDTO item)
        {
            var resultado = await service.InsertAsync(item);

            if ((resultado != null) && (resultado.id > 0))
            {
                notificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = "Correcto",
                    Detail = "Registro guardado"
                });

                // Unlike an update, a successful insert closes the dialog with true, so the caller
                // receives that value as the dialog result.
                dialogService.Close(true);
            }

            else notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }

        private async Task OnDeleteAsync(ConvocatoriaExtraordinariaDTO item)
        {
            bool resultado = await service.DeleteAsync(item.id);

            // A successful delete closes the dialog with true, as an insert does; a false result
            // leaves it open and shows an error notification.
            if (resultado)
            {
                notificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = "Correcto",
                    Detail = "Registro eliminado"
                });

                dialogService.Close(true);
            }
            else
                notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
        }

        /// <summary>
        /// Sequence numbers 0 to 10 are fixed literals, which lets Blazor's diff match attributes
        /// across renders. The ChildContent lambda receives the form's current model as context and
        /// hands it to BuildCampos, so the fields bind to that object rather than to Value
        /// directly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPForm<ConvocatoriaExtraordinariaDTO>>(0);
            builder.AddAttribute(1, "Model", Value);
            builder.AddAttribute(2, "OnValidSubmitClick", EventCallback.Factory.Create<ConvocatoriaExtraordinariaDTO>(this, OnSaveAsync));
            builder.AddAttribute(3, "OnDeleteClick", EventCallback.Factory.Create<ConvocatoriaExtraordinariaDTO>(this, OnDeleteAsync));
            builder.AddAttribute(4, "ShowEditButton", true);
            builder.AddAttribute(5, "ShowDeleteButton", true);
            builder.AddAttribute(6, "ButtonsPosition", FormPosition.Top);
            builder.AddAttribute(7, "Mode", currentMode);
            // Keeps currentMode in step when the form switches mode itself, for example through
            // the edit button; otherwise the next render would pass the old mode back.
            builder.AddAttribute(8, "ModeChanged", EventCallback.Factory.Create<FormMode>(this, value => currentMode = value));
            builder.AddAttribute(9, "ChildContent", (RenderFragment<ConvocatoriaExtraordinariaDTO>)(context => content => BuildCampos(content, context)));
            builder.AddComponentReferenceCapture(10, value => form = (GAPForm<ConvocatoriaExtraordinariaDTO>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Rows use sequences 0, 10 and 20, and columns within a row use 0, 10 and 20, because
        /// AddRow uses sequence and sequence+1 while AddColumn uses up to sequence+2. Steps of 10
        /// keep these from overlapping.
        /// </summary>
        private void BuildCampos(RenderTreeBuilder builder, ConvocatoriaExtraordinariaDTO context)
        {
            AddRow(builder, 0, row =>
            {
                AddColumn(row, 0, null, col =>
                    AddFormElement(col, "txt_descripcion", (string)Loc["Descripción"], context.descripcion,
                        value => context.descripcion = value, () => context.descripcion));
            });

            AddRow(builder, 10, row =>
            {
                AddColumn(row, 0, 4, col =>
                {
                    // The course select fires two callbacks: ValueChanged stores the new course
                    // Id, and Change runs changeCurso to refill the dates from that course.
                    col.OpenComponent<TALDALIOSelect<string, CursoDTO>>(0);
                    col.AddAttribute(1, "Id", "ddl_curso");
                    col.AddAttribute(2, "Label", (string)Loc["Año Académico"]);
                    col.AddAttribute(3, "Text", context.curso);
                    col.AddAttribute(4, "Options", (IEnumerable<CursoDTO>)cursos);
                    col.AddAttribute(5, "TextProperty", "Descripcion");
                    col.AddAttribute(6, "ValueProperty", "Id");
                    col.AddAttribute(7, "Change", EventCallback.Factory.Create<string>(this, args => changeCurso(args, context)));
                    col.AddAttribute(8, "Value", context.curso);
                    col.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.curso = value));
                    col.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => context.curso));
                    col.CloseComponent();
                });

                AddColumn(row, 10, 8, col =>
                {
                    col.OpenComponent<TALDALIOSelect<int, TipoBaseDTO>>(0);
                    col.AddAttribute(1, "Id", "ddl_tipo");
                    col.AddAttribute(2, "Label", (string)Loc["Tipo"]);
                    col.AddAttribute(3, "Text", context.des_tipo);
                    col.AddAttribute(4, "TextProperty", "descripcion");
                    col.AddAttribute(5, "ValueProperty", "id");
                    col.AddAttribute(6, "Options", (IEnumerable<TipoBaseDTO>)tipos);
                    col.AddAttribute(7, "Value", context.id_tipo);
                    col.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int>(this, value => context.id_tipo = value));
                    col.AddAttribute(9, "ValueExpression", (Expression<Func<int>>)(() => context.id_tipo));
                    col.CloseComponent();
                });
            });

            AddRow(builder, 20, row =>
            {
                AddColumn(row, 0, 4, col =>
                    AddFormElement(col, "txt_fecha_inicio", "Desde", context.fecha_inicio,
                        value => context.fecha_inicio = value, () => context.fecha_inicio));

                AddColumn(row, 10, 4, col =>
                    AddFormElement(col, "txt_fecha_fin", "Hasta", context.fecha_fin,
                        value => context.fecha_fin = value, () => context.fecha_fin));

                // Passing FormMode.ReadOnly here sets this element's Mode explicitly, whatever
                // mode the surrounding form is in.
                AddColumn(row, 20, 4, col =>
                    AddFormElement(col, "sw_activo", "Abierta", context.activo,
                        value => context.activo = value, () => context.activo, FormMode.ReadOnly));
            });
        }

        private static void AddRow(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenComponent<TALDALIORow>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// A null size omits the Size attribute entirely, as in the description column, while the
        /// content always uses sequence+2 so its number does not shift.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, int? size, RenderFragment content)
        {
            builder.OpenComponent<TALDALIOColumn>(sequence);
            if (size.HasValue)
                builder.AddAttribute(sequence + 1, "Size", size);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic wrapper over GAPFormElement that binds one field through the value, setter and
        /// expression triple used for two-way binding. The Mode attribute is added only when a mode
        /// is given, and its sequence number 3 is simply skipped otherwise, keeping the remaining
        /// numbers stable.
        /// </summary>
        private void AddFormElement<TValue>(RenderTreeBuilder builder, string id, string label, TValue value,
            Action<TValue> setter, Expression<Func<TValue>> expression, FormMode? mode = null)
        {
            builder.OpenComponent<GAPFormElement<TValue>>(0);
            builder.AddAttribute(1, "Id", id);
            builder.AddAttribute(2, "Label", label);
            if (mode.HasValue)
                builder.AddAttribute(3, "Mode", mode.Value);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddAttribute(6, "ValueExpression", expression);
            builder.CloseComponent();
        }
    }
}
