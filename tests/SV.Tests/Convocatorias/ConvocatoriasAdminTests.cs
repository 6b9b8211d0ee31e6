/*
 * Drives the administrator pages for extraordinary calls as a vice-rectorate user. Each test signs
 * in with ComoAsync, renders a real page with RenderPagina, and acts on it through the base
 * class's Pulsar or a form's Change and Submit. It then waits with EsperarTexto or EsperarAviso
 * until the server's answer reaches the markup or the notification service. Saves are checked a
 * second way by rendering the list page afterwards, so both renders go through the same signed-in
 * client and the same server store. Tests that confirm a dialog render a RadzenDialog first,
 * because the dialog service draws into it.
 */
using System.Text.Json;
using Bunit;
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

/// <summary>The vice-rectorate's jobs (pgomez holds vicest).</summary>
public class ConvocatoriasAdminTests : ConvocatoriasTest
{
    [Fact]
    public async Task Convocatoria_nueva_exige_descripcion_y_sale_en_la_lista()
    {
        await ComoAsync("pgomez");
        var form = RenderPagina<ConvocatoriaForm>(p => p.Add(x => x.Value, new ConvocatoriaExtraordinariaDTO()));
        // Waiting for the academic year text means the form has rendered its data before the
        // first, empty submit.
        EsperarTexto(form, "2026/2027");
        // An empty description must block the save with the validation message; only the second
        // submit, after the description is filled, saves.
        form.Find("form").Submit();
        EsperarTexto(form, "Debe indicar un valor para Convocatoria");
        form.Find("#txt_descripcion").Change("Convocatoria de prueba");
        form.Find("form").Submit();
        EsperarAviso(form, "Registro guardado");
        // Rendering the list after the save checks that the record reached the server's store, not
        // just the form's own state.
        var lista = RenderPagina<ConvocatoriasExtraordinariasPage>();
        EsperarTexto(lista, "Convocatoria de prueba");
    }

    [Fact]
    public async Task Solicitudes_enviadas_de_la_convocatoria_y_su_excel()
    {
        await ComoAsync("pgomez");
        // The call and state chosen on an earlier visit, as the page keeps them in sessionStorage.
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_CONVOCATORIA").SetResult("1");
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_ESTADO").SetResult("2");
        // With call 1 and state 2 restored from storage, the list shows only requests that match
        // both filters.
        var cut = RenderPagina<SolicitudesPage>();
        EsperarTexto(cut, "Microeconomía");
        Assert.Contains("Física", cut.Markup);
        Assert.DoesNotContain("Cálculo I", cut.Markup);
        Pulsar(cut, "Descargar");
        // Waits for exactly one downloadFromBase64 call. Serializing its first argument lets the
        // file name be checked whatever that argument's type is.
        cut.WaitForState(() => JSInterop.Invocations["downloadFromBase64"].Count == 1);
        Assert.Contains("solicitudes.xlsx", JsonSerializer.Serialize(JSInterop.Invocations["downloadFromBase64"][0].Arguments[0]));
    }

