/*
 * Renders a read-only summary of one request passed in through Datos: a loading placeholder until
 * Datos is set, then a notice shown only for drafts, then four cards. The cards hold personal
 * data, study data, the request itself, and its motivation with the attached files. Labels go
 * through Loc while values come straight from the DTO, and the request's type code decides which
 * rows the request card shows. Separately, enviarSolicitud validates the form's EditContext and,
 * only if validation passes, hands Datos back to the parent through the EnviarSolicitud callback.
 * OnAfterRender refreshes isValid from the same validation after each render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Client.Pages.Alumno.SolicitudesConvocatoriaExtraordinaria
{
    [Authorize]
    public class SolicitudComponent : ComponentBase
    {
        /// <summary>
        /// Null while the parent has not supplied the request yet; BuildRenderTree then emits only
        /// the loading component, which is what guards every later Datos member access.
        /// </summary>
        [Parameter]
        public SolicitudConvocatoriaExtraordinariaDTO Datos { get; set; }

        /// <summary>
        /// Raised by enviarSolicitud with the current Datos object once validation succeeds; if the
        /// parent binds nothing, HasDelegate is false and submitting only toggles the flags.
        /// </summary>
        [Parameter]
        public EventCallback<SolicitudConvocatoriaExtraordinariaDTO> EnviarSolicitud { get; set; }

        /// <summary>
        /// Blazor assigns each [Inject] property when it creates the component, before parameters
        /// are set or anything renders, so the null initialisers never reach the render code.
        /// </summary>
        [Inject]
        private IJSRuntime js { get; set; } = null;

        [Inject]
        private DialogService dialogService { get; set; } = null;

        [Inject]
        private NotificationService notificationService { get; set; } = null;

        [Inject]
        private StateContainerService currentState { get; set; } = null;

        [Inject]
        private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;

        /// <summary>
        /// Lookups use the Spanish text itself as the key; IStringLocalizer returns the key
        /// unchanged when no resource is found, so a missing translation still shows readable
        /// Spanish.
        /// </summary>
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null;

        /// <summary>
        /// Each integer sequence number marks a frame's fixed position in the source and must keep
        /// increasing within one builder; Blazor's diff pairs frames by these numbers, so careless
        /// renumbering makes it replace subtrees instead of updating them. Nested cards and rows
        /// receive their content as ChildContent RenderFragment lambdas, each with its own builder.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Until Datos arrives only LoadingComponent is emitted, and none of the cards below
            // are built.
            if (Datos == null)
            {
                __builder.OpenComponent<LoadingComponent>(0);
                __builder.CloseComponent();
            }
            else
            {
                // The green notice asking the user to review and send appears only while the
                // request is in the Borrador state; any other state shows just the cards.
                if (Datos.id_estado == (int)SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias.SolicitudEstado.Borrador)
                {
                    __builder.OpenElement(1, "div");
                    __builder.AddAttribute(2, "class", "alert alert-success");

                    __builder.OpenElement(3, "h3");
                    __builder.AddContent(4, Loc["Envíar solicitud"]);
                    __builder.CloseElement();

                    __builder.AddMarkupContent(5, "\r\n            ");
                    __builder.AddContent(6, Loc["Revisa los datos de tu solicitud y si todo está correcto pulsa el botón Validar y enviar que encontrarás al final del formulario."]);

                    __builder.CloseElement();
                }

                __builder.OpenComponent<Radzen.Blazor.RadzenCard>(7);
                __builder.AddComponentParameter(8, "class", "mb-2");

                __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(10, "h3");
                    __builder2.AddContent(11, Loc["Datos Personales"]);
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(12, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(13);

                    __builder2.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.CreateTALDALIOField<string>(15, 16, Loc["Nombre"], 17, Datos.nombre, 18, 4);

                        __builder3.AddMarkupContent(19, "\r\n            ");
                        __builder3.CreateTALDALIOField<string>(20, 21, Loc["Apellidos"], 22, Datos.apellido1, 23, 4);

                        __builder3.AddMarkupContent(24, "\r\n            ");
                        __builder3.CreateTALDALIOField<string>(25, 26, Loc["2º Apellido"], 27, Datos.apellido2, 28, 4);

                    }
                    ));

                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(29, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(30);

                    __builder2.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Type and number are joined with a space, so "A" and "123" give "A 123";
                        // null parts concatenate as empty strings, so both null yields a single
                        // space rather than an exception.
                        __builder3.CreateTALDALIOField<string>(32, 33, Loc["Documento"], 34, Datos.tipo_documento + " " + Datos.documento, 35, 4);

                        __builder3.AddMarkupContent(36, "\r\n            ");
                        __builder3.CreateTALDALIOField<string>(37, 38, Loc["e-Mail"], 39, Datos.email, 40, 8);

                    }
                    ));

                    __builder2.CloseComponent();
                }
                ));

                __builder.CloseComponent();

                __builder.OpenComponent<Radzen.Blazor.RadzenCard>(41);
                __builder.AddComponentParameter(42, "class", "mb-2");

                __builder.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(44, "h3");
                    __builder2.AddContent(45, Loc["Datos de estudio"]);
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(46, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(47);

                    __builder2.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<TALDALIOColumn>(49);

                        __builder3.AddAttribute(50, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.CreateTALDALIOField<string>(51, 52, Loc["Campus"], 53, Datos.des_campus);

                            __builder4.AddMarkupContent(54, "\r\n                ");
                            __builder4.CreateTALDALIOField<string>(55, 56, Loc["Centro"], 57, Datos.des_centro);

                            __builder4.AddMarkupContent(58, "\r\n                ");
                            __builder4.CreateTALDALIOField<string>(59, 60, Loc["Plan"], 61, Datos.des_plan);

                        }
                        ));

                        __builder3.CloseComponent();

                    }
                    ));

                    __builder2.CloseComponent();
                }
                ));

                __builder.CloseComponent();

                __builder.OpenComponent<Radzen.Blazor.RadzenCard>(62);
                __builder.AddComponentParameter(63, "class", "mb-2");

                __builder.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(65, "h3");
                    __builder2.AddContent(66, Loc["Solicitud"]);
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(67, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(68);

                    __builder2.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<TALDALIOColumn>(70);

                        __builder3.AddAttribute(71, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // des_convocatoria is coalesced to an empty string so the field
                            // receives a value even when the call has no description.
                            __builder4.CreateTALDALIOField<string>(72, 73, Loc["Convocatoria"], 74, Datos.des_convocatoria ?? "");

                            // id_tipo picks the rows: Estudios shows the plan and a computed
                            // reason, Asignatura shows the subject and exhausted attempts, and any
                            // other value leaves only the Convocatoria row.
                            if (Datos.id_tipo == (int)SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias.TipoEvaluacion.Estudios)
                            {
                                // Plan code in parentheses, then its description: cod_plan 10 and
                                // des_plan "X" give "(10) X".
                                __builder4.CreateTALDALIOField<string>(75, 76, Loc["Plan"], 77, "(" + Datos.cod_plan + ") " + Datos.des_plan);

                                __builder4.AddMarkupContent(78, "\r\n                    ");
                                
                                // A non-empty curso such as "2" gives "No supera ninguna
                                // asignatura en el curso 2". A null or empty curso falls back to
                                // the enrolment count, so num_matriculas 6 gives "Supera el número
                                // de matrículas permitidas. 6 matrículas". This text is built
                                // directly rather than through Loc.
                                string motivoText;
                                if (!string.IsNullOrEmpty(Datos.curso))
                                    motivoText = "No supera ninguna asignatura en el curso " + Datos.curso;
                                else
                                    motivoText = $"Supera el número de matrículas permitidas. {Datos.num_matriculas} matrículas";

                                __builder4.CreateTALDALIOField<string>(79, 80, Loc["Motivo"], 81, motivoText);
                            }
                            else if (Datos.id_tipo == (int)SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias.TipoEvaluacion.Asignatura)
                            {
                                // Interpolation renders a null des_asignatura as empty, so
                                // id_asignatura 5 with no description gives "(5) ".
                                __builder4.CreateTALDALIOField<string>(82, 83, Loc["Asignatura"], 84, (string)$"({Datos.id_asignatura}) {Datos.des_asignatura}");

                                __builder4.AddMarkupContent(85, "\r\n                    ");
                                // Typed as int? so a missing count is passed on as null rather
                                // than turned into zero.
                                __builder4.CreateTALDALIOField<int?>(86, 87, Loc["Convocatorias agotadas"], 88, Datos.num_convocatorias_agotadas);
                            }
                        }
                        ));

                        __builder3.CloseComponent();

                    }
                    ));

                    __builder2.CloseComponent();
                }
                ));

                __builder.CloseComponent();

                __builder.OpenComponent<Radzen.Blazor.RadzenCard>(89);
                __builder.AddComponentParameter(90, "class", "mb-3");

                __builder.AddAttribute(91, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenElement(92, "h3");
                    __builder2.AddContent(93, Loc["Motivación/Evaluación"]);
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(94, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(95);

                    __builder2.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<TALDALIOColumn>(97);

                        __builder3.AddAttribute(98, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // The trailing boolean in this call and the next is true only for
                            // Asignatura requests, while the Motivo row below passes none.
                            __builder4.CreateTALDALIOField<string>(99, 100, Loc["Evaluado por"], 101, Datos.tribunal_texto, 102, Datos.id_tipo == (int)SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias.TipoEvaluacion.Asignatura);

                            __builder4.AddMarkupContent(103, "\r\n                ");
                            __builder4.CreateTALDALIOField<string>(104, 105, Loc["Convocatoria a evaluar"], 106, Datos.des_evalua_convocatoria, 107, Datos.id_tipo == (int)SV.SharedMain.DTO.Enumeradores.Entidad.ConvocatoriasExtraordinarias.TipoEvaluacion.Asignatura);

                            __builder4.AddMarkupContent(108, "\r\n                ");
                            __builder4.CreateTALDALIOField<string>(109, 110, Loc["Motivo"], 111, Datos.des_motivo);

                        }));

                        __builder3.CloseComponent();

                    }
                    ));

                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(112, "\r\n        ");
                    __builder2.OpenComponent<TALDALIORow>(113);

                    __builder2.AddAttribute(114, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<TALDALIOColumn>(115);

                        __builder3.AddAttribute(116, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<TALDALIOFileUploader>(117);
                            // The uploader targets the request's file endpoint by Datos.id, so id
                            // 42 gives api/convocatoriasextraordinarias/missolicitudes/42/file.
                            __builder4.AddComponentParameter(118, "URL", $"api/convocatoriasextraordinarias/missolicitudes/{Datos.id}/file");
                            __builder4.AddComponentParameter(119, "Editable", false);

                            __builder4.CloseComponent();
                        }
                        ));

                        __builder3.CloseComponent();

                    }
                    ));

                    __builder2.CloseComponent();

                }
                ));

                __builder.CloseComponent();

            }
        }

        /// <summary>
        /// Runs after every render, first or not. When a form with an EditContext is attached, it
        /// re-runs validation and stores the result in isValid. It does not call StateHasChanged,
        /// so the new value appears only on the next render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if(form != null && form.EditContext != null )
            {
                isValid = form.EditContext.Validate();
            }
        }

        /// <summary>
        /// isValid starts true, so nothing counts as invalid before a validation has run; isSending
        /// is true only while enviarSolicitud is awaiting the parent callback.
        /// </summary>
        bool isValid = true;
        bool isSending = false;

        /// <summary>
        /// While this stays null, OnAfterRender skips validation and enviarSolicitud treats the
        /// request as invalid.
        /// </summary>
        private EditForm form;

        /// <summary>
        /// The order of steps matters: flag the send, validate, call the parent only on success,
        /// then clear the flag and re-render. Without an attached form or EditContext, validation
        /// counts as failed, so EnviarSolicitud never fires.
        /// </summary>
        private async void enviarSolicitud()
        {
            this.isSending = true;
            if (form != null && form.EditContext != null)
                isValid = form.EditContext.Validate();
            else
                isValid = false;

            if(isValid)
            {
                // HasDelegate guards against an unbound callback; the parent receives the same
                // Datos object that is displayed.
                if(EnviarSolicitud.HasDelegate)
                    await EnviarSolicitud.InvokeAsync(Datos);
            }

            // Reached after the awaited callback completes; StateHasChanged then queues a render
            // so anything depending on isSending and isValid shows their final values.
            this.isSending = false;

            StateHasChanged();
        }
    }
}
