/*
 * Shows the signed-in user's timetable as a scheduler with optional academic-year and subject
 * filters, and lets the user download it as iCal. On initialization the user's document type and
 * number are read from shared state and the slots are fetched once. Course and subject lists and a
 * random colour per subject code are derived from those slots. The page then filters the slots
 * into periodosParaMostrar for the scheduler: OnCursoChange does this after a load or a course
 * change, and the subject dropdown calls ChangeFiltros directly. Selecting an appointment opens a
 * dialog with that slot.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SV.Client.Pages.PDI.Horario
{
    /// <summary>
    /// Only users in the "pdi" role can reach this route.
    /// </summary>
    [Authorize(Roles = "pdi")]
    [Route("/pdi/horario")]
    public class HorarioPage : ComponentBase
    {
        [Inject] DialogService dialogService { get; set; } = null!;
        [Inject] NotificationService notificationService { get; set; } = null!;
        [Inject] StateContainerService currentState { get; set; } = null!;
        [Inject] ProfesoresHttpService service { get; set; } = null!;
        [Inject] IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// Set by the component reference capture when the scheduler renders.
        /// </summary>
        private RadzenScheduler<ProfesorHorarioSlotDTO> scheduler = null!;
        private bool isLoading = false;

        /// <summary>
        /// Both identity values come from StateContainerService on initialization and are sent with
        /// the timetable fetch and the iCal download.
        /// </summary>
        private int tipoDocumento;
        private string documento = null!;

        private List<CursoDTO> cursos = null!;
        private string selectedCurso = null!;

        private List<AsignaturaDTO> asignaturas { get; set; } = null!;
        private string selectedAsignatura = null!;

        private List<GrupoDTO> grupos { get; set; } = null!;
        private string selectedGrupo = null!;

        /// <summary>
        /// Every slot fetched for the user, kept unfiltered so the filters can be reapplied from
        /// scratch.
        /// </summary>
        private List<ProfesorHorarioSlotDTO> periodos = null!;
        /// <summary>
        /// The filtered subset bound to the scheduler's Data. It stays null until the first filter
        /// pass runs.
        /// </summary>
        private List<ProfesorHorarioSlotDTO> periodosParaMostrar = null!;
        /// <summary>
        /// Keyed by subject code and built from every fetched slot, so any slot's code has an
        /// entry. Colours are random and change on each load.
        /// </summary>
        private Dictionary<int, Color> colores = null!;

        /// <summary>
        /// Subjects belonging to the selected course. It is used only to decide whether the current
        /// subject selection survives a course change.
        /// </summary>
        private List<AsignaturaDTO> asignaturasVisibles { get; set; } = null!;

        private int count = 0;

        /// <summary>
        /// Sequence numbers are fixed constants so Blazor's diff can match elements between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, Loc["Mi Horario"].Value)));
            builder.CloseComponent();

            builder.OpenElement(3, "h2");
            builder.AddContent(4, Loc["Mi Horario"].Value);
            builder.CloseElement();

            builder.OpenComponent<RadzenCard>(5);
            builder.AddAttribute(6, "class", "mb-3");
            // The filter card appears only when there is a real choice, meaning more than one
            // course or more than one subject.
            builder.AddAttribute(7, "Visible", (cursos != null && cursos.Count > 1) || (asignaturas != null && asignaturas.Count > 1));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                if (cursos != null && cursos.Count > 1)
                {
                    content.OpenComponent<RadzenHeading>(10);
                    content.AddAttribute(11, "Size", "H3");
                    content.AddAttribute(12, "Text", Loc["Curso Académico"].Value);
                    content.AddAttribute(13, "class", "mt-3");
                    content.CloseComponent();

                    content.OpenComponent<RadzenDropDown<string>>(14);
                    // Changing the course goes through OnCursoChange, so an out-of-course subject
                    // selection is dropped before the slots are refiltered.
                    content.AddAttribute(15, "Change", EventCallback.Factory.Create<object>(this, OnCursoChange));
                    content.AddAttribute(16, "Placeholder", Loc["Selecciona curso"].Value);
                    content.AddAttribute(17, "Data", cursos);
                    content.AddAttribute(18, "TextProperty", "Descripcion");
                    content.AddAttribute(19, "ValueProperty", "Id");
                    content.AddAttribute(20, "class", "form-select");
                    content.AddAttribute(21, "AllowClear", true);
                    content.AddAttribute(22, "Value", selectedCurso);
                    content.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCurso = value));
                    content.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => selectedCurso));
                    content.CloseComponent();
                }

                if (asignaturas != null && asignaturas.Count > 1)
                {
                    content.OpenComponent<RadzenHeading>(30);
                    content.AddAttribute(31, "Size", "H3");
                    content.AddAttribute(32, "Text", Loc["Asignatura"].Value);
                    content.AddAttribute(33, "class", "mt-3");
                    content.CloseComponent();

                    content.OpenComponent<RadzenDropDown<string>>(34);
                    // A subject change skips OnCursoChange and only refilters, because the course
                    // is unchanged.
                    content.AddAttribute(35, "Change", EventCallback.Factory.Create<object>(this, ChangeFiltros));
                    content.AddAttribute(36, "Placeholder", Loc["Selecciona asignatura"].Value);
                    // With no course selected, selectedCurso ?? x.curso compares each subject to
                    // itself, so every subject is listed.
                    content.AddAttribute(37, "Data", asignaturas?.Where(x => x.curso == (selectedCurso ?? x.curso)));
                    content.AddAttribute(38, "TextProperty", "Descripcion");
                    content.AddAttribute(39, "ValueProperty", "Id");
                    content.AddAttribute(40, "class", "form-select");
                    content.AddAttribute(41, "AllowClear", true);
                    content.AddAttribute(42, "Value", selectedAsignatura);
                    content.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedAsignatura = value));
                    content.AddAttribute(44, "ValueExpression", (Expression<Func<string>>)(() => selectedAsignatura));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(50, "<div class=\"alert alert-info\">\r\n    Pinche sobre el recuado de la asignatura coloreada para obtener mas detalles\r\n</div>\r\n\r\n");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "d-flex justify-content-end");
            builder.OpenComponent<RadzenButton>(53);
            builder.AddAttribute(54, "Icon", "file_download");
            builder.AddAttribute(55, "Text", Loc["iCal"].Value);
            builder.AddAttribute(56, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportICal));
            builder.AddAttribute(57, "ButtonStyle", ButtonStyle.Primary);
            builder.AddAttribute(58, "class", "mt-2 mb-2");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<RadzenScheduler<ProfesorHorarioSlotDTO>>(60);
            builder.AddAttribute(61, "SlotRender", new Action<SchedulerSlotRenderEventArgs>(OnSlotRender));
            builder.AddAttribute(62, "AppointmentRender", new Action<SchedulerAppointmentRenderEventArgs<ProfesorHorarioSlotDTO>>(OnAppointmentRender));
            builder.AddAttribute(63, "AppointmentSelect", EventCallback.Factory.Create<SchedulerAppointmentSelectEventArgs<ProfesorHorarioSlotDTO>>(this, OnAppointmentSelect));
            builder.AddAttribute(64, "style", "height: 768px;");
            builder.AddAttribute(65, "TodayText", Loc["Hoy"].Value);
            builder.AddAttribute(66, "Data", periodosParaMostrar);
            builder.AddAttribute(67, "StartProperty", "inicio");
            builder.AddAttribute(68, "EndProperty", "fin");
            builder.AddAttribute(69, "TextProperty", "descripcion");
            // Index 1 picks the second child view, the week view, as the initial view.
            builder.AddAttribute(70, "SelectedIndex", 1);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(views =>
            {
                views.OpenComponent<RadzenDayView>(72);
                views.AddAttribute(73, "Text", Loc["Día"].Value);
                views.AddAttribute(74, "StartTime", TimeSpan.FromHours(8));
                views.AddAttribute(75, "EndTime", TimeSpan.FromHours(22));
                views.CloseComponent();

                views.OpenComponent<RadzenWeekView>(76);
                views.AddAttribute(77, "Text", Loc["Semana"].Value);
                views.AddAttribute(78, "MinutesPerSlot", 30);
                views.AddAttribute(79, "StartTime", TimeSpan.FromHours(8));
                views.AddAttribute(80, "EndTime", TimeSpan.FromHours(22));
                views.CloseComponent();

                views.OpenComponent<RadzenMonthView>(81);
                views.AddAttribute(82, "Text", Loc["Mes"].Value);
                views.AddAttribute(83, "MoreText", Loc["Mas ..."].Value);
                views.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(84, value => scheduler = (RadzenScheduler<ProfesorHorarioSlotDTO>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// CargarPeriodos is async void and is not awaited. The first render therefore sees null
        /// lists, and the load re-renders the page itself when it finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            this.tipoDocumento = currentState.GetUsuarioTipoDocumento();
            this.documento = currentState.GetUsuarioDocumento();

            CargarPeriodos();

        }

        /// <summary>
        /// The lists and selections are cleared first, so a load that returns nothing leaves the
        /// filters hidden instead of showing stale entries. With no document number nothing is
        /// fetched, filtered or re-rendered.
        /// </summary>
        private async void CargarPeriodos()
        {
            periodos = null!;
            cursos = null!;
            selectedCurso = null!;
            asignaturas = null!;
            selectedAsignatura = null!;

            if (!String.IsNullOrEmpty(documento))
            {
                Random rnd = new Random();

                var result = await service.GetProfesorHorarioAsync(tipoDocumento, documento);

                // A null response leaves periodos null, and the block below is skipped.
                if (result is not null)
                    periodos = result;

                if (periodos is not null && periodos.Count > 0)
                {
                    colores = periodos.Select(p => p.cod_asignatura).Distinct().ToDictionary(a => a, a => Color.FromArgb(rnd.Next(256), rnd.Next(256), rnd.Next(256)));

                    // One course entry per distinct academic year, sorted in descending string
                    // order. With years "B" and "A", "B" comes first and becomes the default
                    // selection.
                    cursos = periodos.Select(p =>
                    new CursoDTO
                    {
                        Id = p.anio_aca,
                        Descripcion = p.anio_aca,
                    }
                ).DistinctBy(c => c.Id).OrderByDescending(c => c.Id).ToList();

                    if (cursos is not null && cursos.Count > 0)
                        selectedCurso = cursos.First().Id;

                    // Distinct on the (Id, curso) pair, so a subject taught in two academic years
                    // yields one entry per year.
                    asignaturas = periodos.Select(p =>
                    new AsignaturaDTO
                    {
                        Id = p.cod_asignatura.ToString(),
                        Descripcion = p.des_asignatura,
                        curso = p.anio_aca
                    }
                ).DistinctBy(x => new { x.Id, x.curso }).ToList();
                }

                // The default course selection is applied here, which also performs the first
                // filter pass into periodosParaMostrar.
                OnCursoChange(selectedCurso);

                StateHasChanged();

            }
        }

        /// <summary>
        /// The selected slot is passed to the dialog under the "Slot" parameter key. The dialog
        /// result is not used.
        /// </summary>
        private async Task OnAppointmentSelect(SchedulerAppointmentSelectEventArgs<ProfesorHorarioSlotDTO> args)
        {
            var result = await dialogService.OpenAsync<HorarioSlotComponent>("Horario", new Dictionary<string, object> { { "Slot", args.Data } });
        }

        /// <summary>
        /// The checks run in order and each assignment overwrites the style, so the last matching
        /// rule wins. A weekend day in month view that is also today gets the grey weekend colour.
        /// </summary>
        void OnSlotRender(SchedulerSlotRenderEventArgs args)
        {
            // Highlight today in month view
            if (args.View.Text == Loc["Mes"].Value && args.Start.Date == DateTime.Today)
            {
                args.Attributes["style"] = "background: rgba(255,220,40,.2);";
            }

            // Highlight weekends
            if (args.Start.Date.DayOfWeek == DayOfWeek.Saturday || args.Start.Date.DayOfWeek == DayOfWeek.Sunday)
            {
                args.Attributes["style"] = "background: rgba(50,50,50,.2);";
            }

            // Highlight working hours (9-22)
            if ((args.View.Text == Loc["Semana"].Value || args.View.Text == Loc["Día"].Value) &&
                args.Start.DayOfWeek != DayOfWeek.Saturday &&
                args.Start.DayOfWeek != DayOfWeek.Sunday &&
                args.Start.Hour > 8 && args.Start.Hour < 22)
            {
                args.Attributes["style"] = "background: rgba(255,220,40,.2);";
            }
        }

        /// <summary>
        /// The colour is looked up by subject code, so an appointment needs colores to have been
        /// built from the same load.
        /// </summary>
        void OnAppointmentRender(SchedulerAppointmentRenderEventArgs<ProfesorHorarioSlotDTO> args)
        {
            // Never call StateHasChanged in AppointmentRender - would lead to infinite loop
            args.Attributes["style"] = "background: " + System.Drawing.ColorTranslator.ToHtml(colores[args.Data.cod_asignatura]);
        }

        /// <summary>
        /// The argument is ignored, because ValueChanged has already stored the pick in
        /// selectedCurso. When the course is cleared, asignaturasVisibles becomes the full list.
        /// </summary>
        private void OnCursoChange(object selected)
        {
            if (!String.IsNullOrEmpty(selectedCurso))
                asignaturasVisibles = asignaturas.Where(x => x.curso == selectedCurso).ToList();
            else
                asignaturasVisibles = asignaturas;
            // A subject that is not offered in the new course is deselected. For example, subject
            // "7" selected under course "B" is cleared when course "A" has no "7".
            if (asignaturasVisibles == null || !asignaturasVisibles.Any(x => x.Id == selectedAsignatura))
                selectedAsignatura = null!;
            ChangeFiltros(selectedCurso);
            StateHasChanged();
        }

        /// <summary>
        /// The argument is ignored. Filtering always starts from the full periodos list, so
        /// clearing a filter restores the slots it had removed.
        /// </summary>
        private void ChangeFiltros(object selected)
        {
            periodosParaMostrar = periodos;

            // The course filter is applied first. The subject filter then narrows that result by
            // comparing the code as a string with the dropdown's Id.
            if (!String.IsNullOrEmpty(selectedCurso) && periodosParaMostrar != null && periodosParaMostrar.Count > 0)
                periodosParaMostrar = periodos.Where(p => p.anio_aca == selectedCurso).ToList();

            if (!String.IsNullOrEmpty(selectedAsignatura) && periodosParaMostrar != null && periodosParaMostrar.Count > 0)
                periodosParaMostrar = periodosParaMostrar.Where(p => p.cod_asignatura.ToString() == selectedAsignatura).ToList();


            StateHasChanged();

        }

        /// <summary>
        /// The download is built from the same identity values used for the fetch, independent of
        /// the active filters.
        /// </summary>
        private async Task ExportICal()
        {
            await service.DownloadHorarioICal(tipoDocumento, documento);

        }
    }
}
