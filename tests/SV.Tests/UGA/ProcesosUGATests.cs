/*
 * Runs the academic office's batch and record pages against the in-memory server. Results are
 * checked in the server's own store, not only in the markup. PaginaAsync signs in, renders the
 * dialog host and then the page, in that order, because each confirmation is clicked inside a
 * dialog. Leer runs a query on the store through its Con method, and each test calls it after the
 * page reports success. The private Pulsar waits for a page button to be enabled, clicks it, then
 * clicks the matching confirmation button.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;
using SV.Client.Pages.UGA.Adaptaciones;
using SV.Client.Pages.UGA.Lotes;
using SV.Client.Pages.UGA.Mandatos;
using SV.Client.Pages.UGA.Recibos;
using SV.Client.Shared.TALDALIOComponents;
using SV.Server;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Tests.UGA;

/// <summary>The academic office's processes, signed in as crodriguez (uga), confirming each dialog.</summary>
public class ProcesosUGATests : PaginaTest
{
    /// <summary>
    /// Set by PaginaAsync and null until then, so Pulsar works only after PaginaAsync has run.
    /// </summary>
    private IRenderedComponent<RadzenDialog> dialogos = null!;

    private async Task<IRenderedComponent<CascadingAuthenticationState>> PaginaAsync<T>() where T : IComponent
    {
        await ComoAsync("crodriguez");
        dialogos = Render<RadzenDialog>();
        return RenderPagina<T>();
    }

    /// <summary>
    /// Reads the store held by the server's own service provider, which is the one the page's
    /// requests changed.
    /// </summary>
    private T Leer<T>(Func<Store, T> leer) => Servidor.Services.GetRequiredService<Store>().Con(leer);

    /// <summary>
    /// Single requires exactly one plan enrolment with that document in the store.
    /// </summary>
    private string PlanDe(string numero_documento) => Leer(s => s.MatriculasPlan.Single(m => m.numero_documento == numero_documento).id_plan);

    [Fact]
    public async Task Replica_moves_the_enrolment_to_the_destination_plan_and_its_undo_moves_it_back()
    {
        var cut = await PaginaAsync<ReplicasPage>();
        // The page has two student searches: the first is for replicating and the second for
        // undoing.
        var buscadores = cut.FindComponents<TALDALIOAutocomplete<AlumnoDTO>>();

        await ElegirAlumnoAsync(cut, buscadores[0]);
        Pulsar(cut, "Adaptar/Replicar", "Continuar");
        cut.WaitForAssertion(() => Assert.Contains("Replica/Adaptación completada", cut.Markup));
        // Replicating moves the enrolment from plan 0310 to 0320, and the undo puts it back in
        // 0310.
        Assert.Equal("0320", PlanDe("12345678"));

        await ElegirAlumnoAsync(cut, buscadores[1]);
        Pulsar(cut, "Deshacer Adaptar/Replicar", "Continuar");
        cut.WaitForAssertion(() => Assert.Equal("0310", PlanDe("12345678")));
    }

    [Fact]
    public async Task Generated_batch_is_recorded_with_its_number_year_and_type()
    {
        var cut = await PaginaAsync<LotesPage>();
        await LlenarLoteAsync(cut, 7, "GRA");
        Pulsar(cut, "Generar lote", "Si");
        cut.WaitForAssertion(() => Assert.Contains("Lote 7/", cut.Markup));
        var lote = Leer(s => s.Lotes.Single());
        // The year is compared with DateTime.Now, so the batch must carry the current year.
        Assert.Equal((7, DateTime.Now.Year, "GRA"), (lote.numlote, lote.anyo, lote.tipolote));
    }

    /// <summary>
    /// Number 0 or no type keeps Generar lote disabled; 7 with IMP enables it.
    /// </summary>
    [Theory]
    [InlineData(0, "GRA", true)]
    [InlineData(7, null, true)]
    [InlineData(7, "IMP", false)]
    public async Task Batch_needs_a_number_and_a_type(int numlote, string? tipolote, bool deshabilitado)
    {
        var cut = await PaginaAsync<LotesPage>();
        await LlenarLoteAsync(cut, numlote, tipolote);
        cut.WaitForAssertion(() => Assert.Equal(deshabilitado, Botones(cut, "Generar lote")[0].HasAttribute("disabled")));
    }

    [Fact]
    public async Task Loading_a_received_SET_stores_its_records()
    {
        var cut = await PaginaAsync<LotesPage>();
        // The third and fourth int fields are the received batch's number and year, chosen by
        // their position.
        var campos = cut.FindComponents<TALDALIOFormField<int>>();
        campos[2].Find("input").Change("1");
        campos[3].Find("input").Change("2026");
        Pulsar(cut, "CARGAR", "Si");
        cut.WaitForAssertion(() => Assert.Contains("2 registros cargados", cut.Markup));
        // Every SET record of batch 1/2026 must now be marked cargado, matching the 2 the message
        // reports.
        Assert.True(Leer(s => s.RegistrosSET.Where(r => r.numlote == 1 && r.anyo == 2026).All(r => r.cargado)));
    }

    [Fact]
    public async Task Signing_leaves_no_mandate_pending()
    {
        var cut = await PaginaAsync<MandatosPage>();
        Pulsar(cut, "Firmar mandatos", "Firmar");
        cut.WaitForAssertion(() => Assert.Contains("Firma de mandatos completada correctamente.", cut.Markup));
        // After signing, no mandate may keep a null signing date.
        Assert.DoesNotContain(Leer(s => s.Mandatos.ToList()), m => m.fecha_firma == null);
    }

    [Fact]
    public async Task Modified_receipt_takes_the_new_year_record_and_plan()
    {
        var cut = await PaginaAsync<RecibosPage>();
        // Filled by position: the receipt reference, then year, record and plan, then the new
        // year, record and plan that the receipt must take.
        string[] valores = ["R2025000101", "2025", "1001", "0310", "2026", "1101", "0320"];
        var campos = cut.FindComponents<TALDALIOFormField<string>>();
        for (int i = 0; i < valores.Length; i++) campos[i].Find("input").Change(valores[i]);
        Pulsar(cut, "Guardar", "Si");
        cut.WaitForAssertion(() => Assert.Contains("Recibo R2025000101 modificado correctamente", cut.Markup));
        var recibo = Leer(s => s.Recibos.Single(r => r.refreb == "R2025000101"));
        Assert.Equal(("2026", "1101", "0320"), (recibo.anyaca, recibo.exp, recibo.plan));
    }

    [Fact]
    public async Task Invalid_receipt_is_valid_again()
    {
        var cut = await PaginaAsync<RecibosPage>();
        // Types the receipt to validate into the page's last string field; ultimo then picks the
        // last Guardar, the one for that section.
        cut.FindComponents<TALDALIOFormField<string>>()[^1].Find("input").Change("R2025000102");
        Pulsar(cut, "Guardar", "Si", ultimo: true);
        cut.WaitForAssertion(() => Assert.Contains("Recibo R2025000102 validado correctamente", cut.Markup));
        Assert.False(Leer(s => s.Recibos.Single(r => r.refreb == "R2025000102").invalido));
    }

    /// <summary>
    /// Picks the student from the list the search loaded from the server when it opened (typing a
    /// filter runs Radzen's dynamic LINQ, which fails with System.Linq.Dynamic.Core 1.7.4).
    /// </summary>
    private static async Task ElegirAlumnoAsync(IRenderedComponent<IComponent> cut, IRenderedComponent<TALDALIOAutocomplete<AlumnoDTO>> buscador)
    {
        // Waits until the loaded data holds the student, then sets the dropdown's value through
        // its callback.
        cut.WaitForAssertion(() => Assert.Contains(buscador.Instance.Data ?? [], a => a.Numero_documento == "12345678"));
        var lista = buscador.FindComponent<RadzenDropDown<AlumnoDTO>>();
        await cut.InvokeAsync(() => lista.Instance.ValueChanged.InvokeAsync(buscador.Instance.Data.First(a => a.Numero_documento == "12345678")));
    }

    private static async Task LlenarLoteAsync(IRenderedComponent<IComponent> cut, int numlote, string? tipolote)
    {
        // The first int field is the batch number. The type is set through the dropdown's
        // ValueChanged and left unset when null.
        cut.FindComponents<TALDALIOFormField<int>>()[0].Find("input").Change(numlote.ToString());
        var tipo = cut.FindComponent<RadzenDropDown<string>>();
        if (tipolote != null) await cut.InvokeAsync(() => tipo.Instance.ValueChanged.InvokeAsync(tipolote));
    }

    /// <summary>Clicks the page's button once it is enabled, then the confirmation dialog's.</summary>
    private void Pulsar(IRenderedComponent<IComponent> cut, string boton, string confirmar, bool ultimo = false)
    {
        // Finds the button again on every call, so the wait and the click use the element from the
        // latest render.
        IElement Boton() => ultimo ? Botones(cut, boton)[^1] : Botones(cut, boton)[0];
        cut.WaitForAssertion(() => Assert.False(Boton().HasAttribute("disabled")));
        Boton().Click();
        // The dialog opens asynchronously, so the wait lasts until a button with the confirmation
        // text exists.
        dialogos.WaitForAssertion(() => Assert.NotEmpty(Botones(dialogos, confirmar)));
        Botones(dialogos, confirmar)[0].Click();
    }

    /// <summary>
    /// Matches the trimmed text exactly, so "Guardar" does not also match a longer label that
    /// merely contains it.
    /// </summary>
    private static List<IElement> Botones(IRenderedComponent<IComponent> cut, string texto) =>
        cut.FindAll("button").Where(b => b.TextContent.Trim() == texto).ToList();
}
