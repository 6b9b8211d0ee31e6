/*
 * Renders teaching-staff components on their own, with no sign-in and no server started. The data
 * goes in as parameters or as a cascading value. The tests check what the components work out from
 * it: the access-share bar and the level-1 certificate image, an acta's mean grade and the share
 * of each grade, and the row that joins honours with sobresaliente.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SV.Client;
using SV.Client.Pages.PDI.Actas;
using SV.Client.Pages.PDI.Estadisticas;
using SV.Client.Pages.PDI.EstadisticasAcademicas;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Tests.PDI;

/// <summary>What the teaching-staff pages compute from the data they are given.</summary>
public class PDIReglasTests : BunitContext
{
    public PDIReglasTests()
    {
        // Loose mode lets JS calls that were not planned return defaults instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The charts ask the browser for their size.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new() { Width = 600, Height = 300 });
        // The client's services are registered over a plain HttpClient; no request needs to reach
        // a server, since the data is passed in.
        Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri("http://localhost/") });
        Services.AddSVClient();
    }

    /// <summary>The access bars floor the share of students who accessed; level 1 is pending while its ccd is 0.</summary>
    [Theory]
    [InlineData(7, 9, true, 0f, "width: 77%", "img/certifica_silver_tmp.svg")]
    [InlineData(9, 9, true, 1f, "width: 100%", "img/certifica_silver.svg")]
    [InlineData(0, 0, false, 0f, "width: 0%", null)]
    public void Curso_statistics_floor_the_access_share_and_tell_the_level_1_certificate(
        int accedieron, int alumnos, bool nivel1, float ccd, string barra, string? certificado)
    {
        // 7 of 9 accessed is 77.8%, floored to 77%. Level 1 with ccd 0 shows the temporary silver
        // image and ccd 1 the final one. 0 of 0 gives 0%, and no silver image shows at all.
        var curso = new EstadisticasCursoDTO
        {
            idnumber = "C1", nAlumnosCurso = alumnos, nAlumnosDistinAcceso = accedieron,
            CN1_certificadoNivel1CCD = nivel1, CN1_ccd = ccd, CertificadoUso = [],
        };
        var cut = Render<EstadisticasCursoComponent>(p => p.AddCascadingValue(curso));

        Assert.Contains(barra, cut.Find(".progress-bar").GetAttribute("style"));
        var imagenes = cut.FindAll("img").Select(i => i.GetAttribute("src")).ToList();
        if (certificado != null) Assert.Contains(certificado, imagenes);
        else Assert.DoesNotContain(imagenes, i => i!.Contains("silver"));
    }

    [Fact]
    public void Acta_shows_the_mean_grade_and_the_share_of_each_grade()
    {
        // The mean is (7.5 + 4.0 + 9.2 + 6.9) / 4 = 27.6 / 4 = 6.9. Notable is 2 of the 4 lines,
        // so 50%.
        var acta = new ActaDTO
        {
            Lineas =
            [
                new() { Nota = 7.5, Calificacion = "Notable" }, new() { Nota = 4.0, Calificacion = "Suspenso" },
                new() { Nota = 9.2, Calificacion = "Sobresaliente" }, new() { Nota = 6.9, Calificacion = "Notable" },
            ],
        };
        var cut = Render<ActaComponent>(p => p.Add(c => c.Acta, acta));

        // The expected values are formatted with the current culture, as the component's own N2
        // and P2 output would be.
        Assert.Contains($"{6.9:N2}", cut.Markup);
        var notable = cut.FindAll("table.table-sm tbody tr").Single(f => f.TextContent.Contains("Notable")).TextContent;
        Assert.Contains($"{0.5:P2}", notable);
    }

    /// <summary>Matrícula de Honor and Sobresaliente share one row: their percentages and counts add up.</summary>
    [Theory]
    [InlineData("2.5", "10", 1, 4, "12.5 %", "5")]
    [InlineData("", "7.25", 0, 3, "7.25 %", "3")]
    public void Academic_statistics_join_honours_with_sobresaliente(string pm, string psb, int nm, int nsb, string porcentaje, string alumnos)
    {
        // 2.5 + 10 gives 12.5% and 1 + 4 gives 5 students. An empty honours percentage counts as
        // 0, leaving 7.25% and 3.
        var datos = new EstadisticaAcademicaDTO { porcentaje_ord_m = pm, porcentaje_ord_sb = psb, nalu_ord_m = nm, nalu_ord_sb = nsb };
        var cut = Render<DatosComponent>(p => p.Add(c => c.Datos, datos));

        var fila = cut.FindAll("tr").First(f => f.TextContent.Contains("Sob./Mat.Honor")).TextContent;
        // Commas become points so the check holds whatever decimal separator the culture uses.
        Assert.Contains(porcentaje, fila.Replace(',', '.'));
        Assert.Contains(alumnos, fila);
    }
}
