/*
 * Shows one subject's academic statistics from an EstadisticaAcademicaDTO parameter, building the
 * Blazor render tree by hand rather than from markup. On each parameter update, OnParametersSet
 * turns the DTO's grade counts, text percentages and pass/fail totals into tuple lists kept in
 * fields. BuildRenderTree then draws a heading and four Radzen cards (subject data, student
 * summary, averages, grade summary), where the lists become tables and donut charts. Every helper
 * opens a region keyed by a sequence number from its caller, so inside it numbering restarts at 0
 * without clashing with the caller's frames. The lists are null when Datos is null, and the table
 * bodies and charts check for that.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Radzen.Blazor;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Client.Pages.PDI.EstadisticasAcademicas
{
    /// <summary>
    /// Component with no .razor markup: the whole UI is emitted from BuildRenderTree and the
    /// private fragment methods below.
    /// </summary>
    public class DatosComponent : ComponentBase
    {
        [Inject]
        IJSRuntime js { get; set; } = null!;
        /// <summary>
        /// Keys are the Spanish texts themselves, so each label, header and tooltip passes through
        /// the localizer and the key is the text shown when no translation exists.
        /// </summary>
        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null!;

        #region Propiedades
        private bool mostrarAgrupado = true;

        /// <summary>
        /// Source of every value shown; the summary lists below are derived from it in
        /// OnParametersSet and are rebuilt whenever it is set again.
        /// </summary>
        [Parameter]
        public EstadisticaAcademicaDTO? Datos { get; set; }

        /// <summary>
        /// Each tuple is (grade label, percentage, student count); the table shows Item3 as the
        /// count and Item2 with a percent sign, while the chart plots Item2.
        /// </summary>
        private List<Tuple<string, decimal, int>> resumenOrdinaria;
        private List<Tuple<string, decimal, int>> resumenExtraordinaria;
        /// <summary>
        /// Each tuple is (localized label, student count); the chart plots Item2, so here slice
        /// sizes are counts rather than percentages.
        /// </summary>
        private List<Tuple<string, int>> resumenNAlumnos;

        #endregion Propiedades

        #region Ciclo de vida
        /// <summary>
        /// Runs before every render caused by a parameter change, so the tuple lists always match
        /// the current Datos when BuildRenderTree reads them.
        /// </summary>
        protected override void OnParametersSet()
        {
            CargarNotasMedias();
            CargarNAlumnos();
        }
        #endregion Ciclo de vida

        #region Renderizado

        /// <summary>
        /// Sequence numbers here are literal constants so the diffing algorithm can match frames
        /// between renders; the four cards get 4 to 7 and keep a fixed order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, Datos.cod_asignatura);
            builder.AddContent(2, " - ");
            builder.AddContent(3, Datos.des_asignatura);
            builder.CloseElement();

            // Method groups such as DatosAsignatura convert to RenderFragment because they take a
            // RenderTreeBuilder and return void.
            AgregarTarjeta(builder, 4, "mb-3", DatosAsignatura);
            AgregarTarjeta(builder, 5, "mt-2 mb-3", ResumenEstudiantes);
            AgregarTarjeta(builder, 6, "mb-3", NotasMedias);
            AgregarTarjeta(builder, 7, "mt-2 mb-3", ResumenCalificaciones);
        }

        /// <summary>
        /// Wraps a fragment in a RadzenCard; the fragment goes in as the ChildContent attribute,
        /// and the region isolates the card's 0 to 2 numbering from the caller's.
        /// </summary>
        private static void AgregarTarjeta(RenderTreeBuilder builder, int secuencia, string clase, RenderFragment contenido)
        {
            builder.OpenRegion(secuencia);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", clase);
            builder.AddAttribute(2, "ChildContent", contenido);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Two Bootstrap rows: academic year and plan side by side on medium screens and up, then a
        /// full-width line describing the subject.
        /// </summary>
        private void DatosAsignatura(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-3");
            AgregarCampo(builder, 2, "col-12 col-md-4", Loc["Curso académico"], valor => valor.AddContent(0, Datos.anio_aca));
            AgregarCampo(builder, 3, "col-12 col-md-8", Loc["Plan"], valor => valor.AddContent(0, Datos.des_plan));
            builder.CloseElement();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row mb-3");
            // Concatenates into the form "(T) C - D (G)" for type T, code C, description D and
            // group G, each part its own content frame.
            AgregarCampo(builder, 6, "col-12", Loc["Asignatura"], valor =>
            {
                valor.AddContent(0, "(");
                valor.AddContent(1, Datos.tipo_asignatura);
                valor.AddContent(2, ") ");
                valor.AddContent(3, Datos.cod_asignatura);
                valor.AddContent(4, " - ");
                valor.AddContent(5, Datos.des_asignatura);
                valor.AddContent(6, " (");
                valor.AddContent(7, Datos.grupo);
                valor.AddContent(8, ")");
            });
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a label with the value below it in bold; the value is a fragment so callers can
        /// compose it from several pieces.
        /// </summary>
        private static void AgregarCampo(RenderTreeBuilder builder, int secuencia, string clase, string etiqueta, RenderFragment valor)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", clase);
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "mb-0");
            builder.AddContent(4, etiqueta);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "font-weight-bold");
            builder.AddContent(7, valor);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Left half of the row holds the count table and right half the donut chart, each
        /// switching to full width below the xl breakpoint.
        /// </summary>
        private void ResumenEstudiantes(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-xl-6");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "table-responsive");
            AgregarTitulo(builder, 6, Loc["Resumen número de estudiantes"]);
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "class", "table table-sm table-striped small");
            AgregarCabecera(builder, 9, Loc["ESTUDIANTES"], Loc["NÚMERO"]);
            builder.OpenElement(10, "tbody");
            // No tbody rows are emitted when there is no data, but the header and footer are still
            // drawn.
            if (resumenNAlumnos != null)
            {
                foreach (var d in resumenNAlumnos)
                {
                    // Every loop iteration reuses sequence numbers 11 to 16; with no key set, rows
                    // are matched by position between renders.
                    builder.OpenElement(11, "tr");
                    builder.OpenElement(12, "td");
                    builder.AddContent(13, d.Item1);
                    builder.CloseElement();
                    builder.OpenElement(14, "td");
                    builder.AddAttribute(15, "align", "right");
                    builder.AddContent(16, $"{d.Item2}");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.OpenElement(17, "tfoot");
            builder.AddAttribute(18, "align", "right");
            builder.OpenElement(19, "tr");
            builder.OpenElement(20, "th");
            // The TOTAL footer label carries a tooltip explaining which students the total counts.
            AgregarTooltip(builder, 21,
                Loc["El número Total de estudiantes se corresponde con los/las estudiantes matriculados en la asignatura excluyendo a los Erasmus. En el número de Aprobados y Suspensos, sí se contabilizan a los Erasmus que se presentan en la Convocatoria Extraordinaria."],
                Loc["TOTAL"]);
            builder.CloseElement();
            builder.OpenElement(22, "th");
            // The total comes straight from nalu_matriculados and is not summed from the rows
            // above, so it need not equal their sum.
            builder.AddContent(23, Datos.nalu_matriculados);
            builder.CloseElement();
            // Closes, in order, the row, tfoot, table, table-responsive wrapper and left column;
            // the outer row stays open for the chart column.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-12 col-xl-6");
            if (resumenNAlumnos != null)
            {
                AgregarGrafico(builder, 26, resumenNAlumnos);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Six rows, each a tooltip-labelled heading cell and the matching average from Datos, with
        /// sequence numbers 4 to 9 passed as region keys.
        /// </summary>
        private void NotasMedias(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AgregarTitulo(builder, 1, Loc["Notas medias"]);
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "class", "table table-sm table-striped small");
            AgregarFilaMedia(builder, 4,
                Loc["Calificación media de los estudiantes de la asignatura impartida por el profesor"],
                Loc["Media asignatura"], Datos.media_asignatura);
            AgregarFilaMedia(builder, 5,
                Loc["Calificación media de los estudiantes pertenecientes al mismo grupo de la asignatura asignado al profesor"],
                Loc["Media grupo"], Datos.media_grupo);
            AgregarFilaMedia(builder, 6,
                Loc["Calificación media de todos estudiantes del mismo curso en el que se imparte la asignatura (cuando la asignatura se imparte en varios centros, se muestra únicamente la media del centro correspondiente)"],
                Loc["Media curso"], Datos.media_curso);
            AgregarFilaMedia(builder, 7,
                Loc["Calificación media de todos estudiantes del mismo plan de estudios y centro al que pertenece la asignatura (cuando la asignatura se imparte en varios centros, se muestra únicamente la media del plan de estudios del centro correspondiente)"],
                Loc["Media plan de estudios"], Datos.media_plan);
            AgregarFilaMedia(builder, 8,
                Loc["Calificación media de todos estudiantes que cursan la misma asignatura en todos los centros donde se imparte el título"],
                Loc["Media asignatura del título TALDALIO"], Datos.media_asignatura_estudio);
            AgregarFilaMedia(builder, 9,
                Loc["Calificación media de todos estudiantes del mismo curso al que pertenece la asignatura en todos los centros donde se imparte el título"],
                Loc["Media curso del título TALDALIO"], Datos.media_curso_estudio);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The average arrives as a string and is written unchanged, so any number format comes
        /// from the DTO.
        /// </summary>
        private void AgregarFilaMedia(RenderTreeBuilder builder, int secuencia, string texto, string etiqueta, string valor)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "th");
            AgregarTooltip(builder, 2, texto, etiqueta);
            builder.CloseElement();
            builder.OpenElement(3, "td");
            builder.AddAttribute(4, "align", "right");
            builder.AddContent(5, valor);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// A full-width title row, then one row per exam sitting, ordinary (region 5) before
        /// extraordinary (region 6).
        /// </summary>
        private void ResumenCalificaciones(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12");
            AgregarTitulo(builder, 4, Loc["Resúmen de calificaciones"]);
            builder.CloseElement();
            builder.CloseElement();

            AgregarConvocatoria(builder, 5, Loc["Convocatoria ordinaria"], resumenOrdinaria);
            AgregarConvocatoria(builder, 6, Loc["Convocatoria extraordinaria"], resumenExtraordinaria);
        }

        /// <summary>
        /// Same layout as the student summary: table on the left, chart on the right; an empty or
        /// null list still leaves the table header in place.
        /// </summary>
        private void AgregarConvocatoria(RenderTreeBuilder builder, int secuencia, string titulo, List<Tuple<string, decimal, int>> resumen)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12 col-xl-6");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "table-responsive");
            AgregarTitulo(builder, 6, titulo);
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "class", "table table-sm table-striped small");
            AgregarCabecera(builder, 9, Loc["CALIFICACIÓN"], Loc["N. ESTUDIANTES"], Loc["PORCENTAJE"]);
            builder.OpenElement(10, "tbody");
            if (resumen != null)
            {
                foreach (var d in resumen)
                {
                    builder.OpenElement(11, "tr");
                    builder.OpenElement(12, "td");
                    builder.AddContent(13, d.Item1);
                    builder.CloseElement();
                    builder.OpenElement(14, "td");
                    // Count column uses Item3, while the chart below plots Item2, the percentage.
                    builder.AddContent(15, d.Item3);
                    builder.CloseElement();
                    builder.OpenElement(16, "td");
                    builder.AddAttribute(17, "align", "right");
                    // Interpolation formats with the current culture, so 12.5 may appear as "12.5
                    // %" or "12,5 %" depending on the user's locale.
                    builder.AddContent(18, $"{d.Item2} %");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            // Closes tbody, table, table-responsive wrapper and left column, leaving the row open
            // for the chart.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-12 col-xl-6");
            if (resumen != null)
            {
                AgregarGrafico(builder, 21, resumen);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits an h4 inside a region so the title's internal numbering cannot collide with the
        /// caller's.
        /// </summary>
        private static void AgregarTitulo(RenderTreeBuilder builder, int secuencia, string titulo)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "h4");
            builder.AddContent(1, titulo);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Accepts any number of column names; each becomes a th placed directly under thead, all
        /// iterations sharing sequence numbers 1 and 2.
        /// </summary>
        private static void AgregarCabecera(RenderTreeBuilder builder, int secuencia, params string[] columnas)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "thead");
            foreach (var columna in columnas)
            {
                builder.OpenElement(1, "th");
                builder.AddContent(2, columna);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps the label in a TALDALIOTooltip with the default icon, showing texto as the tooltip
        /// and etiqueta as visible content.
        /// </summary>
        private static void AgregarTooltip(RenderTreeBuilder builder, int secuencia, string texto, string etiqueta)
        {
            builder.OpenRegion(secuencia);
            builder.OpenComponent<TALDALIOTooltip>(0);
            builder.AddAttribute(1, "Icon", TALDALIOTooltip.DefaultIcon);
            builder.AddAttribute(2, "Text", texto);
            // The cast is needed because AddAttribute takes an object, and a lambda has no type
            // until it is given a delegate type.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(contenido => contenido.AddContent(0, etiqueta)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic so one method serves both tuple shapes; Radzen looks up the category and value
        /// properties by the names "Item1" and "Item2", which exist on both Tuple&lt;string,
        /// int&gt; and Tuple&lt;string, decimal, int&gt;.
        /// </summary>
        private void AgregarGrafico<TItem>(RenderTreeBuilder builder, int secuencia, IEnumerable<TItem> datos)
        {
            builder.OpenRegion(secuencia);
            builder.OpenComponent<RadzenChart>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(grafico =>
            {
                grafico.OpenComponent<RadzenLegend>(0);
                // Legend sits to the right of the donut inside the chart component.
                grafico.AddAttribute(1, "Position", LegendPosition.Right);
                grafico.CloseComponent();
                grafico.OpenComponent<RadzenDonutSeries<TItem>>(2);
                grafico.AddAttribute(3, "Data", datos);
                grafico.AddAttribute(4, "CategoryProperty", "Item1");
                grafico.AddAttribute(5, "ValueProperty", "Item2");
                grafico.AddAttribute(6, "TitleTemplate", (RenderFragment)(titulo =>
                {
                    titulo.OpenElement(0, "div");
                    titulo.AddAttribute(1, "class", "rz-donut-content");
                    titulo.OpenElement(2, "div");
                    // Bootstrap display classes show the centre text at lg, hide it at xl, and
                    // show it again from xxl up.
                    titulo.AddAttribute(3, "class", "d-none d-lg-block d-xl-none d-xxl-block");
                    titulo.AddMarkupContent(4, "<div>Resultados</div>");
                    titulo.OpenElement(5, "div");
                    // Centre title repeats the subject description from Datos on every chart.
                    titulo.AddContent(6, Datos.des_asignatura);
                    titulo.CloseElement();
                    titulo.CloseElement();
                    titulo.CloseElement();
                }));
                grafico.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion Renderizado

        #region Métodos

        /// <summary>
        /// Turns the DTO's text percentages and integer counts into five grade bands per sitting,
        /// in a fixed order from highest grade to not presented.
        /// </summary>
        protected void CargarNotasMedias()
        {
            if (Datos == null)
            {
                // Both lists are cleared so rendering skips the grade tables and charts rather
                // than showing figures from earlier Datos.
                resumenOrdinaria = null;
                resumenExtraordinaria = null;
                return;
            }

            resumenOrdinaria = new List<Tuple<string, decimal, int>>();
            resumenExtraordinaria = new List<Tuple<string, decimal, int>>();

            // Parsing uses the invariant culture, so "12.5" reads as 12.5; a value that fails to
            // parse leaves the out variable at 0 and the band is still added.
            decimal.TryParse(Datos.porcentaje_ord_m, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_m);
            decimal.TryParse(Datos.porcentaje_ord_sb, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_sb);
            // The top two grade bands merge into one entry: percentages 5.0 and 10.5 with counts 2
            // and 4 give ("Sob./Mat.Honor", 15.5, 6).
            resumenOrdinaria.Add(new Tuple<string, decimal, int>("Sob./Mat.Honor", porcentaje_ord_m + porcentaje_ord_sb, Datos.nalu_ord_m + Datos.nalu_ord_sb));
            decimal.TryParse(Datos.porcentaje_ord_nt, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_nt);
            resumenOrdinaria.Add(new Tuple<string, decimal, int>("Notable", porcentaje_ord_nt, Datos.nalu_ord_nt));
            decimal.TryParse(Datos.porcentaje_ord_ap, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_ap);
            resumenOrdinaria.Add(new Tuple<string, decimal, int>("Aprobado", porcentaje_ord_ap, Datos.nalu_ord_ap));
            decimal.TryParse(Datos.porcentaje_ord_ss, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_ss);
            resumenOrdinaria.Add(new Tuple<string, decimal, int>("Suspenso", porcentaje_ord_ss, Datos.nalu_ord_ss));
            decimal.TryParse(Datos.porcentaje_ord_np, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ord_np);
            resumenOrdinaria.Add(new Tuple<string, decimal, int>("No presentado", porcentaje_ord_np, Datos.nalu_ord_np));

            // Extraordinary sitting follows the same steps and the same five labels, reading the
            // _ext_ fields instead of _ord_.
            decimal.TryParse(Datos.porcentaje_ext_m, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_m);
            decimal.TryParse(Datos.porcentaje_ext_sb, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_sb);
            resumenExtraordinaria.Add(new Tuple<string, decimal, int>("Sob./Mat.Honor", porcentaje_ext_m + porcentaje_ext_sb, Datos.nalu_ext_m + Datos.nalu_ext_sb));
            decimal.TryParse(Datos.porcentaje_ext_nt, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_nt);
            resumenExtraordinaria.Add(new Tuple<string, decimal, int>("Notable", porcentaje_ext_nt, Datos.nalu_ext_nt));
            decimal.TryParse(Datos.porcentaje_ext_ap, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_ap);
            resumenExtraordinaria.Add(new Tuple<string, decimal, int>("Aprobado", porcentaje_ext_ap, Datos.nalu_ext_ap));
            decimal.TryParse(Datos.porcentaje_ext_ss, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_ss);
            resumenExtraordinaria.Add(new Tuple<string, decimal, int>("Suspenso", porcentaje_ext_ss, Datos.nalu_ext_ss));
            decimal.TryParse(Datos.porcentaje_ext_np, System.Globalization.CultureInfo.InvariantCulture, out decimal porcentaje_ext_np);
            resumenExtraordinaria.Add(new Tuple<string, decimal, int>("No presentado", porcentaje_ext_np, Datos.nalu_ext_np));
        }

        /// <summary>
        /// Builds the three pass, fail and not-presented counts used by the student summary table
        /// and chart; these labels go through the localizer, unlike the grade band labels.
        /// </summary>
        private void CargarNAlumnos()
        {
            if (Datos == null)
            {
                resumenNAlumnos = null;
                return;
            }

            resumenNAlumnos = new List<Tuple<string, int>>();
            // Counts are copied unchanged from the DTO; the table's TOTAL comes from a separate
            // field and is not this list's sum.
            resumenNAlumnos.Add(new Tuple<string, int>(Loc["Aprobados"], Datos.nalu_aprobados));
            resumenNAlumnos.Add(new Tuple<string, int>(Loc["Suspensos"], Datos.nalu_suspensos));
            resumenNAlumnos.Add(new Tuple<string, int>(Loc["No presentados"], Datos.nalu_no_presentados));
        }

        #endregion Métodos
    }
}
