/*
 * Shows a teaching-evaluation survey page. On load it fetches the academic years that have
 * surveys, selects the one with the highest Id and loads that year's survey results for the
 * current user. Those results feed a cascade of four dependent filters (centre, plan, subject,
 * survey model): each Change method rebuilds its own option list when it is null, clears every
 * level below it, falls back to the first option when given none, and calls the next level; the
 * last level fills the filtered survey list. BuildRenderTree draws the selectors and pages through
 * the filtered surveys one at a time, and RenderEncuesta draws each survey's questions and blocks
 * with their score breakdowns. Two download handlers request base64 PDF content from the service
 * and pass it to a JavaScript function, and each one toggles a busy flag that its buttons read.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.Encuestas;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Linq.Expressions;

namespace SV.Client.Pages.PDI.Encuestas {
    /// <summary>
    /// The roles are given as one comma-separated string, so a user in either the admin role or the
    /// pdi role is admitted.
    /// </summary>
    [Authorize(Roles = "admin,pdi")]
    [Route("/pdi/encuestas")]
    public class EncuestasPage : ComponentBase {
        string pagingSummaryFormat = "Página {0} de {1} (total {2} tutorías)";

        /// <summary>
        /// One busy flag is shared by every "PDF Asignatura" button that RenderEncuesta draws.
        /// While any single survey download runs, all of those buttons therefore show the busy
        /// text.
        /// </summary>
        bool isDownloading = false;
        /// <summary>
        /// Busy flag for the single certificate button. Only OnDownloadCertificadoClick sets and
        /// clears it.
        /// </summary>
        bool isDownloadingCertificado = false;

        /// <summary>
        /// Both download handlers use js only to call the downloadFromBase64 function, each with
        /// the same three named arguments.
        /// </summary>
        [Inject]
        IJSRuntime js { get; set; } = null;

        [Inject]
        DialogService dialogService { get; set; } = null;

        [Inject]
        NotificationService notificationService { get; set; } = null;

        /// <summary>
        /// Supplies CurrentUsuario. Every call on service sends its idg_riu, and its documento
        /// becomes the certificate's file name.
        /// </summary>
        [Inject]
        StateContainerService currentState { get; set; } = null;


        /// <summary>
        /// Used here only to fetch the list of academic years that have surveys.
        /// </summary>
        [Inject]
        CommonHttpService commonService { get; set; } = null;

        /// <summary>
        /// Supplies the year's survey results, the PDF for one survey and the certificate PDF.
        /// </summary>
        [Inject]
        ProfesoresHttpService service { get; set; } = null;

        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null;

        /// <summary>
        /// Three states drive the page. Null means a load is in progress, and the page shows a
        /// spinner. A freshly created empty result is stored when there is nothing to load. Any
        /// other value holds every survey row of the selected year across all centres, plans and
        /// subjects, along with year-wide fields such as curso_academico.
        /// </summary>
        private EncuestasResultadoDTO datos;

        /// <summary>
        /// Stays null until the first fetch returns. While it is null, BuildRenderTree draws only
        /// the loading spinner and none of the selectors.
        /// </summary>
        private List<CursoDTO> cursos;
        /// <summary>
        /// Option lists for the four filter levels. A null list is the signal for the matching
        /// Change method to rebuild it from datos.encuestas. Each higher level nulls the lists
        /// below it, so they are rebuilt for the new parent selection.
        /// </summary>
        private List<string> centros;
        private List<string> planes;
        private List<string> asignaturas;
        private List<string> modelos;

        /// <summary>
        /// Current value of each filter level. Changing a level resets every level below it to null
        /// before the defaults are chosen again.
        /// </summary>
        private string selectedCurso;
        private string selectedCentro;
        private string selectedPlan;
        private string selectedAsignatura;
        private string selectedModelo;

        /// <summary>
        /// Rows of datos.encuestas that match all four selections. This is the data the paged list
        /// shows; while it is null, a "no surveys" message is shown instead.
        /// </summary>
        private List<EncuestaDTO> encuestas;

        /// <summary>
        /// datos starts as an empty result instead of null. If there are no years, or none has an
        /// Id, no load is started and the page leaves the loading state.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            datos = new EncuestasResultadoDTO();
            cursos = await commonService.GetCursosWithEncuestasAsync();

            if (cursos != null) {
                // Years are sorted by Id in descending order, compared as strings, so the first
                // one becomes the default. For example, Ids "2022" and "2023" put "2023" first.
                cursos = cursos.OrderByDescending(x => x.Id).ToList();
                selectedCurso = cursos.FirstOrDefault()?.Id;

                if (!string.IsNullOrEmpty(selectedCurso)) {
                    // CargarEncuestas is async void and is not awaited. It nulls datos before its
                    // first await, and initialization continues while the request is in flight.
                    // Its own StateHasChanged repaints the page once the data arrives.
                    CargarEncuestas(selectedCurso);
                }
            }

            // At this point the year selector is drawn. If a load was started, the spinner appears
            // below it because datos is null.
            StateHasChanged();
        }

        /// <summary>
        /// Resets the whole page for a newly selected year and then loads its results. Every
        /// selection and option list is cleared so the cascade rebuilds from nothing. datos is
        /// nulled so the spinner shows during the request, and encuestas is nulled so no earlier
        /// survey remains visible.
        /// </summary>
        private async void CargarEncuestas(string curso) {
            datos = null;
            encuestas = null;

            selectedCurso = curso;
            selectedCentro = null;
            selectedPlan = null;
            selectedAsignatura = null;
            selectedModelo = null;
            
            centros = null;
            planes = null;
            asignaturas = null;
            modelos = null;

            // An empty year id skips the request, and an empty result is stored so the page does
            // not stay in the loading state.
            if(string.IsNullOrEmpty(selectedCurso)) {
                datos = new EncuestasResultadoDTO();
            }
            else {
                // Without a current user, no request is made and the same empty result is stored.
                if (currentState.CurrentUsuario != null) {
                    var data = await service.GetEncuestasAsync(selectedCurso, currentState.CurrentUsuario.idg_riu);
                    // The response counts as usable only if it is non-null, flagged Ok and carries
                    // Data. Every other outcome is stored as an empty result, and no notification
                    // is shown.
                    if(data != null && data.Ok && data.Data != null) {
                        datos = data.Data;

                        // Passing null starts the cascade at the first centre. That step in turn
                        // picks the first plan, subject and model, so a complete selection is made
                        // and encuestas is filled whenever every level has at least one option.
                        ChangeSelectedCentro(null);
                    }
                    else datos = new EncuestasResultadoDTO();
                }
                else {
                    datos = new EncuestasResultadoDTO();
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Selects a centre. A null or empty argument means "use the first centre". With no loaded
        /// rows it returns before touching anything, so all lists stay as CargarEncuestas left
        /// them.
        /// </summary>
        private void ChangeSelectedCentro(string centro) {
            if (datos == null || datos.encuestas == null || datos.encuestas.Count == 0) return;

            // Centres are built only while the list is null, which in practice means once per
            // loaded year. This method never clears its own list, so picking another centre keeps
            // the same options. The values are distinct des_centro entries in the order they first
            // appear in the rows.
            if (centros == null) {
                centros = datos.encuestas?.Select(x => x.des_centro).Distinct().ToList();
            }

            // The lower selections and lists are cleared so the plan level rebuilds its options
            // for this centre instead of reusing those of the previous one.
            selectedCentro = centro;
            selectedPlan = null;
            selectedAsignatura = null;
            selectedModelo = null;

            planes = null;
            asignaturas = null;
            modelos = null;

            if (string.IsNullOrEmpty(selectedCentro)) {
                selectedCentro = centros?.FirstOrDefault();
            }

            // The cascade continues only with a non-empty centre. Otherwise the plan, subject and
            // model selectors stay without options.
            if (!string.IsNullOrEmpty(selectedCentro)) {
                ChangeSelectedPlan(null);
            }

            // The lower levels have already run synchronously by this point, so the render shows
            // the state of the whole cascade.
            StateHasChanged();
        }

        /// <summary>
        /// Selects a plan within the current centre and follows the same pattern: build the list if
        /// it is null, clear the lower levels, default to the first option, then continue.
        /// </summary>
        private void ChangeSelectedPlan(string plan) {
            if (datos == null || datos.encuestas == null || datos.encuestas.Count == 0) return;

            if (planes == null) {
                // Only rows of the selected centre are considered. For example, with rows (C1,P1),
                // (C1,P2) and (C2,P1) and centre C1, the plans are [P1, P2].
                planes = datos.encuestas?.Where(x => x.des_centro.Equals(selectedCentro)).Select(x => x.des_plan).Distinct().ToList();
            }

            selectedPlan = plan;
            selectedAsignatura = null;
            selectedModelo = null;

            asignaturas = null;
            modelos = null;

            if (string.IsNullOrEmpty(selectedPlan)) {
                selectedPlan = planes?.FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(selectedPlan)) {
                ChangeSelectedAsignatura(null);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Selects a subject within the current centre and plan. A null or empty argument falls
        /// back to the first subject in the list.
        /// </summary>
        private void ChangeSelectedAsignatura(string asignatura) {
            if (datos == null || datos.encuestas == null || datos.encuestas.Count == 0) return;

            if (asignaturas == null) {
                // Rows must match both the centre and the plan. With rows (C1,P1,A), (C1,P1,B) and
                // (C1,P2,A), centre C1 and plan P1 give [A, B].
                asignaturas = datos.encuestas?.Where(x => x.des_centro.Equals(selectedCentro) && x.des_plan.Equals(selectedPlan)).Select(x => x.des_asignatura).Distinct().ToList();
            }

            selectedAsignatura = asignatura;
            selectedModelo = null;

            modelos = null;

            if (string.IsNullOrEmpty(selectedAsignatura)) {
                selectedAsignatura = asignaturas?.FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(selectedAsignatura)) {
                ChangeSelectedModelo(null);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Last level of the cascade. It selects a survey model and, once all four selections are
        /// set, computes encuestas, the list the page displays.
        /// </summary>
        private void ChangeSelectedModelo(string modelo) {
            if (datos == null || datos.encuestas == null || datos.encuestas.Count == 0) return;

            if (modelos == null) {
                // Rows with an empty or null tipo_encuesta are left out of the models, so they can
                // never be chosen and never appear in encuestas.
                modelos = datos.encuestas?.Where(x => x.des_centro.Equals(selectedCentro) && x.des_plan.Equals(selectedPlan) && x.des_asignatura.Equals(selectedAsignatura) && !string.IsNullOrEmpty(x.tipo_encuesta)).Select(x => x.tipo_encuesta).Distinct().ToList();
            }

            selectedModelo = modelo;

            if (string.IsNullOrEmpty(selectedModelo)) {
                selectedModelo = modelos?.FirstOrDefault();
            }

            // encuestas is assigned only when all four selections are non-empty.
            if (!string.IsNullOrEmpty(selectedCentro) && !string.IsNullOrEmpty(selectedPlan) && !string.IsNullOrEmpty(selectedAsignatura) && !string.IsNullOrEmpty(selectedModelo)) {
                // This is the final filter. For example, selections C1/P1/A/M keep only the rows
                // whose four fields are exactly those values, and Equals makes the comparison
                // case-sensitive.
                encuestas = datos.encuestas?.Where(x => x.des_centro.Equals(selectedCentro) && x.des_plan.Equals(selectedPlan) && x.des_asignatura.Equals(selectedAsignatura) && x.tipo_encuesta.Equals(selectedModelo)).ToList();
            }

            StateHasChanged();
        }

        /// <summary>
        /// Downloads the PDF for one survey. It builds a request object from the clicked row and
        /// from the year-wide result, asks the service for the document as base64, and passes it to
        /// the browser.
        /// </summary>
        private async void OnDownloadClick(EncuestaDTO encuesta) {
            isDownloading = true;
            // Yielding lets the click handler return, so the component renders the busy state
            // before the request starts.
            await Task.Yield();

            ProfesorEncuestaDTO encuestaToRender = new ProfesorEncuestaDTO();

            // The request object is filled from the row first and then from the whole year's
            // result, and both go to the service together.
            encuestaToRender.Load(encuesta);
            encuestaToRender.Load(datos);

            // A null or empty base64 string is treated as a failed download and shown as an error
            // notification.
            var base64 = await service.GetEncuestaPDFAsync(currentState.CurrentUsuario.idg_riu, encuestaToRender);
            // The anonymous object is serialised as one argument with the properties fileAsBase64,
            // filename and contentType. Every survey PDF is offered under the same fixed name.
            if (!string.IsNullOrEmpty(base64)) await js.InvokeVoidAsync("downloadFromBase64", new { fileAsBase64 = base64, filename = "encuesta.pdf", contentType = "application/pdf" });
            else notificationService.Notify(NotificationSeverity.Error, "ERROR al descargar", "No se ha podido descargar el documento indicado");

            // The busy flag is cleared after either outcome, and the repaint returns every "PDF
            // Asignatura" button to its normal text.
            isDownloading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Downloads a certificate draft that covers the current user. The service returns it
        /// wrapped in a result object, and it is saved under the user's documento plus ".pdf".
        /// </summary>
        private async void OnDownloadCertificadoClick() {
            isDownloadingCertificado = true;
            // Same yield as in OnDownloadClick, so the certificate button's busy text is drawn
            // before the request.
            await Task.Yield();

            var result = await service.GetEncuestasCertificadoAsync(currentState.CurrentUsuario.idg_riu);
            // Three cases share the same error notification: a null response, a response not
            // flagged Ok, and a null or empty Data string.
            if (result != null && result.Ok && result.Data != null) {
                if (!string.IsNullOrEmpty(result?.Data)) await js.InvokeVoidAsync("downloadFromBase64", new { fileAsBase64 = result?.Data, filename = currentState.CurrentUsuario.documento + ".pdf", contentType = "application/pdf" });
                else notificationService.Notify(NotificationSeverity.Error, "ERROR al descargar", "No se ha podido descargar el documento indicado");
            }
            else notificationService.Notify(NotificationSeverity.Error, "ERROR al descargar", "No se ha podido descargar el documento indicado");

            // The flag is reset on the success path and on both failure paths before repainting.
            isDownloadingCertificado = false;
            StateHasChanged();
        }

        /// <summary>
        /// Builds the page by hand with RenderTreeBuilder. Each sequence number is a fixed constant
        /// tied to its position so Blazor's diffing can match elements between renders, and loops
        /// reuse the same numbers on every pass. Nested content is passed as RenderFragment lambdas
        /// with their own builders (b1 to b5).
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<TALDALIOPagina>(0);
            builder.AddComponentParameter(1, "Title", (string)Loc["Valoración de actividad docente"]);
            builder.AddComponentParameter(2, "ShowClose", false);
            builder.AddComponentParameter(3, "ShowHelpSwitch", true);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b1 => {
                // While the years have not arrived, only a spinner is drawn inside the page frame,
                // and the method returns before any selector is created.
                if (cursos == null) {
                    b1.OpenElement(5, "div");
                    b1.AddAttribute(6, "class", "m-4");
                    b1.OpenComponent<LoadingComponent>(7);
                    b1.CloseComponent();
                    b1.CloseElement();
                    return;
                }

                // Help text inside TALDALIOHelpBox, which the page's help switch (ShowHelpSwitch)
                // accompanies.
                b1.OpenComponent<TALDALIOHelpBox>(8);
                b1.AddAttribute(9, "ChildContent", (RenderFragment)(b2 => {
                    b2.AddMarkupContent(10, "<div class=\"alert alert-info\"><p><strong>Seleccionar encuesta.</strong> Puedes cambiar los valores preseleccionados en los desplegables para ver otras encuestas.</p>\r\n                <p><strong>Ver desglose de valoraciones.</strong> Si haces clic sobre la puntuación de una pregunta, podrás ver el desglose de las valoraciones.</p></div>");
                }));
                b1.CloseComponent();

                // A card holds the filters: a first row with year and centre, a second row with
                // plan, subject and model, and a third row with the certificate button.
                b1.OpenComponent<RadzenCard>(11);
                b1.AddComponentParameter(12, "class", "mt-3 mb-3 container-fluid");
                b1.AddAttribute(13, "ChildContent", (RenderFragment)(b2 => {
                    b2.OpenComponent<TALDALIORow>(14);
                    b2.AddAttribute(15, "ChildContent", (RenderFragment)(b3 => {
                        b3.OpenComponent<TALDALIOColumn>(16);
                        b3.AddComponentParameter(17, "Md", (int?)4);
                        b3.AddAttribute(18, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<TALDALIOSelect<string, CursoDTO>>(19);
                            b4.AddComponentParameter(20, "Label", (string)Loc["Curso académico"]);
                            b4.AddComponentParameter(21, "LabelClass", "fw-bold");
                            b4.AddComponentParameter(22, "ShowRequired", false);
                            b4.AddComponentParameter(23, "Options", (IEnumerable<CursoDTO>)cursos);
                            b4.AddComponentParameter(24, "TextProperty", "Descripcion");
                            b4.AddComponentParameter(25, "ValueProperty", "Id");
                            // Change reloads everything for the chosen year through
                            // CargarEncuestas. ValueChanged only stores the value, and
                            // ValueExpression ties the field to the binding.
                            b4.AddComponentParameter(26, "Change", EventCallback.Factory.Create<string>(this, args => CargarEncuestas(args)));
                            b4.AddComponentParameter(27, "Required", true);
                            b4.AddComponentParameter(28, "Value", selectedCurso);
                            b4.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCurso = value));
                            b4.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => selectedCurso));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();

                        b3.OpenComponent<TALDALIOColumn>(32);
                        b3.AddComponentParameter(33, "Md", (int?)8);
                        b3.AddAttribute(34, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<TALDALIOSelect<string, string>>(35);
                            b4.AddComponentParameter(36, "Label", (string)Loc["Centro"]);
                            b4.AddComponentParameter(37, "LabelClass", "fw-bold");
                            b4.AddComponentParameter(38, "ShowRequired", false);
                            // Null or empty centres are filtered out of the displayed options
                            // only. The centros list itself, which supplies the default, keeps
                            // them.
                            b4.AddComponentParameter(39, "Options", centros?.Where(x => !string.IsNullOrEmpty(x)));
                            b4.AddComponentParameter(40, "Required", true);
                            // Picking a centre re-runs the cascade from that level. The plan,
                            // subject and model lists are rebuilt, and the first option of each is
                            // chosen.
                            b4.AddComponentParameter(41, "Change", EventCallback.Factory.Create<string>(this, args => ChangeSelectedCentro(args)));
                            b4.AddComponentParameter(42, "Value", selectedCentro);
                            b4.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCentro = value));
                            b4.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => selectedCentro));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();

                    // Second filter row. Each selector reads the list that its Change method
                    // rebuilds, so the options refresh whenever a higher level changes.
                    b2.OpenComponent<TALDALIORow>(46);
                    b2.AddAttribute(47, "ChildContent", (RenderFragment)(b3 => {
                        b3.OpenComponent<TALDALIOColumn>(48);
                        b3.AddComponentParameter(49, "Size", (int?)4);
                        b3.AddAttribute(50, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<TALDALIOSelect<string, string>>(51);
                            b4.AddComponentParameter(52, "Label", (string)Loc["Plan"]);
                            b4.AddComponentParameter(53, "LabelClass", "fw-bold");
                            b4.AddComponentParameter(54, "ShowRequired", false);
                            b4.AddComponentParameter(55, "Options", planes?.Where(x => !string.IsNullOrEmpty(x)));
                            b4.AddComponentParameter(56, "Required", true);
                            // A plan change keeps the year and centre as they are and reruns the
                            // cascade from the plan down.
                            b4.AddComponentParameter(57, "Change", EventCallback.Factory.Create<string>(this, args => ChangeSelectedPlan(args)));
                            b4.AddComponentParameter(58, "Value", selectedPlan);
                            b4.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedPlan = value));
                            b4.AddComponentParameter(60, "ValueExpression", (Expression<Func<string>>)(() => selectedPlan));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();

                        b3.OpenComponent<TALDALIOColumn>(62);
                        b3.AddComponentParameter(63, "Md", (int?)8);
                        b3.AddComponentParameter(64, "Size", (int?)4);
                        b3.AddAttribute(65, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<TALDALIOSelect<string, string>>(66);
                            b4.AddComponentParameter(67, "Label", (string)Loc["Asignatura"]);
                            b4.AddComponentParameter(68, "LabelClass", "fw-bold");
                            b4.AddComponentParameter(69, "ShowRequired", false);
                            b4.AddComponentParameter(70, "Options", asignaturas?.Where(x => !string.IsNullOrEmpty(x)));
                            b4.AddComponentParameter(71, "Required", true);
                            // A subject change keeps the higher levels and reruns only the model
                            // level after it.
                            b4.AddComponentParameter(72, "Change", EventCallback.Factory.Create<string>(this, args => ChangeSelectedAsignatura(args)));
                            b4.AddComponentParameter(73, "Value", selectedAsignatura);
                            b4.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedAsignatura = value));
                            b4.AddComponentParameter(75, "ValueExpression", (Expression<Func<string>>)(() => selectedAsignatura));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();

                        b3.OpenComponent<TALDALIOColumn>(77);
                        b3.AddComponentParameter(78, "Md", (int?)4);
                        b3.AddAttribute(79, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<TALDALIOSelect<string, string>>(80);
                            b4.AddComponentParameter(81, "Label", (string)Loc["Modelo de encuesta"]);
                            b4.AddComponentParameter(82, "LabelClass", "fw-bold");
                            b4.AddComponentParameter(83, "ShowRequired", false);
                            b4.AddComponentParameter(84, "Options", modelos?.Where(x => !string.IsNullOrEmpty(x)));
                            b4.AddComponentParameter(85, "Required", true);
                            // A model change sets only selectedModelo and recomputes encuestas,
                            // because no level lies below it.
                            b4.AddComponentParameter(86, "Change", EventCallback.Factory.Create<string>(this, args => ChangeSelectedModelo(args)));
                            b4.AddComponentParameter(87, "Value", selectedModelo);
                            b4.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedModelo = value));
                            b4.AddComponentParameter(89, "ValueExpression", (Expression<Func<string>>)(() => selectedModelo));
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();

                    // Third filter row with the certificate button, which does not depend on any
                    // filter selection.
                    b2.OpenComponent<TALDALIORow>(91);
                    b2.AddAttribute(92, "ChildContent", (RenderFragment)(b3 => {
                        b3.OpenComponent<TALDALIOColumn>(93);
                        b3.AddAttribute(94, "ChildContent", (RenderFragment)(b4 => {
                            b4.OpenComponent<RadzenButton>(95);
                            b4.AddComponentParameter(96, "Text", (string)Loc["Borrador certificado"]);
                            b4.AddComponentParameter(97, "BusyText", (string)Loc["... descargando"]);
                            b4.AddComponentParameter(98, "Icon", "download");
                            // The click lambda starts the async void handler without awaiting it.
                            // The yield inside that handler is what shows the busy state.
                            b4.AddComponentParameter(99, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDownloadCertificadoClick()));
                            b4.AddComponentParameter(100, "class", "mt-3");
                            // This reads the certificate flag, so this button stays independent of
                            // the per-survey buttons.
                            b4.AddComponentParameter(101, "IsBusy", isDownloadingCertificado);
                            b4.CloseComponent();
                        }));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();
                }));
                b1.CloseComponent();

                // The result area shows one of four states, checked in order: datos null shows a
                // spinner; datos.encuestas null shows the message for a year without surveys;
                // encuestas null shows the message about the filters; anything else shows the
                // paged list.
                if (datos == null) {
                    b1.OpenElement(102, "div");
                    b1.AddAttribute(103, "class", "m-4");
                    b1.OpenComponent<LoadingComponent>(104);
                    b1.CloseComponent();
                    b1.CloseElement();
                }
                else if (datos.encuestas == null) {
                    b1.OpenElement(105, "div");
                    b1.AddAttribute(106, "class", "display-3 text-muted");
                    b1.AddContent(107, (string)Loc["No hay encuestas para mostrar del curso seleccionado. Cambie los filtros para ver encuestas de cursos anteriores."]);
                    b1.CloseElement();
                }
                else if (encuestas == null) {
                    b1.OpenElement(108, "div");
                    b1.AddAttribute(109, "class", "display-3 text-muted");
                    b1.AddContent(110, (string)Loc["No hay encuestas para mostrar. Cambie los filtros para ver encuestas de otros planes y asignaturas."]);
                    b1.CloseElement();
                }
                else {
                    // The paged list of filtered surveys. Every item is drawn by RenderEncuesta
                    // through the Template fragment.
                    b1.OpenComponent<RadzenDataList<EncuestaDTO>>(111);
                    b1.AddComponentParameter(112, "AllowVirtualization", false);
                    b1.AddComponentParameter(113, "WrapItems", true);
                    b1.AddComponentParameter(114, "AllowPaging", true);
                    b1.AddComponentParameter(115, "PagerPosition", PagerPosition.Bottom);
                    // In Radzen's pager format, {0} is the current page and {2} is the item count.
                    // With one item per page this reads as, for example, "Encuesta 3 de 5" for the
                    // third of five surveys.
                    b1.AddComponentParameter(116, "PagingSummaryFormat", "Encuesta {0} de {2}");
                    b1.AddComponentParameter(117, "Data", (IEnumerable<EncuestaDTO>)encuestas);
                    // One survey per page, so the pager steps through the surveys one at a time.
                    b1.AddComponentParameter(118, "PageSize", 1);
                    b1.AddComponentParameter(119, "PagerHorizontalAlign", HorizontalAlign.Left);
                    b1.AddComponentParameter(120, "ShowPagingSummary", true);
                    // Each item is rendered through RenderEncuesta with the builder the template
                    // provides.
                    b1.AddAttribute(121, "Template", (RenderFragment<EncuestaDTO>)(encuesta => b2 => RenderEncuesta(b2, encuesta)));
                    b1.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one survey as a card with four parts: a download button, a header with the
        /// subject, year, plan, model and answer count, a list of questions with averages and
        /// per-score counts, and a list of blocks when there are any.
        /// </summary>
        private void RenderEncuesta(RenderTreeBuilder b2, EncuestaDTO encuesta) {
            b2.OpenComponent<RadzenCard>(122);
            b2.AddComponentParameter(123, "class", "m-0 mt-1");
            b2.AddAttribute(124, "ChildContent", (RenderFragment)(b3 => {
                b3.OpenComponent<RadzenButton>(125);
                b3.AddComponentParameter(126, "Text", (string)Loc["PDF Asignatura"]);
                b3.AddComponentParameter(127, "BusyText", (string)Loc["... descargando"]);
                b3.AddComponentParameter(128, "Icon", "download");
                // The lambda captures this row's survey, so each page's button downloads its own
                // survey.
                b3.AddComponentParameter(129, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDownloadClick(encuesta)));
                b3.AddComponentParameter(130, "class", "mb-2");
                // Reads the flag shared by every survey button.
                b3.AddComponentParameter(131, "IsBusy", isDownloading);
                b3.CloseComponent();

                b3.OpenElement(133, "div");
                b3.AddAttribute(134, "class", "alert alert-secondary mb-3");
                b3.OpenComponent<TALDALIORow>(135);
                b3.AddAttribute(136, "ChildContent", (RenderFragment)(b4 => {
                    b4.OpenComponent<TALDALIOColumn>(137);
                    b4.AddComponentParameter(138, "Size", (int?)8);
                    b4.AddAttribute(139, "ChildContent", (RenderFragment)(b5 => {
                        b5.OpenElement(140, "h3");
                        b5.AddContent(141, encuesta.des_asignatura);
                        b5.CloseElement();

                        b5.OpenElement(143, "p");
                        b5.AddAttribute(144, "class", "text-muted");
                        b5.OpenElement(145, "span");
                        b5.AddAttribute(146, "class", "mr-2");
                        // The academic year comes from the year-wide result, not from the row.
                        b5.AddContent(147, datos.curso_academico);
                        b5.CloseElement();
                        b5.OpenElement(149, "span");
                        b5.AddAttribute(150, "class", "mr-2");
                        b5.AddContent(151, encuesta.des_plan);
                        b5.CloseElement();
                        b5.CloseElement();

                        b5.OpenElement(153, "p");
                        b5.AddMarkupContent(154, "<strong class=\"mr-2\">Modelo de encuesta</strong>\r\n                                                ");
                        b5.OpenElement(155, "span");
                        b5.AddAttribute(156, "class", "badge bg-dark ml-2");
                        b5.AddContent(157, encuesta.tipo_encuesta);
                        b5.CloseElement();
                        b5.AddMarkupContent(159, "<strong class=\"mr-2\">Encuestas contestadas</strong>\r\n                                                ");
                        b5.OpenElement(160, "span");
                        b5.AddAttribute(161, "class", "badge bg-dark ml-2");
                        b5.AddContent(162, encuesta.encuestas_contestadas);
                        b5.CloseElement();
                        b5.CloseElement();
                    }));
                    b4.CloseComponent();

                    b4.OpenComponent<TALDALIOColumn>(164);
                    b4.AddComponentParameter(165, "Size", (int?)4);
                    b4.AddAttribute(166, "ChildContent", (RenderFragment)(b5 => {
                        // The overall rating is drawn only when the survey has blocks. Its
                        // response count is taken from the last block in the list.
                        if (encuesta != null && encuesta.bloques != null && encuesta.bloques.Count > 0) {
                            b5.OpenComponent<TALDALIORating>(167);
                            b5.AddComponentParameter(168, "EndText", $"{encuesta.bloques.Last().respuestas} respuestas");
                            b5.AddComponentParameter(169, "EndTextClass", "fs-5");
                            b5.AddComponentParameter(170, "Color", "primary");
                            b5.AddComponentParameter(171, "IconSize", 24);
                            // The numeric teacher average is used here, not any per-question
                            // value.
                            b5.AddComponentParameter(172, "Value", encuesta.media_profesor_numeric);
                            b5.AddComponentParameter(173, "ValueFormatString", "{0} de {1}");
                            b5.CloseComponent();
                        }
                    }));
                    b4.CloseComponent();
                }));
                b3.CloseComponent();
                b3.CloseElement();

                b3.OpenElement(175, "div");
                b3.AddAttribute(176, "class", "card bg-secondary mb-3");
                b3.OpenElement(177, "div");
                b3.AddAttribute(178, "class", "card-header");
                b3.OpenElement(179, "h4");
                b3.AddAttribute(180, "class", "card-title text-white mb-0");
                b3.AddContent(181, (string)Loc["Preguntas"]);
                b3.CloseElement();
                b3.CloseElement();
                b3.OpenElement(183, "ul");
                b3.AddAttribute(184, "class", "list-group list-group-flush");
                // Each question gets one list row: its text and three averages on the left, and a
                // rating with a breakdown per score on the right.
                foreach (var pregunta in encuesta.preguntas) {
                    // The colour follows the integer part of the average. For example, 3.7 floors
                    // to 3 and gives "info", while 1.2 gives "danger". An average of 5 or more, or
                    // one below 0, falls to the default "secondary".
                    string color = decimal.Floor(pregunta.media) switch {
                        0m => "danger",
                        1m => "danger",
                        2m => "warning",
                        3m => "info",
                        4m => "success",
                        _ => "secondary"
                    };

                    b3.OpenElement(185, "li");
                    b3.AddAttribute(186, "class", "list-group-item");
                    b3.OpenElement(187, "div");
                    b3.AddAttribute(188, "class", "container-fluid");
                    b3.OpenElement(189, "div");
                    b3.AddAttribute(190, "class", "row");

                    b3.OpenElement(191, "div");
                    b3.AddAttribute(192, "class", "col-12 col-lg-6 col-xl-6");
                    b3.OpenElement(193, "p");
                    b3.AddAttribute(194, "class", "mb-1");
                    b3.AddContent(195, pregunta.des_pregunta);
                    b3.CloseElement();
                    b3.OpenElement(197, "div");
                    b3.AddAttribute(198, "class", "mb-2 text-muted d-block mb-2");
                    b3.OpenElement(199, "div");
                    b3.AddAttribute(200, "class", "d-block d-md-inline");
                    b3.AddContent(201, (string)Loc["Media Profesor"]);
                    b3.OpenElement(202, "span");
                    b3.AddAttribute(203, "class", "badge bg-dark ml-2 ml-2 mr-3");
                    b3.AddContent(204, pregunta.media);
                    b3.CloseElement();
                    b3.CloseElement();
                    // The plain space keeps the three averages apart when their divs sit inline on
                    // medium screens and wider.
                    b3.AddContent(205, " ");
                    b3.OpenElement(206, "div");
                    b3.AddAttribute(207, "class", "d-block d-md-inline");
                    b3.AddContent(208, (string)Loc["Media Estudios"]);
                    b3.OpenElement(209, "span");
                    b3.AddAttribute(210, "class", "badge bg-dark ml-2 mr-3");
                    b3.AddContent(211, pregunta.media_estudios);
                    b3.CloseElement();
                    b3.CloseElement();
                    b3.AddContent(212, " ");
                    b3.OpenElement(213, "div");
                    b3.AddAttribute(214, "class", "d-block d-md-inline");
                    b3.AddContent(215, (string)Loc["Media Universidad"]);
                    b3.OpenElement(216, "span");
                    b3.AddAttribute(217, "class", "badge bg-dark ml-2 mr-3");
                    b3.AddContent(218, pregunta.media_universidad);
                    b3.CloseElement();
                    b3.CloseElement();
                    b3.CloseElement();
                    b3.CloseElement();

                    b3.OpenElement(220, "div");
                    b3.AddAttribute(221, "class", "col-12 col-lg-6 col-xl-6");
                    b3.OpenElement(222, "div");
                    b3.AddAttribute(223, "class", "card card-body bg-light p-2");
                    // The question rating shows its own average as text ("Puntos" plus the raw
                    // media), and ValueFormatString is empty.
                    b3.OpenComponent<TALDALIORating>(224);
                    b3.AddComponentParameter(225, "ShowStars", false);
                    b3.AddComponentParameter(226, "Text", $"Puntos {pregunta.media}");
                    b3.AddComponentParameter(227, "EndText", $"{pregunta.respuestas} respuestas");
                    b3.AddComponentParameter(228, "Value", pregunta.media);
                    b3.AddComponentParameter(229, "IconSize", 24);
                    b3.AddComponentParameter(230, "Color", color);
                    b3.AddComponentParameter(231, "ValueFormatString", "");
                    b3.AddAttribute(232, "ChildContent", (RenderFragment)(b4 => {
                        // The five levels are listed from 5 points down to 1. Each count is cast
                        // to decimal so all entries fit the tuple's Value type.
                        var niveles = new (string Text, decimal Value)[] {
                            (Loc["5 puntos"], (decimal)pregunta.v5),
                            (Loc["4 puntos"], (decimal)pregunta.v4),
                            (Loc["3 puntos"], (decimal)pregunta.v3),
                            (Loc["2 puntos"], (decimal)pregunta.v2),
                            (Loc["1 puntos"], (decimal)pregunta.v1)
                        };
                        foreach (var nivel in niveles) {
                            b4.OpenComponent<TALDALIORating>(233);
                            b4.AddComponentParameter(234, "Text", nivel.Text);
                            b4.AddComponentParameter(235, "ShowStars", false);
                            // Each level's count is passed together with the question's total
                            // responses as MaxValue. For example, v5 = 10 with 40 responses gives
                            // Value 10 and MaxValue 40.
                            b4.AddComponentParameter(236, "MaxValue", pregunta.respuestas);
                            b4.AddComponentParameter(237, "EndText", $"{nivel.Value} respuestas");
                            b4.AddComponentParameter(238, "Value", nivel.Value);
                            b4.AddComponentParameter(239, "ValueFormatString", "");
                            b4.AddComponentParameter(240, "IconSize", 16);
                            b4.AddComponentParameter(241, "Color", "success");
                            b4.CloseComponent();
                        }
                        // After the five levels, the number of "no answer" responses (ns_nc) is
                        // shown in its own row.
                        b4.OpenElement(283, "div");
                        b4.AddAttribute(284, "class", "hstack gap-2");
                        b4.AddMarkupContent(285, "<div>No contesta</div>\r\n                                                                        ");
                        b4.OpenElement(286, "div");
                        b4.AddAttribute(287, "class", "fw-bold");
                        b4.AddContent(288, pregunta.ns_nc);
                        b4.CloseElement();
                        b4.CloseElement();
                    }));
                    b3.CloseComponent();
                    b3.CloseElement();
                    b3.CloseElement();

                    // These three closes end the row, the container and the list item that were
                    // opened for this question.
                    b3.CloseElement();
                    b3.CloseElement();
                    b3.CloseElement();
                }
                // Closes the question list and its surrounding card.
                b3.CloseElement();
                b3.CloseElement();

                // The blocks section is drawn only when the survey has at least one block.
                if (encuesta.bloques != null && encuesta.bloques.Count > 0) {
                    b3.OpenElement(289, "div");
                    b3.AddAttribute(290, "class", "card bg-secondary");
                    b3.OpenElement(291, "div");
                    b3.AddAttribute(292, "class", "card-header");
                    b3.OpenElement(293, "h4");
                    b3.AddAttribute(294, "class", "card-title text-white mb-0");
                    b3.AddContent(295, (string)Loc["Bloques"]);
                    b3.CloseElement();
                    b3.CloseElement();
                    b3.OpenElement(297, "ul");
                    b3.AddAttribute(298, "class", "list-group list-group-flush");
                    foreach (var bloque in encuesta.bloques) {
                        // The colour mapping is the same as for questions. For example, a block
                        // average of 4.0 gives "success".
                        string color = decimal.Floor(bloque.media) switch {
                            0m => "danger",
                            1m => "danger",
                            2m => "warning",
                            3m => "info",
                            4m => "success",
                            _ => "secondary"
                        };

                        b3.OpenElement(299, "li");
                        b3.AddAttribute(300, "class", "list-group-item");
                        b3.OpenElement(301, "div");
                        b3.AddAttribute(302, "class", "row");

                        b3.OpenElement(303, "div");
                        b3.AddAttribute(304, "class", "col-12 col-lg-6 col-xl-6");
                        b3.OpenElement(305, "p");
                        b3.AddAttribute(306, "class", "mb-3");
                        b3.AddContent(307, bloque.des_bloque);
                        b3.CloseElement();
                        b3.CloseElement();

                        b3.OpenElement(309, "div");
                        b3.AddAttribute(310, "class", "col-12 col-lg-6 col-xl-6");
                        b3.OpenElement(311, "div");
                        b3.AddAttribute(312, "class", "card card-body bg-light p-2");
                        b3.OpenComponent<TALDALIORating>(313);
                        b3.AddComponentParameter(314, "ShowStars", false);
                        b3.AddComponentParameter(315, "Text", $"Puntos {bloque.media}");
                        b3.AddComponentParameter(316, "EndText", $"{bloque.respuestas} respuestas");
                        b3.AddComponentParameter(317, "Value", bloque.media);
                        b3.AddComponentParameter(318, "IconSize", 24);
                        b3.AddComponentParameter(319, "Color", color);
                        b3.AddComponentParameter(320, "ValueFormatString", "");
                        // A block's breakdown mirrors a question's: counts for 5 to 1 points, each
                        // against the block's total responses, followed by the "no answer" count.
                        b3.AddAttribute(321, "ChildContent", (RenderFragment)(b4 => {
                            var niveles = new (string Text, decimal Value)[] {
                                (Loc["5 puntos"], (decimal)bloque.v5),
                                (Loc["4 puntos"], (decimal)bloque.v4),
                                (Loc["3 puntos"], (decimal)bloque.v3),
                                (Loc["2 puntos"], (decimal)bloque.v2),
                                (Loc["1 puntos"], (decimal)bloque.v1)
                            };
                            foreach (var nivel in niveles) {
                                b4.OpenComponent<TALDALIORating>(322);
                                b4.AddComponentParameter(323, "Text", nivel.Text);
                                b4.AddComponentParameter(324, "ShowStars", false);
                                b4.AddComponentParameter(325, "MaxValue", bloque.respuestas);
                                b4.AddComponentParameter(326, "EndText", $"{nivel.Value} respuestas");
                                b4.AddComponentParameter(327, "Value", nivel.Value);
                                b4.AddComponentParameter(328, "ValueFormatString", "");
                                b4.AddComponentParameter(329, "IconSize", 16);
                                b4.AddComponentParameter(330, "Color", "success");
                                // Unlike the question breakdown, each block level also passes
                                // ShowValueInLine as false.
                                b4.AddComponentParameter(331, "ShowValueInLine", false);
                                b4.CloseComponent();
                            }
                            b4.OpenElement(377, "div");
                            b4.AddAttribute(378, "class", "hstack gap-2");
                            b4.AddMarkupContent(379, "<div>No contesta</div>\r\n                                                                        ");
                            b4.OpenElement(380, "div");
                            b4.AddAttribute(381, "class", "fw-bold");
                            b4.AddContent(382, bloque.ns_nc);
                            b4.CloseElement();
                            b4.CloseElement();
                        }));
                        b3.CloseComponent();
                        b3.CloseElement();
                        b3.CloseElement();

                        // Closes the row and the list item opened for this block.
                        b3.CloseElement();
                        b3.CloseElement();
                    }
                    // Closes the block list and its card, which ends the blocks section.
                    b3.CloseElement();
                    b3.CloseElement();
                }
            }));
            b2.CloseComponent();
        }
    }
}
