using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;
using SV.Client.Pages.Administrador.Usuarios;
using SV.Client.Services;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Tests.Administrador;

/// <summary>
/// The filters and order that the users grid sends as OData to the stand-in, and its paging, as
/// the rows that come back.
/// </summary>
public class ConsultaODataTests : PaginaTest
{
    private static readonly string[] Apellidos = ["García Pérez", "Dubois", "Martín Ruiz", "Sánchez Vidal", "Rodríguez López", "Gómez Alonso"];

    [Theory]
    [InlineData("nombre", FilterOperator.Contains, "AR", false, "Dubois,Rodríguez López")]
    [InlineData("nombre", FilterOperator.DoesNotContain, "a", false, "Gómez Alonso")]
    [InlineData("apellidos", FilterOperator.StartsWith, "m", false, "Martín Ruiz")]
    [InlineData("usuario", FilterOperator.Equals, "CRODRIGUEZ", false, "Rodríguez López")]
    [InlineData("documento", FilterOperator.EndsWith, "z", false, "García Pérez")]
    [InlineData("nombre", FilterOperator.Contains, "a", true, "Sánchez Vidal,Rodríguez López,Martín Ruiz,García Pérez,Dubois")]
    public async Task Users_grid_filters_and_orders_on_the_server(string columna, FilterOperator operador, string valor, bool desc, string esperados)
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<UsuariosPage>();
        cut.WaitForAssertion(() => Assert.Contains("Gómez Alonso", cut.Markup));
        var grid = cut.FindComponent<RadzenDataGrid<UsuarioDTO>>().Instance;
        var columnaGrid = grid.ColumnsCollection.First(c => c.Property == columna);

        await cut.InvokeAsync(async () =>
        {
            columnaGrid.SetFilterOperator(operador);
            columnaGrid.SetFilterValue(valor);
            if (desc) grid.OrderByDescending("apellidos");
            await grid.Reload();
        });

        cut.WaitForAssertion(() => Assert.Equal(esperados, string.Join(",", Apellidos
            .Where(a => cut.Markup.Contains(a)).OrderBy(a => cut.Markup.IndexOf(a)))));
    }

    [Fact]
    public async Task Users_page_counts_every_match_and_returns_one_page()
    {
        await ComoAsync("pgomez");
        var pagina = await Services.GetRequiredService<UsersOdataService>().GetUsersAsync(null, 2, 2, "apellidos", null, null, true);
        Assert.Equal(6, pagina.Count);
        Assert.Equal(["pgomez", "jmartin"], pagina.Value.Select(u => u.usuario));
    }
}
