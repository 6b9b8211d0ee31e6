/*
 * Covers what a student can do with extraordinary-call requests: list their own, delete a draft,
 * create and send a new one with a supporting document, and download a resolved request's signed
 * resolution. The page tests follow the admin pattern. They sign in through ComoAsync, render
 * through RenderPagina, act, and wait until the server's answer reaches the markup, a dialog or
 * the navigation manager. The last theory renders no page and signs nobody in; it runs Validator
 * on a request DTO directly.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.Json;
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

/// <summary>The students' jobs (lgarcia, mdubois).</summary>
public class ConvocatoriasAlumnoTests : ConvocatoriasTest
{
    [Fact]
    public async Task Mis_solicitudes_son_solo_mias_y_el_borrador_se_elimina()
    {
        await ComoAsync("lgarcia");
        var dialogo = Render<RadzenDialog>();
        var cut = RenderPagina<SolicitudesConvocatoriaExtraordinariaPage>();
        EsperarTexto(cut, "Cálculo I");
        // The student's own requests show with their plan, while another student's Microeconomía
        // request stays hidden.
        Assert.Contains("Doble Grado en Informática y Matemáticas", cut.Markup);
        Assert.DoesNotContain("Microeconomía", cut.Markup);
        // Drafts are listed first: the first delete button is the draft's.
        Pulsar(cut, "delete");
        EsperarTexto(dialogo, "eliminar esta solicitud");
        Pulsar(dialogo, "Si");
        Esperar(cut, () =>
        {
            Assert.Contains("Física", cut.Markup);
            Assert.DoesNotContain("Cálculo I", cut.Markup);
        });
    }

    [Fact]
    public async Task Solicitud_nueva_se_envia_con_documento_y_queda_pendiente()
    {
        await ComoAsync("mdubois");
        var dialogo = Render<RadzenDialog>();
        // Id 0 opens the page for a new request.
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 0));
        EsperarTexto(cut, "Convocatoria de gracia 2026-27");
        var form = cut.FindComponent<SolicitudForm>();
        // The form's list of exhausted subjects must be loaded before a call is chosen.
        Esperar(cut, () => Assert.NotNull(form.Instance.asignaturasAgotadas));
        // Chooses call 1 by invoking the select's Change callback rather than a DOM event.
        await cut.InvokeAsync(() => cut.FindComponent<TALDALIOSelect<int, ConvocatoriaExtraordinariaDTO>>().Instance.Change.InvokeAsync(1));
        // Choosing the call saves the draft; the document goes to the saved request.
        Esperar(cut, () => Assert.EndsWith("/6/file", cut.FindComponent<TALDALIOFileUploader>().Instance.URL));
        // Picks the exhausted subject with id 202 the same way.
        await cut.InvokeAsync(() => cut.FindComponent<TALDALIOSelect<int?, AsignaturaAgotadaDTO>>().Instance.Change.InvokeAsync(202));
        cut.Find("#txt_des_motivo").Change("Ingreso hospitalario");
        cut.Find("form").Submit();
        // The first submit has no file, so it must stop on the missing-document message.
        EsperarTexto(cut, "Debe adjuntar un documento justificante");

        // Uploads a file holding only a PDF header, then waits until the form's Files lists it by
        // name.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Encoding.ASCII.GetBytes("%PDF-1.4"), "justificante.pdf", contentType: "application/pdf"));
        Esperar(cut, () => Assert.Equal("justificante.pdf", form.Instance.Datos!.Files?.SingleOrDefault()?.Name));
        cut.Find("form").Submit();
        // The second submit asks for confirmation; after Si the page must navigate back to the
        // student's request list.
        EsperarTexto(dialogo, "enviar esta solicitud");
        Pulsar(dialogo, "Si");
        var nav = Services.GetRequiredService<NavigationManager>();
        Esperar(cut, () => Assert.EndsWith("alumno/solicitudesconvocatoriaextraordinaria", nav.Uri));

        var lista = RenderPagina<SolicitudesConvocatoriaExtraordinariaPage>();
        EsperarTexto(lista, "Estadística");
        // The new request's row must show PENDIENTE. Fila requires exactly one row that contains
        // the subject.
        Assert.Contains("PENDIENTE", Fila(lista, "Estadística").TextContent);
    }

    [Fact]
    public async Task Solicitud_resuelta_descarga_el_justificante_firmado()
    {
        await ComoAsync("lgarcia");
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 3));
        EsperarTexto(cut, "ESTIMADA");
        Pulsar(cut, "Descargar resolución");
        // VerifyInvoke throws until the call has happened, so wrapping it in Esperar waits for the
        // click's asynchronous work.
        Esperar(cut, () => JSInterop.VerifyInvoke("secureDownloadFromUrl"));
        var descarga = JSInterop.VerifyInvoke("secureDownloadFromUrl");
        // The first argument must point at request 3's signed-justificante endpoint.
        Assert.Contains("missolicitudes/3/justificantefirma", JsonSerializer.Serialize(descarga.Arguments[0]));
    }

    /// <summary>The checks a request must pass before SolicitudForm sends it (its attributes and Validate).</summary>
    [Theory]
    [InlineData("completa", null)]
    [InlineData("sin documento", nameof(SolicitudConvocatoriaExtraordinariaDTO.Files))]
    [InlineData("sin motivo", nameof(SolicitudConvocatoriaExtraordinariaDTO.des_motivo))]
    [InlineData("gracia sin campus", nameof(SolicitudConvocatoriaExtraordinariaDTO.des_campus))]
    [InlineData("gracia sin convocatoria a evaluar", nameof(SolicitudConvocatoriaExtraordinariaDTO.evalua_convocatoria))]
    [InlineData("permanencia sin curso ni convocatorias", nameof(SolicitudConvocatoriaExtraordinariaDTO.num_convocatorias_agotadas))]
    public void Solicitud_se_envia_solo_con_los_datos_requeridos(string caso, string? campo)
    {
        // A complete type-2 request, the gracia case with campus and evaluated call. Each case
        // below breaks one rule and expects errors on that member alone.
        var s = new SolicitudConvocatoriaExtraordinariaDTO
        {
            id_tipo = 2, id_convocatoria = 1, idg_riu = 1, nombre = "Lucía", apellido1 = "García", tipo_documento = "NIF",
            documento = "12345678Z", email = "l@x.es", cod_plan = "G101", des_plan = "Grado", id_campus = 1, des_campus = "Norte",
            id_centro = 10, des_centro = "Ingeniería", id_asignatura = 101, des_asignatura = "Cálculo I", num_convocatorias_agotadas = 6,
            des_motivo = "Enfermedad", evalua_convocatoria = "ordinaria", Files = [new FileDTO { Name = "j.pdf" }],
        };
        switch (caso)
        {
            case "sin documento": s.Files = []; break;
            case "sin motivo": s.des_motivo = null; break;
            // Only id_campus is cleared, yet the error must name des_campus, so the campus rule
            // reports under that member.
            case "gracia sin campus": s.id_campus = 0; break;
            case "gracia sin convocatoria a evaluar": s.evalua_convocatoria = null; break;
            // Type 1 with zero exhausted calls must fail on num_convocatorias_agotadas; the gracia
            // fields that are still filled add no error.
            case "permanencia sin curso ni convocatorias": s.id_tipo = 1; s.num_convocatorias_agotadas = 0; break;
        }
        var errores = new List<ValidationResult>();
        // The final true checks every property's attributes, not only Required; the DTO's own
        // Validate runs once the attributes pass.
        Validator.TryValidateObject(s, new ValidationContext(s), errores, true);
        // Member names are compared without duplicates, so a rule that reports the same member
        // twice counts once; the complete case must yield none.
        Assert.Equal(campo == null ? [] : [campo], errores.SelectMany(e => e.MemberNames).Distinct());
    }
}
