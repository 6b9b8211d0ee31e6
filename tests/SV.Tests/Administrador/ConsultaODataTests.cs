/*
 * Each test calls ComoAsync, renders a page and waits for a seeded surname before touching the
 * grid, since rows load asynchronously. Grid changes run inside cut.InvokeAsync, and results are
 * read from the markup, from the service called directly, or from the Excel file behind the
 * download button, fetched with the test's HttpClient and parsed by MiniExcel.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using Radzen;
using Radzen.Blazor;
using SV.Client.Pages.Administrador.Roles;
using SV.Client.Pages.Administrador.Usuarios;
using SV.Client.Services;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Tests.Administrador;

/// <summary>
/// The filters and order that the users grid sends as OData to the stand-in, and its paging, as
/// the rows that come back; the downloads of the users and roles grids hold the rows on screen.
/// </summary>
public class ConsultaODataTests : PaginaTest
{
    /// <summary>
    /// Every seeded surname; the check at the end of the theory sees only rows whose surname is
    /// listed here.
    /// </summary>
    private static readonly string[] Apellidos = ["García Pérez", "Dubois", "Martín Ruiz", "Sánchez Vidal", "Rodríguez López", "Gómez Alonso"];

    /// <summary>
    /// Rows two and six split the users: the five whose nombre contains "a" are the ones row two
    /// drops, listed by apellidos descending. "CRODRIGUEZ" is upper case yet expects a match, so
    /// the comparison ignores case.
    /// </summary>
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

        // Keeps the surnames found in the markup and orders them by where they first appear, so
        // both which rows show and their order are checked.
        cut.WaitForAssertion(() => Assert.Equal(esperados, string.Join(",", Apellidos
            .Where(a => cut.Markup.Contains(a)).OrderBy(a => cut.Markup.IndexOf(a)))));
    }

    [Fact]
    public async Task Users_page_counts_every_match_and_returns_one_page()
    {
        await ComoAsync("pgomez");
        var pagina = await Services.GetRequiredService<UsersOdataService>().GetUsersAsync(null, 2, 2, "apellidos", null, null, true);
        // Count is every match, all six users, while Value holds only the two users of the
        // requested page.
        Assert.Equal(6, pagina.Count);
        Assert.Equal(["pgomez", "jmartin"], pagina.Value.Select(u => u.usuario));
    }

    /// <summary>Filters the grid's column, then clicks "Descargar" and reads the file the page asks for.</summary>
    private async Task<List<string>> DescargaAsync<T>(IRenderedComponent<CascadingAuthenticationState> cut, string columna, string? valor, string enExcel) where T : notnull
    {
        var grid = cut.FindComponent<RadzenDataGrid<T>>().Instance;
        // A null value clears the column's filter and leaves the grid's order alone; any other
        // value also orders by that column descending.
        await cut.InvokeAsync(async () =>
        {
            grid.ColumnsCollection.First(c => c.Property == columna).SetFilterValue(valor);
            if (valor != null) grid.OrderByDescending(columna);
            await grid.Reload();
        });
        await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent.Contains("Descargar")).Click());
        // Last, because a test may download more than once and each click adds an invocation; the
        // argument is turned into JSON to read its path.
        var descarga = JSInterop.Invocations["secureDownloadFromUrl"].Last().Arguments[0];
        var ruta = JsonSerializer.SerializeToElement(descarga).GetProperty("path").GetString();
        var memoria = new MemoryStream();
        await (await Services.GetRequiredService<HttpClient>().GetStreamAsync(ruta)).CopyToAsync(memoria);
        return memoria.Query(useHeaderRow: true).Cast<IDictionary<string, object>>().Select(f => (string)f[enExcel]).ToList();
    }

    [Fact]
    public async Task Users_download_with_a_filter_holds_only_the_rows_on_screen_in_their_order()
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<UsuariosPage>();
        cut.WaitForAssertion(() => Assert.Contains("Dubois", cut.Markup));
        var filas = await DescargaAsync<UsuarioDTO>(cut, "apellidos", "EZ", "Apellidos");
        // Surnames containing "ez" in any case, by apellidos descending: Dubois and Martín Ruiz
        // drop out, while Gómez Alonso stays though "ez" is not at its end.
        Assert.Equal(["Sánchez Vidal", "Rodríguez López", "Gómez Alonso", "García Pérez"], filas);
        // The sixth cell of each row holds the surname, so the file must match the screen row by
        // row.
        Assert.Equal(filas, cut.FindAll("tbody tr").Select(tr => tr.Children[5].TextContent.Trim()));
    }

    [Fact]
    public async Task Roles_download_holds_all_the_roles_then_only_the_filtered_ones()
    {
        await ComoAsync("pgomez");
        var cut = RenderPagina<RolesPage>();
        cut.WaitForAssertion(() => Assert.Contains("Vicerrectorado de Estudiantes", cut.Markup));
        Assert.Equal(["Administrador", "Alumno", "PDI", "UGA", "Vicerrectorado de Estudiantes"], await DescargaAsync<RolDTO>(cut, "Name", null, "Name"));
        var filas = await DescargaAsync<RolDTO>(cut, "Name", "AD", "Name");
        // "AD" keeps Vicerrectorado de Estudiantes and Administrador, ordered by name descending.
        Assert.Equal(["Vicerrectorado de Estudiantes", "Administrador"], filas);
        Assert.Equal(filas, cut.FindAll("tbody tr").Select(tr => tr.Children[2].TextContent.Trim()));
    }
}
