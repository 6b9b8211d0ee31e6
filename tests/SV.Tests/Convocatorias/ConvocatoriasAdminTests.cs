using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;
using SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias;
using SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias.Solicitudes;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using TALDALIO.GAP.DTO.Auth;
using Certificados = SV.Client.Pages.Administrador.PlantillasCertificados;
using Emails = SV.Client.Pages.Administrador.PlantillasEmails;

namespace SV.Tests.Convocatorias;

/// <summary>The vice-rectorate's jobs (pgomez holds vicest) through the real pages and the stand-in.</summary>
public class ConvocatoriasAdminTests : PaginaTest
{
    private static readonly TimeSpan Espera = TimeSpan.FromSeconds(5);

    /// <summary>Waits for the page's notification that the save ended, e.g. "Registro guardado".</summary>
    private void EsperarAviso<T>(IRenderedComponent<T> cut, string detalle) where T : IComponent
    {
        var avisos = Services.GetRequiredService<NotificationService>().Messages;
        cut.WaitForAssertion(() => Assert.Contains(avisos.ToList(), m => m.Detail == detalle), Espera);
    }

    [Fact]
    public async Task Convocatoria_nueva_exige_descripcion_y_sale_en_la_lista()
    {
        await ComoAsync("pgomez");
        var form = RenderPagina<ConvocatoriaForm>(p => p.Add(x => x.Value, new ConvocatoriaExtraordinariaDTO()));
        form.WaitForAssertion(() => Assert.Contains("Curso 2026-27", form.Markup), Espera);
        form.Find("form").Submit();
        form.WaitForAssertion(() => Assert.Contains("Debe indicar un valor para Convocatoria", form.Markup), Espera);

        form.Find("#txt_descripcion").Change("Convocatoria de prueba");
        form.Find("form").Submit();
        EsperarAviso(form, "Registro guardado");
        var lista = RenderPagina<ConvocatoriasExtraordinariasPage>();
        lista.WaitForAssertion(() => Assert.Contains("Convocatoria de prueba", lista.Markup), Espera);
    }

    [Fact]
    public async Task Solicitudes_lista_las_enviadas_de_la_convocatoria_y_las_descarga()
    {
        await ComoAsync("pgomez");
        // The call and state chosen on an earlier visit, as the page saved them in sessionStorage.
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_CONVOCATORIA").SetResult("1");
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_ESTADO").SetResult("2");
        var cut = RenderPagina<SolicitudesPage>();
        cut.WaitForAssertion(() => Assert.Contains("Microeconomía", cut.Markup), Espera);
        Assert.Contains("Física", cut.Markup);
        Assert.DoesNotContain("Cálculo I", cut.Markup);

        cut.FindAll("button").First(b => b.TextContent.Contains("Descargar")).Click();
        cut.WaitForState(() => JSInterop.Invocations["downloadFromBase64"].Count == 1);
        var descarga = JSInterop.VerifyInvoke("downloadFromBase64");
        Assert.Contains("solicitudes.xlsx", System.Text.Json.JsonSerializer.Serialize(descarga.Arguments[0]));
    }

