/*
 * Each test calls ComoAsync with a student's usuario, renders one page and waits for a value from
 * that student's record before asserting. Downloads are checked through the JS interop call the
 * page makes, decoding base64 or fetching a path, then read as Excel with MiniExcel; pages that
 * change data are checked by what shows afterwards.
 */
using System.Text.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using Radzen;
using SV.Client.Pages.Alumno;
using SV.Client.Pages.Alumno.Convalidaciones;
using SV.Client.Pages.Alumno.CreditosReconocidos;
using SV.Client.Pages.Alumno.DatosPersonales;
using SV.Client.Pages.Alumno.Matriculas;
using SV.Client.Pages.Alumno.Notas;
using SV.Client.Pages.Alumno.Profesores;
using SV.Client.Pages.Alumno.ProgresoAcademico;
using SV.Client.Pages.Alumno.Recibos;
using SV.Client.Pages.Alumno.Traslados;
using SV.Client.Shared;

namespace SV.Tests.Alumno;

/// <summary>Each student page, signed in as a seeded student, against the stand-in's records.</summary>
public class AlumnoPaginasTests : PaginaTest
{
    /// <summary>
    /// Each student's own subject must show and the other student's must not.
    /// </summary>
    [Theory]
    [InlineData("lgarcia", "Estructuras de Datos", "Microeconomía")]
    [InlineData("mdubois", "Microeconomía", "Estructuras de Datos")]
    public async Task Notas_shows_the_students_own_grades(string usuario, string propia, string ajena)
    {
        await ComoAsync(usuario);
        var cut = RenderPagina<NotasPage>();
        cut.WaitForAssertion(() => Assert.Contains(propia, cut.Markup));
        Assert.DoesNotContain(ajena, cut.Markup);
    }

    [Fact]
    public async Task Matriculas_lists_the_plan_and_exports_its_rows()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<MatriculasPage>();
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tbody tr").Count));

