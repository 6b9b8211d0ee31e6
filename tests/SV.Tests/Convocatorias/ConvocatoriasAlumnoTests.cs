using System.ComponentModel.DataAnnotations;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Radzen.Blazor;
using SV.Client.Pages.Alumno.SolicitudesConvocatoriaExtraordinaria;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Tests.Convocatorias;

/// <summary>The students' jobs (lgarcia, mdubois) through the real pages and the stand-in.</summary>
public class ConvocatoriasAlumnoTests : PaginaTest
{
    private static readonly TimeSpan Espera = TimeSpan.FromSeconds(5);

    private static void Pulsar<T>(IRenderedComponent<T> cut, string texto) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Contains(texto)).Click();

    [Fact]
    public async Task Mis_solicitudes_son_solo_mias_y_el_borrador_se_elimina()
    {
        await ComoAsync("lgarcia");
        var dialogo = Render<RadzenDialog>();
        var cut = RenderPagina<SolicitudesConvocatoriaExtraordinariaPage>();
        cut.WaitForAssertion(() => Assert.Contains("Cálculo I", cut.Markup), Espera);
        Assert.Contains("Doble Grado en Informática y Matemáticas", cut.Markup);
        Assert.DoesNotContain("Microeconomía", cut.Markup);

        // Drafts come first: the first delete button is the draft's.
        Pulsar(cut, "delete");
        dialogo.WaitForAssertion(() => Assert.Contains("eliminar esta solicitud", dialogo.Markup), Espera);
        Pulsar(dialogo, "Si");
        // The list reloads: it shows the other requests again, without the draft.
        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Física", cut.Markup);
            Assert.DoesNotContain("Cálculo I", cut.Markup);
        }, Espera);
    }

    [Fact]
    public async Task Solicitud_nueva_con_documento_se_envia_y_queda_pendiente()
    {
        await ComoAsync("mdubois");
        var dialogo = Render<RadzenDialog>();
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 0));
        cut.WaitForAssertion(() => Assert.Contains("Convocatoria de gracia 2026-27", cut.Markup), Espera);
        cut.WaitForAssertion(() => Assert.NotNull(cut.FindComponent<SolicitudForm>().Instance.asignaturasAgotadas), Espera);
        await cut.InvokeAsync(() => cut.FindComponent<TALDALIOSelect<int, ConvocatoriaExtraordinariaDTO>>().Instance.Change.InvokeAsync(1));
        cut.WaitForAssertion(() => Assert.EndsWith("/6/file", cut.FindComponent<TALDALIOFileUploader>().Instance.URL), Espera);
        await cut.InvokeAsync(() => cut.FindComponent<TALDALIOSelect<int?, AsignaturaAgotadaDTO>>().Instance.Change.InvokeAsync(202));
        cut.Find("#txt_des_motivo").Change("Ingreso hospitalario");

        // Without the justifying document the request is not sent.
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("Debe adjuntar un documento justificante", cut.Markup), Espera);

        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Encoding.ASCII.GetBytes("%PDF-1.4"), "justificante.pdf", contentType: "application/pdf"));
        // Uploaded and listed back: the request now carries the file.
        cut.WaitForAssertion(() => Assert.Equal("justificante.pdf", cut.FindComponent<SolicitudForm>().Instance.Datos!.Files?.SingleOrDefault()?.Name), Espera);
        cut.Find("form").Submit();
        dialogo.WaitForAssertion(() => Assert.Contains("enviar esta solicitud", dialogo.Markup), Espera);
        Pulsar(dialogo, "Si");
        // Once sent, the page goes back to the list.
        var nav = Services.GetRequiredService<NavigationManager>();
        cut.WaitForAssertion(() => Assert.EndsWith("alumno/solicitudesconvocatoriaextraordinaria", nav.Uri), Espera);

        var lista = RenderPagina<SolicitudesConvocatoriaExtraordinariaPage>();
        lista.WaitForAssertion(() => Assert.Contains("Estadística", lista.Markup), Espera);
        var fila = lista.FindAll("tr").Single(f => f.TextContent.Contains("Estadística"));
        Assert.Contains("PENDIENTE", fila.TextContent);
    }

    [Fact]
    public async Task Solicitud_resuelta_descarga_el_justificante_firmado()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 3));
        cut.WaitForAssertion(() => Assert.Contains("ESTIMADA", cut.Markup), Espera);
        Pulsar(cut, "Descargar resolución");
        var descarga = JSInterop.VerifyInvoke("secureDownloadFromUrl");
        Assert.Contains("missolicitudes/3/justificantefirma", System.Text.Json.JsonSerializer.Serialize(descarga.Arguments[0]));
    }

    /// <summary>The checks the request must pass before SolicitudForm sends it (attributes and Validate).</summary>
    [Theory]
    [InlineData("completa", null)]
    [InlineData("sin documento", nameof(SolicitudConvocatoriaExtraordinariaDTO.Files))]
    [InlineData("sin motivo", nameof(SolicitudConvocatoriaExtraordinariaDTO.des_motivo))]
    [InlineData("gracia sin campus", nameof(SolicitudConvocatoriaExtraordinariaDTO.des_campus))]
    [InlineData("gracia sin convocatoria a evaluar", nameof(SolicitudConvocatoriaExtraordinariaDTO.evalua_convocatoria))]
    [InlineData("permanencia sin curso ni convocatorias", nameof(SolicitudConvocatoriaExtraordinariaDTO.num_convocatorias_agotadas))]
    public void Solicitud_se_envia_solo_con_los_datos_requeridos(string caso, string? campo)
    {
        var s = new SolicitudConvocatoriaExtraordinariaDTO
        {
            id_tipo = 2, id_convocatoria = 1, idg_riu = 100001, nombre = "Lucía", apellido1 = "García", tipo_documento = "NIF",
            documento = "12345678Z", email = "lgarcia@taldalio.es", cod_plan = "G101", des_plan = "Grado", id_campus = 1, des_campus = "Norte",
            id_centro = 10, des_centro = "Ingeniería", id_asignatura = 101, des_asignatura = "Cálculo I", num_convocatorias_agotadas = 6,
            des_motivo = "Enfermedad grave", evalua_convocatoria = "ordinaria", Files = [new FileDTO { Name = "j.pdf" }],
        };
        switch (caso)
        {
            case "sin documento": s.Files = []; break;
            case "sin motivo": s.des_motivo = null; break;
            case "gracia sin campus": s.id_campus = 0; break;
            case "gracia sin convocatoria a evaluar": s.evalua_convocatoria = null; break;
            case "permanencia sin curso ni convocatorias": s.id_tipo = 1; s.num_convocatorias_agotadas = 0; break;
        }
        var errores = new List<ValidationResult>();
        Validator.TryValidateObject(s, new ValidationContext(s), errores, true);
        Assert.Equal(campo == null ? [] : [campo], errores.SelectMany(e => e.MemberNames).Distinct());
    }
}