    [Fact]
    public async Task Estimar_solicitud_la_envia_a_firma_y_permite_cancelar_el_envio()
    {
        await ComoAsync("pgomez");
        var dialogo = Render<RadzenDialog>();
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 2));
        cut.WaitForAssertion(() => Assert.Contains("Estimar solicitud", cut.Markup), Espera);

        cut.FindAll("button").First(b => b.TextContent.Contains("Estimar solicitud")).Click();
        dialogo.WaitForAssertion(() => Assert.Contains("Te dispones a estimar", dialogo.Markup), Espera);
        dialogo.WaitForAssertion(() => Assert.Single(dialogo.FindComponents<TALDALIOPdfDocumentoViewer>()), Espera);
        dialogo.FindAll("button").First(b => b.TextContent.Contains("Estimar")).Click();

        cut.WaitForAssertion(() => Assert.Contains("Cancelar envío", cut.Markup), Espera);
        Assert.Contains("estimada", cut.Markup);
        Assert.DoesNotContain("Estimar solicitud", cut.Markup);
    }

    /// <summary>What the request page offers: resolving and editing while pending review, neither once resolved.</summary>
    [Theory]
    [InlineData(2, true)]
    [InlineData(3, false)]
    public async Task Solicitud_ofrece_resolver_y_editar_solo_pendiente_de_revision(int id, bool pendiente)
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, id));
        cut.WaitForAssertion(() => Assert.Contains("Datos Personales", cut.Markup), Espera);
        Assert.Equal(pendiente, cut.Markup.Contains("Estimar solicitud"));
        Assert.Equal(pendiente, cut.Markup.Contains("Denegar solicitud"));
        Assert.Equal(pendiente, cut.FindAll("button").Any(b => b.TextContent.Contains("Editar")));
        Assert.Equal(!pendiente, cut.Markup.Contains("Descargar justificante"));
        Assert.DoesNotContain("Cancelar envío", cut.Markup);
    }

    [Fact]
    public async Task Consulta_de_usuario_muestra_sus_asignaturas_y_planes_agotados()
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<ConsultaUsuarioPage>();
        var buscador = cut.FindComponent<TALDALIOAutocomplete<UsuarioDTO>>();
        cut.WaitForAssertion(() => Assert.NotNull(buscador.Instance.Data), Espera);
        await cut.InvokeAsync(() => buscador.Instance.LoadData.InvokeAsync(new LoadDataArgs { Filter = "12345678" }));
        cut.WaitForAssertion(() => Assert.Single(buscador.Instance.Data ?? []), Espera);
        await cut.InvokeAsync(() => buscador.Instance.ValueChanged.InvokeAsync(buscador.Instance.Data.Single()));

        cut.FindAll("button").First(b => b.TextContent.Contains("Consultar")).Click();
        cut.WaitForAssertion(() => Assert.Contains("Cálculo I", cut.Markup), Espera);
        cut.WaitForAssertion(() => Assert.Contains("Doble Grado en Informática y Matemáticas", cut.Markup), Espera);
        Assert.DoesNotContain("Microeconomía", cut.Markup);
    }

    [Fact]
    public async Task Plantilla_de_certificado_se_ve_rellena_y_se_duplica()
    {
        await ComoAsync("pgomez");
        var form = RenderPagina<Certificados.PlantillaForm>(p => p.Add(x => x.Id, 1));
        form.WaitForAssertion(() => Assert.Contains("Solicitud 7 de Ana Ejemplo Prueba", form.Markup), Espera);

        form.FindAll("button").First(b => b.TextContent.Contains("Duplicar")).Click();
        form.WaitForAssertion(() => Assert.Contains("Guardar", form.Markup), Espera);
        form.Find("form").Submit();
        EsperarAviso(form, "Registro creado");
        var lista = RenderPagina<Certificados.PlantillasPage>();
        lista.WaitForAssertion(() => Assert.Contains("Estimación de convocatoria de gracia - copia", lista.Markup), Espera);
        Assert.Contains("Denegación de convocatoria de gracia", lista.Markup);
    }

    [Fact]
    public async Task Plantilla_de_email_nueva_vacia_se_rechaza_y_editada_sale_en_la_lista()
    {
        await ComoAsync("pgomez");
        var nueva = RenderPagina<Emails.PlantillaForm>();
        nueva.WaitForAssertion(() => Assert.Contains("Guardar", nueva.Markup), Espera);
        nueva.Find("form").Submit();
        nueva.WaitForAssertion(() => Assert.Contains("Debe indicar un valor para Emisor", nueva.Markup), Espera);

        var form = RenderPagina<Emails.PlantillaForm>(p => p.Add(x => x.Id, 1));
        form.WaitForAssertion(() => Assert.Contains(form.FindAll("button"), b => b.TextContent.Contains("Editar")), Espera);
        form.FindAll("button").First(b => b.TextContent.Contains("Editar")).Click();
        form.WaitForElement("input#txt_descripcion").Change("Acuse de recibo revisado");
        form.Find("form").Submit();
        EsperarAviso(form, "Registro guardado");
        var lista = RenderPagina<Emails.PlantillasPage>();
        lista.WaitForAssertion(() => Assert.Contains("Acuse de recibo revisado", lista.Markup), Espera);
        Assert.Contains("Resolución estimatoria", lista.Markup);
    }
}
