using Bunit;
using SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias;
using SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias.Solicitudes;

namespace SV.Tests.Convocatorias;

public class ConvocatoriasAdminTests : PaginaTest
{
    [Fact]
    public async Task Solicitudes_lista_las_enviadas_de_la_convocatoria()
    {
        await ComoAsync("pgomez");
        // The call and state chosen on an earlier visit, as the page saved them in sessionStorage.
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_CONVOCATORIA").SetResult("1");
        JSInterop.Setup<string?>("sessionStorage.getItem", "CE_ID_ESTADO").SetResult("2");
        var cut = RenderPagina<SolicitudesPage>();
        cut.WaitForAssertion(() => Assert.Contains("Microeconomía", cut.Markup));
        Assert.Contains("Física", cut.Markup);
        Assert.DoesNotContain("Cálculo I", cut.Markup);
    }
}
