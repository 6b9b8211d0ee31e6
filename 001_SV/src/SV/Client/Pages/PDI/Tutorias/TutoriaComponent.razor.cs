/*
 * Edits one tutoring-hours record inside a dialog, building its form by hand with
 * RenderTreeBuilder instead of markup. On initialization the record's campus, building and
 * location codes are copied into selection fields and the campus list is loaded. That load in turn
 * loads buildings for the selected campus and then locations for the selected building, and
 * changing a campus or building clears the lower levels and reloads them. On submit the chosen
 * campus, building and location objects are copied back into the record's flat fields, and the
 * record is then updated or created through the PDI HTTP service. Delete asks for confirmation
 * first, and both paths close the dialog with true on success and show a notification either way.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Microsoft.AspNetCore.Components.Forms;
using Radzen.Blazor;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Localization;
using TALDALIO.GAP.Client.Helpers;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad;
using static System.Runtime.InteropServices.JavaScript.JSType;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.Extensions;



namespace SV.Client.Pages.PDI.Tutorias
{
    public class TutoriaComponent : ComponentBase
    {
        /// <summary>
        /// Supplies the logged-in user whose idg_riu owns a newly created record; updates and
        /// deletes use the record's own idg_riu instead.
        /// </summary>
        [Inject]
        StateContainerService currentState { get; set; } = null;

        [Inject]
        NotificationService notificationService { get; set; } = null;

        [Inject]
        CommonHttpService commonService { get; set; } = null;

        /// <summary>
        /// Sends the create, update and delete requests; each returns a result whose Ok flag
        /// decides success.
        /// </summary>
        [Inject]
        WeldaFenPDIHttpService service { get; set; } = null;

        [Inject]
        DialogService dialogService { get; set; } = null;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;

        /// <summary>
        /// Record being edited, passed to the form as its Model. A cod_horario_tutoria above zero
        /// marks a stored record, which opens read-only and is updated rather than created on
        /// submit.
        /// </summary>
        [Parameter]
        public HorarioTutoriaDTO Value { get; set; }

        /// <summary>
        /// Option lists for the three cascading selects. Each loader replaces its list with a new
        /// sorted one, and buildings and locations become empty lists rather than null when nothing
        /// is loaded.
        /// </summary>
        private List<CampusDTO> campusAsignables;
        private List<EdificioDTO> edificiosAsignables;
        private List<EdificioUbicacionDTO> ubicacionesAsignables;
        /// <summary>
        /// Keys chosen in the cascading selects, seeded from Value and bound two-way to each
        /// select's Value. They decide which buildings and locations get loaded, while submit reads
        /// the record's Campus, Edificio and Ubicacion objects instead.
        /// </summary>
        private int selectedIdCampus;
        private string selectedCodEdificio;
        private string selectedCodUbicacion;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the form has rendered.
        /// </summary>
        private GAPForm<HorarioTutoriaDTO> form;



        /// <summary>
        /// Mode handed to GAPForm; it starts as Insert and is overwritten by the form's ModeChanged
        /// callback.
        /// </summary>
        FormMode currentMode = FormMode.Insert;

        /// <summary>
        /// Localized copy of the weekday constants, one entry per key in Constantes.DiasSemana.
        /// </summary>
        private List<DiaSemana> diasSemana;

        /// <summary>
        /// Sets the starting mode and selections, then starts the campus cascade without awaiting
        /// it, so the first render can happen before the lists arrive; each loader calls
        /// StateHasChanged when it finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Example: a Value with cod_horario_tutoria 15 opens read-only, while a null Value or
            // a code of 0 keeps Insert.
            if (Value != null && Value.cod_horario_tutoria > 0) currentMode = FormMode.ReadOnly;

            // A null Value leaves campus 0 and null codes, which makes the building and location
            // lists load empty.
            selectedIdCampus = Value?.id_campus ?? 0;
            selectedCodEdificio = Value?.cod_edificio;
            selectedCodUbicacion = Value?.cod_ubicacion;


            CargarCampus();


            diasSemana = new List<DiaSemana>();
            foreach (var dia in Constantes.DiasSemana)
            {
                // Each description is the localized text for the constant's value, kept under the
                // same key.
                diasSemana.Add(new DiaSemana { id = dia.Key, des= Loc[dia.Value] });
            }

        }

        /// <summary>
        /// Loads every campus, sorts them by name, then triggers the building load for the current
        /// campus selection.
        /// </summary>
        private async Task CargarCampus()
        {

            campusAsignables = await commonService.GetCampusAsync();

            // ordenamos alfabeticamente
            if (campusAsignables != null) campusAsignables = campusAsignables.OrderBy(x => x.des_campus).ToList();

            // Not awaited, so the StateHasChanged below repaints the campus list while the
            // buildings are still loading.
            CargarEdificios(selectedIdCampus);

            StateHasChanged();
        }

        /// <summary>
        /// Reloads buildings for the given campus, then the locations for the current building. A
        /// campus id of 0 or less skips the request and yields an empty list.
        /// </summary>
        private async Task CargarEdificios(int id_campus)
        {

            // Cleared first so the previous campus's buildings don't survive a skipped request or
            // a null result.
            edificiosAsignables = null;
            if (id_campus > 0)
            {
                edificiosAsignables = await commonService.GetEdificiosAsync(id_campus);
            }



            // From here on the list is non-null, so the select always receives a list.
            if (edificiosAsignables == null) edificiosAsignables = new();

            // ordenamos alfabeticamente
            if (edificiosAsignables != null) edificiosAsignables = edificiosAsignables.OrderBy(x => x.des_edificio).ToList();


            // Reads the selectedIdCampus and selectedCodEdificio fields rather than the id_campus
            // argument, and is not awaited.
            CargarUbicaciones(selectedIdCampus, selectedCodEdificio);
            StateHasChanged();
        }


        /// <summary>
        /// Requests locations only when the campus id is above zero and the building code is
        /// non-empty; for example, campus 3 with a null building code gives an empty list without
        /// any request.
        /// </summary>
        private async Task CargarUbicaciones(int id_campus, string cod_edificio)
        {

            ubicacionesAsignables = null;
            if (id_campus > 0 && !string.IsNullOrEmpty(cod_edificio))
            {
                ubicacionesAsignables = await commonService.GetEdificioUbicacionesAsync(id_campus,cod_edificio);
            }


            if (ubicacionesAsignables == null) ubicacionesAsignables = new();

            // ordenamos alfabeticamente
            if (ubicacionesAsignables != null) ubicacionesAsignables = ubicacionesAsignables.OrderBy(x => x.des_ubicacion).ToList();

            StateHasChanged();
        }


        /// <summary>
        /// Handles the campus select's Change event, ignoring its argument and reading the new id
        /// from selectedIdCampus, so it relies on ValueChanged having stored it. Building and
        /// location codes are cleared because they belong to the old campus, and the building
        /// reload then empties the locations because the building code is now null.
        /// </summary>
        private void ChangeCampus(object selected)
        {
            selectedCodEdificio = null;
            selectedCodUbicacion = null;
            CargarEdificios(selectedIdCampus);
        }

        /// <summary>
        /// Handles the building select's Change event: clears the location code and reloads
        /// locations for the stored campus and building codes, ignoring the argument.
        /// </summary>
        private void ChangeEdificio(EdificioDTO selected)
        {
            selectedCodUbicacion = null;
            CargarUbicaciones(selectedIdCampus, selectedCodEdificio);
        }

        /// <summary>
        /// Receives the form's model once validation has passed.
        /// </summary>
        private async Task HandleValidSubmit(HorarioTutoriaDTO item)
        {

            // The flat key and description fields sent to the server come from the selected
            // objects, not from the selection fields; a select left empty writes null.
            item.id_campus = item.Campus?.id_campus;
            item.cod_edificio = item.Edificio?.cod_edificio;
            item.des_edificio = item.Edificio?.des_edificio;
            item.cod_ubicacion = item.Ubicacion?.cod_ubicacion;
            item.des_ubicacion = item.Ubicacion?.des_ubicacion;

            // Example: cod_horario_tutoria 15 updates that record under the record's own idg_riu,
            // while 0 creates a new one under the current user's idg_riu.
            var result = item.cod_horario_tutoria > 0 ?
                await service.UpdateProfesorTutoriaAsync(item.idg_riu, item.cod_horario_tutoria, item) :
                await service.CreateProfesorTutoriaAsync(currentState.CurrentUsuario.idg_riu, item);

            // Only a non-null result with Ok set closes the dialog and returns true to the caller;
            // otherwise the dialog stays open with an error message.
            if (result != null && result.Ok) { notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" }); dialogService.Close(true); }
            else notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });

        }

        /// <summary>
        /// Deletes the given record after the user confirms.
        /// </summary>
        private async Task OnDeleteAsync(HorarioTutoriaDTO item)
        {
            var aceptado = await dialogService.Confirm("Te dispones a eliminar este registro, ¿Deseas continuar?", "Confirmación de aliminación", new ConfirmOptions() { OkButtonText = "Si", CancelButtonText = "No" });

            // Confirm yields a nullable bool, so both a dismissed dialog (null) and No (false)
            // cancel.
            if (aceptado.HasValue && aceptado.Value)
            {
                var result = await service.DeteleProfesorTutoriaAsync(item.idg_riu, item.cod_horario_tutoria, item);

                if (result != null && result.Ok) { notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" }); dialogService.Close(true); }
                else notificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
            }
        }

        /// <summary>
        /// Builds the component as a single GAPForm over Value. The sequence numbers are fixed
        /// literals per call site, which Blazor's diffing expects between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GAPForm<HorarioTutoriaDTO>>(0);
            builder.AddComponentParameter(1, "Model", Value);
            builder.AddComponentParameter(2, "OnValidSubmitClick", EventCallback.Factory.Create<HorarioTutoriaDTO>(this, HandleValidSubmit));
            builder.AddComponentParameter(3, "OnDeleteClick", EventCallback.Factory.Create<HorarioTutoriaDTO>(this, OnDeleteAsync));
            builder.AddComponentParameter(4, "ShowEditButton", true);
            builder.AddComponentParameter(5, "ShowDeleteButton", true);
            builder.AddComponentParameter(6, "ButtonsPosition", FormPosition.Both);
            builder.AddComponentParameter(7, "Mode", currentMode);
            // Keeps currentMode in step when the form switches mode itself, so later renders pass
            // the form's own choice back instead of resetting it.
            builder.AddComponentParameter(8, "ModeChanged", EventCallback.Factory.Create<FormMode>(this, mode => currentMode = mode));
            // The form supplies its model as context, and BuildFormContent writes into the
            // fragment's own builder.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment<HorarioTutoriaDTO>)(context => content => BuildFormContent(content, context)));
            builder.AddComponentReferenceCapture(142, reference => form = (GAPForm<HorarioTutoriaDTO>)reference);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the help text, the active, Teams, weekday and time fields, the three cascading
        /// location selects and two free-text fields, all bound to the context record.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder, HorarioTutoriaDTO context)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "alert alert-info mb-3");
            builder.OpenElement(12, "h3");
            builder.AddContent(13, Loc["Información"].Value);
            builder.CloseElement();
            builder.OpenElement(15, "p");
            builder.AddContent(16, Loc["La ubicación de su tutoría se basa en la codificación de Campus, Edificio y Ubicación. En el caso de que no se liste su ubicación, póngase en contacto con su administrador de centro y rellene el valor de “Codificación de ubicación alternativa”."].Value);
            builder.CloseElement();
            builder.OpenElement(18, "p");
            builder.AddContent(19, Loc["Si no quiere que una tutoría sea visible por parte de los/las estudiantes, puede ocultarla desactivando el check de “Activa”."].Value);
            builder.CloseElement();
            builder.OpenElement(21, "p");
            builder.AddContent(22, Loc["Para indicar a los/las estudiantes que esta tutoría admite conexión por Teams, debe activar el check “Admite Teams”."].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row mb-3");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-12 col-lg-2 rz-switch-success");
            // AddFormElement uses sequence numbers from its start up to start+5, so 28 takes 28 to
            // 33 and the next div starts at 35.
            AddFormElement(builder, 28, "sw_activa", "Activa", context.activa, value => context.activa = value, () => context.activa);
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-12 col-lg-2 rz-switch-success");
            AddFormElement(builder, 37, "sw_teams", "Admite Teams", context.tutoria_online, value => context.tutoria_online = value, () => context.tutoria_online);
            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-12 col-lg-2");
            // The weekday select lists the Constantes.DiasSemana pairs directly, showing each
            // Value and storing its Key in context.dia.
            builder.OpenComponent<TALDALIOFormSelectV2<string, KeyValuePair<string, string>>>(46);
            builder.AddComponentParameter(47, "Id", "ddl_dia");
            builder.AddComponentParameter(48, "Label", Loc["Día de la semana"].Value);
            builder.AddComponentParameter(49, "Options", Constantes.DiasSemana.ToList());
            builder.AddComponentParameter(50, "TextProperty", "Value");
            builder.AddComponentParameter(51, "ValueProperty", "Key");
            builder.AddComponentParameter(52, "Value", context.dia);
            builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.dia = value));
            builder.AddComponentParameter(54, "ValueExpression", (Expression<Func<string>>)(() => context.dia));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "col-12 col-lg-3");
            AddFormElement(builder, 58, "t_hora_inicio", "Desde", context.hora_inicio, value => context.hora_inicio = value, () => context.hora_inicio);
            builder.CloseElement();

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "col-12 col-lg-3");
            AddFormElement(builder, 67, "t_hora_fin", "Hasta", context.hora_fin, value => context.hora_fin = value, () => context.hora_fin);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "row");

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "col-12");
            // Campus select bound two ways: Value to selectedIdCampus, which drives the cascade,
            // and SelectedItem to context.Campus, which submit reads. Its Change event runs
            // ChangeCampus.
            builder.OpenComponent<TALDALIOFormSelectV2<int, CampusDTO>>(78);
            builder.AddComponentParameter(79, "Id", "ddl_campus");
            builder.AddComponentParameter(80, "Label", Loc["Campus"].Value);
            builder.AddComponentParameter(81, "Options", campusAsignables);
            builder.AddComponentParameter(82, "TextProperty", "des_campus");
            builder.AddComponentParameter(83, "ValueProperty", "id_campus");
            builder.AddComponentParameter(84, "Change", EventCallback.Factory.Create<CampusDTO>(this, ChangeCampus));
            builder.AddComponentParameter(85, "Value", selectedIdCampus);
            builder.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<int>(this, value => selectedIdCampus = value));
            builder.AddComponentParameter(87, "ValueExpression", (Expression<Func<int>>)(() => selectedIdCampus));
            builder.AddComponentParameter(88, "SelectedItem", context.Campus);
            builder.AddComponentParameter(89, "SelectedItemChanged", EventCallback.Factory.Create<CampusDTO>(this, value => context.Campus = value));
            builder.AddComponentParameter(90, "SelectedItemExpression", (Expression<Func<CampusDTO>>)(() => context.Campus));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "col-12");
            // Works like the campus select; its options come from edificiosAsignables and its
            // Change event reloads the locations.
            builder.OpenComponent<TALDALIOFormSelectV2<string, EdificioDTO>>(94);
            builder.AddComponentParameter(95, "Id", "ddl_edificio");
            builder.AddComponentParameter(96, "Label", Loc["Edificio"].Value);
            builder.AddComponentParameter(97, "Options", edificiosAsignables);
            builder.AddComponentParameter(98, "TextProperty", "des_edificio");
            builder.AddComponentParameter(99, "ValueProperty", "cod_edificio");
            builder.AddComponentParameter(100, "Change", EventCallback.Factory.Create<EdificioDTO>(this, ChangeEdificio));
            builder.AddComponentParameter(101, "Value", selectedCodEdificio);
            builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCodEdificio = value));
            builder.AddComponentParameter(103, "ValueExpression", (Expression<Func<string>>)(() => selectedCodEdificio));
            builder.AddComponentParameter(104, "SelectedItem", context.Edificio);
            builder.AddComponentParameter(105, "SelectedItemChanged", EventCallback.Factory.Create<EdificioDTO>(this, value => context.Edificio = value));
            builder.AddComponentParameter(106, "SelectedItemExpression", (Expression<Func<EdificioDTO>>)(() => context.Edificio));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "col-12");
            // Has no Change handler because no other list depends on the chosen location.
            builder.OpenComponent<TALDALIOFormSelectV2<string, EdificioUbicacionDTO>>(110);
            builder.AddComponentParameter(111, "Id", "ddl_ubicacion");
            builder.AddComponentParameter(112, "Label", Loc["Ubicación"].Value);
            builder.AddComponentParameter(113, "Options", ubicacionesAsignables);
            builder.AddComponentParameter(114, "TextProperty", "des_ubicacion");
            builder.AddComponentParameter(115, "ValueProperty", "cod_ubicacion");
            builder.AddComponentParameter(116, "Value", selectedCodUbicacion);
            builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCodUbicacion = value));
            builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<string>>)(() => selectedCodUbicacion));
            builder.AddComponentParameter(119, "SelectedItem", context.Ubicacion);
            builder.AddComponentParameter(120, "SelectedItemChanged", EventCallback.Factory.Create<EdificioUbicacionDTO>(this, value => context.Ubicacion = value));
            builder.AddComponentParameter(121, "SelectedItemExpression", (Expression<Func<EdificioUbicacionDTO>>)(() => context.Ubicacion));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "row");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "col-12");
            // Passing null as the label skips the Label parameter.
            AddFormElement(builder, 127, "txt_ubicacion_alternativa", null, context.ubicacion_alternativa, value => context.ubicacion_alternativa = value, () => context.ubicacion_alternativa);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "row");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "col-12");
            AddFormElement(builder, 137, "txt_observaciones", null, context.observaciones, value => context.observaciones = value, () => context.observaciones);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a GAPFormElement typed by the value, with two-way binding built from the setter
        /// and the expression. It reserves sequence to sequence+5 even when the label is omitted;
        /// for example, 58 spans 58 to 63.
        /// </summary>
        private void AddFormElement<T>(RenderTreeBuilder builder, int sequence, string id, string label, T value, Action<T> setValue, Expression<Func<T>> valueExpression)
        {
            builder.OpenComponent<GAPFormElement<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Id", id);
            // Label keeps its own sequence slot, so leaving it out leaves a gap rather than
            // shifting the later parameters.
            if (label != null) builder.AddComponentParameter(sequence + 2, "Label", label);
            builder.AddComponentParameter(sequence + 3, "Value", value);
            builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.AddComponentParameter(sequence + 5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }


        /// <summary>
        /// Pairs a weekday key with its localized description for diasSemana.
        /// </summary>
        private class DiaSemana
        {
            public string id { get; set; }
            public string des { get; set; }
        }

    }
}