    [Fact]
    public async Task Estimar_la_envia_a_firma_con_vista_previa_y_deja_cancelar_el_envio()
    {
        await ComoAsync("pgomez");
        // The dialog host is rendered before the page so that the confirmation the page opens has
        // somewhere to appear.
        var dialogo = Render<RadzenDialog>();
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, 2));
        EsperarTexto(cut, "Estimar solicitud");
        Pulsar(cut, "Estimar solicitud");
        EsperarTexto(dialogo, "Te dispones a estimar");
        // The confirmation must embed exactly one PDF viewer with the preview before Estimar is
        // pressed.
        Esperar(dialogo, () => Assert.Single(dialogo.FindComponents<TALDALIOPdfDocumentoViewer>()));
        Pulsar(dialogo, "Estimar");
        // After confirming, the page offers to cancel the send, shows the request as estimada and
        // no longer offers estimating it.
        EsperarTexto(cut, "Cancelar envío");
        Assert.Contains("estimada", cut.Markup);
        Assert.DoesNotContain("Estimar solicitud", cut.Markup);
    }

    /// <summary>The request page offers resolving and editing while the request waits for review, not once resolved.</summary>
    [Theory]
    [InlineData(2, true)]
    [InlineData(3, false)]
    public async Task Solicitud_se_resuelve_y_edita_solo_pendiente_de_revision(int id, bool pendiente)
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<SolicitudPage>(p => p.Add(x => x.Id, id));
        EsperarTexto(cut, "Datos Personales");
        // For a pending request both resolve buttons must appear together, and neither for a
        // resolved one; the justificante download works the other way round.
        Assert.Equal(pendiente, cut.Markup.Contains("Estimar solicitud") && cut.Markup.Contains("Denegar solicitud"));
        Assert.Equal(pendiente, cut.FindAll("button").Any(b => b.TextContent.Contains("Editar")));
        Assert.Equal(!pendiente, cut.Markup.Contains("Descargar justificante"));
        // No request is sent to signing here, so cancelling a send is never offered in either
        // case.
        Assert.DoesNotContain("Cancelar envío", cut.Markup);
    }

    [Fact]
    public async Task Consulta_de_usuario_muestra_sus_asignaturas_y_planes_agotados()
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<ConsultaUsuarioPage>();
        var buscador = cut.FindComponent<TALDALIOAutocomplete<UsuarioDTO>>();
        // Waits for the autocomplete's first load, then calls LoadData and ValueChanged directly,
        // as typing a document number and picking the only match would.
        Esperar(cut, () => Assert.NotNull(buscador.Instance.Data));
        await cut.InvokeAsync(() => buscador.Instance.LoadData.InvokeAsync(new LoadDataArgs { Filter = "12345678" }));
        Esperar(cut, () => Assert.Single(buscador.Instance.Data ?? []));
        await cut.InvokeAsync(() => buscador.Instance.ValueChanged.InvokeAsync(buscador.Instance.Data.Single()));
        Pulsar(cut, "Consultar");
        EsperarTexto(cut, "Cálculo I");
        EsperarTexto(cut, "Doble Grado en Informática y Matemáticas");
        // Microeconomía must not appear, so the results hold only the chosen user's subjects and
        // plans.
        Assert.DoesNotContain("Microeconomía", cut.Markup);
    }

    [Fact]
    public async Task Plantilla_de_certificado_se_ve_rellena_y_se_duplica()
    {
        await ComoAsync("pgomez");
        var form = RenderPagina<Certificados.PlantillaForm>(p => p.Add(x => x.Id, 1));
        // The preview shows template 1 already filled with a request's data.
        EsperarTexto(form, "Solicitud 7 de Ana Ejemplo Prueba");
        // Duplicar turns the form into an unsaved copy. Saving creates it, and the list then shows
        // the original description with " - copia" added.
        Pulsar(form, "Duplicar");
        EsperarTexto(form, "Guardar");
        form.Find("form").Submit();
        EsperarAviso(form, "Registro creado");
        var lista = RenderPagina<Certificados.PlantillasPage>();
        EsperarTexto(lista, "Estimación de convocatoria de gracia - copia");
    }

    [Fact]
    public async Task Plantilla_de_email_vacia_se_rechaza_y_editada_sale_en_la_lista()
    {
        await ComoAsync("pgomez");
        var nueva = RenderPagina<Emails.PlantillaForm>();
        EsperarTexto(nueva, "Guardar");
        nueva.Find("form").Submit();
        // A new, empty email template must fail validation on the sender field.
        EsperarTexto(nueva, "Debe indicar un valor para Emisor");

        var form = RenderPagina<Emails.PlantillaForm>(p => p.Add(x => x.Id, 1));
        // Template 1 opens read-only, so the edit button must be clicked before the description
        // input exists; hence WaitForElement.
        Esperar(form, () => Assert.Contains(form.FindAll("button"), b => b.TextContent.Contains("Editar")));
        Pulsar(form, "Editar");
        form.WaitForElement("input#txt_descripcion").Change("Acuse de recibo revisado");
        form.Find("form").Submit();
        EsperarAviso(form, "Registro guardado");
        var lista = RenderPagina<Emails.PlantillasPage>();
        EsperarTexto(lista, "Acuse de recibo revisado");
    }
}