        await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent.Contains("Descargar")).Click());

        // This page hands the file to JS as base64 in the Content property, not as a path to
        // fetch.
        var descarga = JSInterop.VerifyInvoke("downloadFromBase64");
        var json = JsonSerializer.SerializeToElement(descarga.Arguments[0]);
        var filas = new MemoryStream(Convert.FromBase64String(json.GetProperty("Content").GetString()!))
            .Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
        Assert.Equal(["Estructuras de Datos", "Bases de Datos", "Cálculo"], filas.Select(f => f["Asignatura"]));
    }

    [Fact]
    public async Task ProgresoAcademico_shows_the_first_plan()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<ProgresoAcademicoPage>();
        cut.WaitForAssertion(() => Assert.Contains("Programación I", cut.Markup));
        Assert.Contains("Matrícula de honor en Programación I", cut.Markup);
    }

    [Fact]
    public async Task Convalidaciones_shows_the_first_plans_recognitions()
    {
        await ComoAsync("mdubois");
        var cut = RenderPagina<ConvalidacionesPage>();
        cut.WaitForAssertion(() => Assert.Contains("Economía de la Empresa", cut.Markup));
        Assert.Contains("Francés C1", cut.Markup);
    }

    [Fact]
    public async Task CreditosReconocidos_counts_and_adds_the_credits_of_each_plan()
    {
        await ComoAsync("mdubois");
        var cut = RenderPagina<ReconocimientosPage>();
        cut.WaitForAssertion(() => Assert.Contains("Máster en Finanzas", cut.Markup));
        // The badges of both plans are gathered, so the counts and credit sums are checked among
        // them without tying them to one plan.
        var resumen = cut.FindAll("span.badge").Select(b => b.TextContent.Trim()).ToList();
        Assert.Contains("2 reconocimientos", resumen);
        Assert.Contains("4 créditos", resumen);
        Assert.Contains("6 créditos", resumen);
    }

    [Fact]
    public async Task Traslados_shows_each_transfer_with_its_subjects()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<TrasladosPage>();
        cut.WaitForAssertion(() => Assert.Contains("Universidad de Córdoba", cut.Markup));
        Assert.Contains("Universidad de Granada", cut.Markup);
        // Clicking the first panel's title bar shows the transfer's subjects that the asserts
        // below need.
        await cut.InvokeAsync(() => cut.Find(".rz-panel-titlebar a, .rz-panel-titlebar button").Click());
        Assert.Contains("Física I", cut.Markup);
        Assert.Contains("NOTABLE (7.5)", cut.Markup);
    }

    [Fact]
    public async Task Recibos_shows_the_first_years_receipts()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<RecibosPage>();
        cut.WaitForAssertion(() => Assert.Contains("R25-0002", cut.Markup));
        // Only the first year's receipts are shown, so a receipt of another year must be absent.
        Assert.DoesNotContain("R24-0107", cut.Markup);
        // The row toggler expands the first receipt to reveal its detail rows.
        await cut.InvokeAsync(() => cut.Find(".rz-row-toggler").Click());
        Assert.Contains("Domiciliación", cut.Markup);
    }

    [Fact]
    public async Task Profesores_download_holds_the_teachers_on_screen()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<ProfesoresPage>();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        // Names come from the third cell of each row, in screen order.
        var enPantalla = cut.FindAll("tbody tr").Select(tr => tr.Children[2].TextContent.Trim()).ToList();

        await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent.Contains("Descargar")).Click());

        var ruta = JsonSerializer.SerializeToElement(JSInterop.VerifyInvoke("secureDownloadFromUrl").Arguments[0]).GetProperty("path").GetString();
        var excel = await Services.GetRequiredService<HttpClient>().GetStreamAsync(ruta);
        var memoria = new MemoryStream();
        await excel.CopyToAsync(memoria);
        Assert.Equal(enPantalla, memoria.Query(useHeaderRow: true).Cast<IDictionary<string, object>>().Select(f => (string)f["Nombre"]));
    }

    [Fact]
    public async Task TutorPersonal_shows_the_students_tutor()
    {
        await ComoAsync("mdubois");
        var cut = RenderPagina<TutorPersonalPage>();
        cut.WaitForAssertion(() => Assert.Contains("jmartin@taldalio.es", cut.Markup));
    }

    [Fact]
    public async Task ProgresoResumen_totals_each_type_with_gained_plus_pending()
    {
        await ComoAsync("lgarcia");
        // The gauge asks JS for its size through Radzen.createGauge; this answers any such call
        // with a 300 by 300 box, as no browser measures it.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createGauge", _ => true).SetResult(new() { Width = 300, Height = 300 });
        var cut = Render<ProgresoResumenComponent>();
        cut.WaitForAssertion(() => Assert.Contains("Grado en Matemáticas", cut.Markup));
        var fila = cut.FindAll("tr").First(tr => tr.TextContent.Contains("OBLIGATORIA"));
        // Worked row: 18 plus 114 gives the total 132, and the last cell also reads 132.
        Assert.Equal(["OBLIGATORIA", "18", "114", "132", "132"], fila.Children.Select(td => td.TextContent.Trim()));
    }

    [Fact]
    public async Task AnulaMatricula_removes_the_cancelled_study()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<AnulaMatriculaPage>();
        cut.WaitForAssertion(() => Assert.Contains("Grado en Ingeniería Informática", cut.Markup));

        // The first enabled Anular button, which must belong to Ingeniería Informática for the
        // assert below to hold.
        var anular = cut.FindAll("button").First(b => b.TextContent.Contains("Anular") && !b.HasAttribute("disabled"));
        // Not awaited: the click waits on the confirmation dialog, which the next line closes with
        // true.
        _ = cut.InvokeAsync(() => anular.Click());
        await cut.InvokeAsync(() => Services.GetRequiredService<DialogService>().Close(true));

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Grado en Matemáticas", cut.Markup);
            Assert.DoesNotContain("Grado en Ingeniería Informática", cut.Markup);
        });
    }

    [Fact]
    public async Task DatosPersonales_saves_the_social_security_number_and_refuses_it_empty()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<DatosPersonalesPage>();
        cut.WaitForAssertion(() => Assert.Contains("281234567840", cut.Markup));

        // An empty number must fail validation with the required message naming the field's
        // display name.
        await Guardar(cut, "");
        cut.WaitForAssertion(() => Assert.Contains("The Nº de Seguridad social field is required.", cut.Markup));
        await Guardar(cut, "411020304021");
        // Success is read from the NotificationService's messages, not from the markup.
        cut.WaitForAssertion(() => Assert.Contains("Registro guardado", Services.GetRequiredService<NotificationService>().Messages.Select(m => m.Detail)));

        // A fresh render loads the data again, so the new number showing proves it was saved, not
        // just kept in the form.
        var recargada = RenderPagina<DatosPersonalesPage>();
        recargada.WaitForAssertion(() => Assert.Contains("411020304021", recargada.Markup));
    }

    private static async Task Guardar(IRenderedComponent<Microsoft.AspNetCore.Components.Authorization.CascadingAuthenticationState> cut, string nuss)
    {
        // Editar is clicked only when present, so the same steps work when the form is still
        // editable after the failed empty save.
        var editar = cut.FindAll("button").FirstOrDefault(b => b.TextContent.Contains("Editar"));
        if (editar != null) await cut.InvokeAsync(() => editar.Click());
        // Single needs exactly one enabled input, the social security number; any more would
        // throw.
        await cut.InvokeAsync(() => cut.FindAll("input").Single(i => !i.HasAttribute("disabled")).Change(nuss));
        // Submitting the last form on the page runs its validation and save.
        await cut.InvokeAsync(() => cut.Find("form:last-of-type").Submit());
    }
}
