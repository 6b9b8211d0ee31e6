/*
 * Shows the personal data of the person whose document type and number are held in
 * StateContainerService, and lets one section of it be saved. On initialization CargarDatosAsync
 * fetches the profile photo and the PersonaDTO into base64Imagen and datos, and BuildRenderTree
 * passes datos as the model of two forms. The first form is always read-only and lays out
 * identity, birth and family-residence data through BuildDatosPersonales and the AddFormElement,
 * AddField and AddSelect helpers. The second form holds the social-security number, follows
 * currentMode through its mode binding, and hands submitted models to OnSubmitAsync. The residence
 * selects take their options from paises through GetProvincias and GetLocalidades, chained by the
 * chosen country and province ids.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared.GAPComponents;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Pages.Alumno.DatosPersonales
{
    /// <summary>
    /// The route takes no parameters, so the person shown is decided by StateContainerService and
    /// not by the URL.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "admin,gestor,alumno")]
    [Route("/alumno/datospersonales")]
    public class DatosPersonalesPage : ComponentBase
    {
        [Inject] StateContainerService currentState { get; set; } = null!;
        [Inject] IStringLocalizer<App> Loc { get; set; } = null!;
        [Inject] NotificationService? notificationService { get; set; } = null;
        [Inject] CommonHttpService serviceCommon { get; set; } = null!;
        [Inject] SV.Client.Services.WeldaFenHttpService service { get; set; } = null!;

        /// <summary>
        /// Used only by the second form, since the first is always given ReadOnly. It is written
        /// back by the form through ModeChanged and by OnSubmitAsync, which sets Busy during a save
        /// and then ReadOnly or Edit.
        /// </summary>
        private TALDALIO.GAP.Client.Helpers.FormMode currentMode = TALDALIO.GAP.Client.Helpers.FormMode.ReadOnly;
        /// <summary>
        /// Reset to null at the start of each CargarDatosAsync and assigned from result.Data
        /// afterwards, even when the service reports failure.
        /// </summary>
        private PersonaDTO datos;
        private string base64Imagen;

        private List<DatosPersonalesTipoViaDTO> tiposVias;
        /// <summary>
        /// Country tree (countries, their provinces, their localities) behind the residence
        /// selects; while it is null or empty, GetProvincias and GetLocalidades return null.
        /// </summary>
        private List<DatosPersonalesPaisDTO> paises;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h2");
            builder.AddContent(1, Loc["Datos Personales"].Value);
            builder.CloseElement();
            builder.OpenComponent<RadzenCard>(2);
            builder.AddComponentParameter(3, "class", "m-3");
            // Sequence numbers restart at 0 here because the fragment's frames form their own
            // region, separate from the outer builder's 0 to 5.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<GAPForm<PersonaDTO>>(0);
                card.AddComponentParameter(1, "Model", datos);
                card.AddComponentParameter(2, "Mode", FormMode.ReadOnly);
                card.AddComponentParameter(3, "ButtonsPosition", FormPosition.None);
                card.AddComponentParameter(4, "ShowEditButton", false);
                card.AddComponentParameter(5, "ShowWrapper", false);
                // The form hands its model in as context, so the section binds to that instance
                // rather than reading the datos field directly.
                card.AddAttribute(6, "ChildContent", (RenderFragment<PersonaDTO>)(context => form => BuildDatosPersonales(form, context)));
                card.CloseComponent();

                card.OpenComponent<TALDALIOForm<PersonaDTO>>(7);
                card.AddComponentParameter(8, "Model", datos);
                card.AddComponentParameter(9, "ButtonsPosition", FormPosition.Bottom);
                // The edit button appears only once loaded data has a non-empty Nombre, which
                // keeps it hidden during loading and when the fetch returned nothing usable.
                card.AddComponentParameter(10, "ShowEditButton", datos != null && !string.IsNullOrEmpty(datos.DatosPersonales?.Nombre));
                card.AddComponentParameter(11, "OnValidSubmitClick", EventCallback.Factory.Create<PersonaDTO>(this, OnSubmitAsync));
                card.AddComponentParameter(12, "ShowWrapper", false);
                card.AddComponentParameter(13, "Mode", currentMode);
                // Storing the form's new mode keeps the next render from passing the old
                // currentMode back and reverting, for example, a switch to Edit.
                card.AddComponentParameter(14, "ModeChanged", EventCallback.Factory.Create<FormMode>(this, value => currentMode = value));
                card.AddAttribute(15, "ChildContent", (RenderFragment<PersonaDTO>)(context => form => BuildSeguridadSocial(form, context)));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            // Fixed notice added after the card as raw markup, at outer sequence 5, following the
            // card's 2 to 4.
            builder.AddMarkupContent(5, "<div class=\"alert alert-info mt-3\"><p>\r\n        Los datos recogidos en este formulario serán tratados por la Universidad Ejemplo para la organización de la Docencia y el Estudio,\r\n        así como para el ejercicio de las demás funciones propias del Servicio Público de la Educación Superior, reguladas en la\r\n        Ley Orgánica de Universidades y los Estatutos de la Universidad.\r\n    </p>\r\n    <p>\r\n        Puede consultar la Política de privacidad y Protección de datos personales en este enlace\r\n        <a href=\"https://www.university.example/legal/informacion-legal/proteccion-datos\" target=\"_blank\">https://www.university.example/legal/informacion-legal/proteccion-datos</a></p></div>");
        }

        private void BuildDatosPersonales(RenderTreeBuilder builder, PersonaDTO context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-lg-6 col-xl-4");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-12 mb-2");
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "class", "rounded float-left mr-3");
            builder.AddAttribute(10, "style", "width:250px");
            // base64Imagen first holds the default profile image and is then replaced by the
            // fetched photo, when there is one. The data URI always declares PNG, whatever the
            // content is.
            builder.AddAttribute(11, "src", "data:image/png;base64," + base64Imagen);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-12 mb-2");
            builder.OpenElement(14, "div");
            builder.AddContent(15, Loc["e-Mail institucional"].Value);
            builder.CloseElement();
            builder.OpenElement(16, "strong");
            builder.AddContent(17, currentState.GetUsuarioEmail());
            builder.CloseElement();
            builder.CloseElement();
            // Same condition as the edit button, so the account link and the button show or hide
            // together.
            if (datos != null && !string.IsNullOrEmpty(datos.DatosPersonales?.Nombre))
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "col-12");
                builder.OpenElement(20, "a");
                builder.AddAttribute(21, "class", "btn btn-primary");
                builder.AddAttribute(22, "href", "https://accounts.university.example/credenciales/datosUsuario.aspx");
                builder.AddAttribute(23, "target", "_blank");
                builder.AddContent(24, Loc["Configurar mi cuenta"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-12 col-lg-6 col-xl-8");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-12 col-md-6");
            builder.OpenElement(31, "h2");
            builder.AddAttribute(32, "class", "color");
            builder.AddContent(33, Loc["Información personal"].Value);
            builder.CloseElement();
            // Shown read-only, but each name part still gets a change callback that writes into
            // context.DatosPersonales and an expression naming that property.
            builder.OpenComponent<GAPFormNombreCompleto>(34);
            builder.AddComponentParameter(35, "Label", Loc["Estudiante"].Value);
            builder.AddComponentParameter(36, "Mode", FormMode.ReadOnly);
            builder.AddComponentParameter(37, "Nombre", context.DatosPersonales.Nombre);
            builder.AddComponentParameter(38, "NombreChanged", EventCallback.Factory.Create<string>(this, value => context.DatosPersonales.Nombre = value));
            builder.AddComponentParameter(39, "NombreExpression", (Expression<Func<string>>)(() => context.DatosPersonales.Nombre));
            builder.AddComponentParameter(40, "Apellido1", context.DatosPersonales.Apellido1);
            builder.AddComponentParameter(41, "Apellido1Changed", EventCallback.Factory.Create<string>(this, value => context.DatosPersonales.Apellido1 = value));
            builder.AddComponentParameter(42, "Apellido1Expression", (Expression<Func<string>>)(() => context.DatosPersonales.Apellido1));
            builder.AddComponentParameter(43, "Apellido2", context.DatosPersonales.Apellido2);
            builder.AddComponentParameter(44, "Apellido2Changed", EventCallback.Factory.Create<string>(this, value => context.DatosPersonales.Apellido2 = value));
            builder.AddComponentParameter(45, "Apellido2Expression", (Expression<Func<string>>)(() => context.DatosPersonales.Apellido2));
            builder.CloseComponent();
            // Callers step the sequence by ten because AddFormElement uses sequence through
            // sequence+6; 50 takes 50 to 56, which leaves room before 60.
            AddFormElement(builder, 50, Loc["Documento identidad"].Value, null, context.DatosPersonales.Documento.NumeroDocumento,
                value => context.DatosPersonales.Documento.NumeroDocumento = value, () => context.DatosPersonales.Documento.NumeroDocumento);
            AddFormElement(builder, 60, Loc["Nacionalidad"].Value, null, context.Nacionalidad,
                value => context.Nacionalidad = value, () => context.Nacionalidad);
            AddFormElement(builder, 70, Loc["e-Mail personal"].Value, "txt_id_email", context.Email,
                value => context.Email = value, () => context.Email);
            AddFormElement(builder, 80, Loc["Móvil"].Value, "txt_id_movil", context.Movil,
                value => context.Movil = value, () => context.Movil);
            builder.CloseElement();

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "col-12 col-md-6");
            builder.AddMarkupContent(92, "<h2 class=\"color\">Datos de nacimiento</h2>");
            builder.OpenElement(93, "fieldset");
            // The type argument is spelled out so the element is built as GAPFormElement<DateTime>
            // for the birth date.
            AddFormElement<DateTime>(builder, 100, Loc["Fecha"].Value, null, context.NacimientoFecha,
                value => context.NacimientoFecha = value, () => context.NacimientoFecha);
            AddFormElement(builder, 110, Loc["País"].Value, null, context.NacimientoPais,
                value => context.NacimientoPais = value, () => context.NacimientoPais);
            AddFormElement(builder, 120, Loc["Provincia"].Value, null, context.NacimientoProvincia,
                value => context.NacimientoProvincia = value, () => context.NacimientoProvincia);
            AddFormElement(builder, 130, Loc["Municipio"].Value, null, context.NacimientoMunicipio,
                value => context.NacimientoMunicipio = value, () => context.NacimientoMunicipio);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "m-3");
            builder.OpenElement(142, "h2");
            builder.AddAttribute(143, "class", "color");
            builder.AddContent(144, Loc["Residencia Familiar"].Value);
            builder.CloseElement();
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "row");
            // AddField uses sequence through sequence+3, so 150 takes 150 to 153 and 155 takes 155
            // to 158. The widths 9 and 3 add up to 12 and share one row.
            AddField(builder, 150, Loc["Dirección"].Value, context.DatosFamiliares.Residencia.DireccionCompleta, 9);
            AddField(builder, 155, Loc["Teléfono"].Value, context.DatosFamiliares.Residencia.Tefefono, 3);
            builder.CloseElement();
            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "row");
            builder.OpenElement(162, "div");
            builder.AddAttribute(163, "class", "col-12 col-sm-6 col-md-4 col-lg-3");
            // AddSelect uses sequence through sequence+10, so 165 reaches 175 and the next free
            // block starts at 182.
            AddSelect(builder, 165, Loc["País"].Value, "ddl_pais", context.DatosFamiliares.Residencia.Pais, paises,
                context.DatosFamiliares.Residencia.IdPais,
                value => context.DatosFamiliares.Residencia.IdPais = value, () => context.DatosFamiliares.Residencia.IdPais);
            builder.CloseElement();
            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "col-12 col-sm-6 col-md-4 col-lg-3");
            AddFormElement(builder, 182, Loc["C.P."].Value, "txt_cp", context.DatosFamiliares.Residencia.CP,
                value => context.DatosFamiliares.Residencia.CP = value, () => context.DatosFamiliares.Residencia.CP);
            builder.CloseElement();
            builder.OpenElement(190, "div");
            builder.AddAttribute(191, "class", "col-12 col-sm-6 col-md-4 col-lg-3");
            // The province options come from the current IdPais, so changing the country through
            // its callback changes this list on the next render.
            AddSelect(builder, 192, Loc["Provincia"].Value, "ddl_provincia", context.DatosFamiliares.Residencia.Provincia,
                GetProvincias(context.DatosFamiliares.Residencia.IdPais),
                context.DatosFamiliares.Residencia.IdProvincia,
                value => context.DatosFamiliares.Residencia.IdProvincia = value, () => context.DatosFamiliares.Residencia.IdProvincia);
            builder.CloseElement();
            builder.OpenElement(210, "div");
            builder.AddAttribute(211, "class", "col-12 col-sm-6 col-md-4 col-lg-3");
            // Needs both ids; for a country with no matching province, GetLocalidades returns null
            // and the select gets no options.
            AddSelect(builder, 212, Loc["Municipio"].Value, "ddl_municipio", context.DatosFamiliares.Residencia.Municipio,
                GetLocalidades(context.DatosFamiliares.Residencia.IdPais, context.DatosFamiliares.Residencia.IdProvincia),
                context.DatosFamiliares.Residencia.IdMunicipio,
                value => context.DatosFamiliares.Residencia.IdMunicipio = value, () => context.DatosFamiliares.Residencia.IdMunicipio);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the second form's only field. Its two-way binding writes into the form's model,
        /// and submitting passes that whole PersonaDTO to OnSubmitAsync.
        /// </summary>
        private void BuildSeguridadSocial(RenderTreeBuilder builder, PersonaDTO context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-3");
            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class", "color");
            builder.AddContent(4, Loc["Seguridad Social"].Value);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row mt-2");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-12");
            builder.OpenComponent<TALDALIOFormField<string>>(9);
            builder.AddComponentParameter(10, "Label", Loc["Número de afiliación"].Value);
            builder.AddComponentParameter(11, "Value", context.nuss);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.nuss = value));
            builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => context.nuss));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one GAPFormElement in read-only mode. ValueChanged writes the new value through
        /// setValue into the model, and ValueExpression names the model property the way Blazor
        /// input components expect.
        /// </summary>
        private void AddFormElement<TValue>(RenderTreeBuilder builder, int sequence, string label, string? id, TValue value,
            Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<GAPFormElement<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            // When id is null, sequence+2 is skipped. That gap is harmless because sequence
            // numbers only need to rise and stay the same at each call site.
            if (id != null)
                builder.AddComponentParameter(sequence + 2, "Id", id);
            builder.AddComponentParameter(sequence + 3, "Mode", FormMode.ReadOnly);
            builder.AddComponentParameter(sequence + 4, "Value", value);
            builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(sequence + 6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Display-only field with no change callback, so nothing shown through it can be written
        /// back to the model.
        /// </summary>
        private static void AddField<TValue>(RenderTreeBuilder builder, int sequence, string label, TValue value, int cols)
        {
            builder.OpenComponent<TALDALIOField<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Value", value);
            builder.AddComponentParameter(sequence + 3, "Size", cols);
            builder.CloseComponent();
        }

        /// <summary>
        /// Read-only select whose current value is the id string selectedItem, while
        /// selectedItemText supplies the text shown for it.
        /// </summary>
        private void AddSelect<TItem>(RenderTreeBuilder builder, int sequence, string label, string id, string selectedItemText,
            List<TItem> options, string selectedItem, Action<string> setSelectedItem, Expression<Func<string>> selectedItemExpression)
        {
            builder.OpenComponent<TALDALIOFormSelect<TItem, string>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Id", id);
            builder.AddComponentParameter(sequence + 3, "SelectedItemText", selectedItemText);
            builder.AddComponentParameter(sequence + 4, "Options", options);
            // Names the option properties read as value and as text. Id is also what GetProvincias
            // and GetLocalidades match against.
            builder.AddComponentParameter(sequence + 5, "ValueProperty", "Id");
            builder.AddComponentParameter(sequence + 6, "TextProperty", "Nombre");
            builder.AddComponentParameter(sequence + 7, "Mode", FormMode.ReadOnly);
            builder.AddComponentParameter(sequence + 8, "SelectedItem", selectedItem);
            builder.AddComponentParameter(sequence + 9, "SelectedItemChanged", EventCallback.Factory.Create<string>(this, setSelectedItem));
            builder.AddComponentParameter(sequence + 10, "SelectedItemExpression", selectedItemExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// CargarDatosAsync calls StateHasChanged on its own, before the fetch and after it, so it
        /// runs on the renderer's dispatcher.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await CargarDatosAsync();
        }

        private async Task CargarDatosAsync()
        {

            // The default image and a null datos are rendered first, so the page shows the
            // placeholder photo and hides the edit button and account link until data arrives.
            base64Imagen = serviceCommon.DefaultProfileImage;
            datos = null!;
            StateHasChanged();
            int tipodocumento = currentState.GetUsuarioTipoDocumento();
            string documento = currentState.GetUsuarioDocumento();

            // A null photo result leaves the default image in place. This request runs before the
            // document check below, so it is made even when no person is selected.
            base64Imagen = await serviceCommon.GetFotoBase64Async(tipodocumento, documento) ?? base64Imagen;

            // Personal data is requested only for a positive document type and a non-empty number.
            // With type 0, for example, the request is skipped, an error is notified and datos
            // stays null.
            if (tipodocumento > 0 && !string.IsNullOrEmpty(documento))
            {
                SV.SharedMain.DTO.Comun.ServiceResult<PersonaDTO> result = await service.GetDatosPersonalesAsync(tipodocumento, documento);
                // Assigned before Ok is checked, so on failure the page renders whatever Data came
                // back, alongside a three-second error notification.
                datos = result.Data;
                if (!result.Ok)
                {
                    notificationService!.Notify(NotificationSeverity.Error, Loc["Se ha producido un error al recuperar los datos."], "", 3000);
                }
            }
            else notificationService!.Notify(new NotificationMessage()
            {
                Severity = NotificationSeverity.Error,
                Summary = "Debes seleccionar un/a estudiante",
                Detail = "No se ha seleccionado un/a estudiante para consultar los datos correspondientes"
            });

            // The second render shows the fetched photo and data, or the null state with its
            // notification.
            StateHasChanged();
        }


        /// <summary>
        /// Returns a copy of the matching country's provinces, or null when id_pais is empty,
        /// paises is null or empty, no country matches, or that country has no provinces.
        /// </summary>
        protected List<DatosPersonalesProvinciaDTO> GetProvincias(string id_pais)
        {
            if (!string.IsNullOrEmpty(id_pais) && paises != null && paises.Count > 0)
            {
                var pais = paises.FirstOrDefault(p => p.Id == id_pais);
                if (pais != null && pais.Provincias != null && pais.Provincias.Count > 0)
                    return pais.Provincias.ToList();
            }

            return null;

        }

        /// <summary>
        /// Same lookup one level deeper. With id_pais matching a country whose provinces do not
        /// include id_provincia, the result is null, as it is for a province with no localities.
        /// </summary>
        protected List<DatosPersonalesLocalidadDTO> GetLocalidades(string id_pais, string id_provincia)
        {
            if (!string.IsNullOrEmpty(id_pais) && paises != null && paises.Count > 0)
            {
                var pais = paises.FirstOrDefault(p => p.Id == id_pais);
                if (pais != null && pais.Provincias != null && pais.Provincias.Count > 0)
                {
                    var provincia = pais.Provincias.FirstOrDefault(p => p.Id == id_provincia);
                    if (provincia != null && provincia.Localidades != null && provincia.Localidades.Count > 0)
                    {
                        return provincia.Localidades.ToList();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the model the second form submitted, using the document type and number read again
        /// from the shared state at submit time.
        /// </summary>
        private async Task OnSubmitAsync(PersonaDTO item)
        {
            // Forces the rest of the method to run as a continuation, so the caller gets an
            // unfinished task back immediately.
            await Task.Yield();
            currentMode = FormMode.Busy;
            int tipodocumento = currentState.GetUsuarioTipoDocumento();
            string documento = currentState.GetUsuarioDocumento();
            // The submitted item goes to the service as a whole, not only the fields this form
            // shows.
            var resultado = await service.UpdateDatosPersonalesAsync(tipodocumento, documento,item);
            // A null result counts as failure, just like Ok being false.
            if (resultado != null && resultado.Ok)
            {
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro guardado" });
                currentMode = TALDALIO.GAP.Client.Helpers.FormMode.ReadOnly;
            }
            else
            {
                notificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "ERROR", Detail = "Error al guardar datos" });
                // After a failed save the form goes back to Edit, so the entered values stay
                // editable for another attempt.
                currentMode = TALDALIO.GAP.Client.Helpers.FormMode.Edit;
            }

            // Needed so the final ReadOnly or Edit mode reaches the form, because the mode was
            // changed outside any form callback.
            StateHasChanged();
        }
    }
}
