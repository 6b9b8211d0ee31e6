using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SV.Client.Pages.PDI;
using SV.Client.Pages.PDI.Actas;
using SV.Client.Pages.PDI.CVAsignaturas;
using SV.Client.Pages.PDI.Encuestas;
using SV.Client.Pages.PDI.Estadisticas;
using SV.Client.Pages.PDI.EstadisticasAcademicas;
using SV.Client.Pages.PDI.Horario;
using SV.Client.Pages.PDI.Tutorados;
using SV.Client.Pages.PDI.Tutorias;
using SV.Client.Shared;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Tests.PDI;

/// <summary>Each teaching-staff page signed in as jmartin shows his data and not asanchez's.</summary>
public class PDIPaginasTests : PaginaTest
{
    // The charts ask the browser for their size.
    public PDIPaginasTests() => JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new() { Width = 600, Height = 300 });

    /// <summary>
    /// Waits up to ten seconds for the signed-in user's text and only then checks that the other
    /// text is absent, so the absence check does not pass trivially on the empty first render.
    /// </summary>
    private void Muestra<TPagina>(string suyo, string ajeno) where TPagina : IComponent
    {
        var cut = RenderPagina<TPagina>();
        cut.WaitForAssertion(() => Assert.Contains(suyo, cut.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain(ajeno, cut.Markup);
    }

    [Fact]
    public async Task Actas_lists_the_reports_of_each_call_of_the_first_group()
    {
        await ComoAsync("jmartin");
        var cut = RenderPagina<ActasPage>();
        cut.WaitForAssertion(() => Assert.Contains("Extraordinaria", cut.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Ordinaria", cut.Markup);
        // The listing must stop at the first group, so a subject from other data must not appear
        // even after the reports have loaded.
        Assert.DoesNotContain("Física General", cut.Markup);
    }

    [Fact]
    public async Task Actas_of_a_teacher_without_courses_shows_the_empty_table()
    {
        // This seeded user has no courses, so the table's empty-data message must appear; this
        // wait uses the longer default timeout set in PaginaTest.
        await ComoAsync("pgomez");
        var cut = RenderPagina<ActasPage>();
        cut.WaitForAssertion(() => Assert.Contains("No hay datos para mostrar.", cut.Markup));
    }

    [Fact]
    public async Task CVAsignatura_shows_its_pending_groups_and_virtual_courses()
    {
        await ComoAsync("jmartin");
        // The subject code and active course are passed directly as parameters, and the expected
        // heading combines the subject's name with that course.
        var cut = Render<CVAsignaturaComponent>(p => p.Add(c => c.CodigoAsignatura, "102").Add(c => c.CursoActivo, "2026-27"));
        cut.WaitForAssertion(() => Assert.Contains("Cálculo 2026-27", cut.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Grupo B2", cut.Markup);
    }

    [Fact]
    public async Task DatosPersonales_shows_my_post() { await ComoAsync("jmartin"); Muestra<DatosPersonalesPage>("Profesor Titular de Universidad", "Escuela Politécnica"); }

    [Fact]
    public async Task Encuestas_shows_my_subject_surveys_of_the_chosen_year()
    {
        await ComoAsync("jmartin");
        var cut = RenderPagina<EncuestasPage>();
        cut.WaitForAssertion(() => Assert.Contains("Explica con claridad", cut.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Física General", cut.Markup);
        // The first dropdown label holds the selected year, and 2025/2026 must be preselected
        // without any user choice.
        Assert.Equal("2025/2026", cut.FindAll(".rz-dropdown-label")[0].TextContent.Trim());
    }

    [Fact]
    public async Task Estadisticas_shows_the_first_course_of_my_newest_year() { await ComoAsync("jmartin"); Muestra<EstadisticasPage>("ALG-2025", "FIS-2025"); }

    [Fact]
    public async Task EstadisticasAcademicas_shows_my_subjects_statistics() { await ComoAsync("jmartin"); Muestra<EstadisticasAcademicasPage>("Grado en Matemáticas", "Grado en Física"); }

    [Fact]
    public async Task Tutorados_lists_my_tutees() { await ComoAsync("jmartin"); Muestra<TutoradosPage>("Ortega", "Navarro"); }

    [Fact]
    public async Task Tutorado_detail_shows_the_tutees_own_grades()
    {
        await ComoAsync("jmartin");
        // The tutee is identified only by document type and number, so the grades shown must come
        // from the lookup of that person.
        var marc = new PersonaBaseDTO { tipo_documento = 5, documento = "X1234567L", nombre = "Marc" };
        var cut = Render<TutoradoComponent>(p => p.Add(c => c.Tutorado, marc));
        cut.WaitForAssertion(() => Assert.Contains("Microeconomía", cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Home_widgets_show_the_certificates_of_my_courses() { await ComoAsync("jmartin"); Muestra<EstadisticasCertificadosCursos>("CAL-2025", "MEC-2025"); }

    [Fact]
    public async Task Horario_shows_this_weeks_slots_and_downloads_the_ical()
    {
        await ComoAsync("jmartin");
        var cut = RenderPagina<HorarioPage>();
        cut.WaitForAssertion(() => Assert.Contains("Álgebra Lineal (A1) - Aula 1", cut.Markup), TimeSpan.FromSeconds(10));

        // Single throws if there is no iCal button or more than one; clicking it navigates, and
        // bUnit's navigation manager records the target URI.
        cut.FindAll("button").Single(b => b.TextContent.Contains("iCal")).Click();
        Assert.EndsWith("api/profesores/1/45678912S/horario/ical?response_type=text/calendar&access_token=",
            Services.GetRequiredService<BunitNavigationManager>().Uri);
    }

    [Fact]
    public async Task Tutoria_is_saved_and_listed_but_refused_without_its_day()
    {
        await ComoAsync("jmartin");
        // A null day must mark the day label as required and block the submit with the validation
        // message.
        var sinDia = Render<TutoriaComponent>(p => p.Add(c => c.Value, Tutoria(null)));
        Assert.Contains("*", sinDia.Find("label[for=ddl_dia]").TextContent);
        sinDia.Find("form").Submit();
        sinDia.WaitForAssertion(() => Assert.Contains("The Día field is required.", sinDia.Markup));

        var nueva = Render<TutoriaComponent>(p => p.Add(c => c.Value, Tutoria("5")));
        nueva.Find("form").Submit();
        var avisos = Services.GetRequiredService<Radzen.NotificationService>().Messages;
        nueva.WaitForAssertion(() => Assert.Contains(avisos, m => m.Detail == "Registro guardado"), TimeSpan.FromSeconds(10));

        var lista = RenderPagina<TutoriasPage>();
        lista.WaitForAssertion(() => Assert.Contains("Viernes", lista.Markup), TimeSpan.FromSeconds(10));
        // The listing must show the new slot's day and three rows in total, the saved one
        // included.
        Assert.Equal(3, lista.FindAll("tbody tr").Count);
    }

    /// <summary>
    /// A 17:00–18:00 slot at a fixed campus, building and location; the null-forgiving operator
    /// lets a null day through so the required-field check can be tested.
    /// </summary>
    private static HorarioTutoriaDTO Tutoria(string? dia) => new()
    {
        dia = dia!, hora_inicio = TimeSpan.FromHours(17), hora_fin = TimeSpan.FromHours(18),
        Campus = new() { id_campus = 2 }, Edificio = new() { cod_edificio = "CS2" }, Ubicacion = new() { cod_ubicacion = "CS2-S1" },
    };
}
