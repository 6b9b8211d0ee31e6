using System.Net.Http.Json;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Tests.Server;

public class MenuEndpointsTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    [Theory]
    [InlineData("lgarcia", "/alumno/notas", "/administrador/usuarios")]
    [InlineData("jmartin", "/pdi/horario", "/alumno/notas")]
    [InlineData("crodriguez", "/uga/lotes", "/pdi/actas")]
    [InlineData("pgomez", "/administrador/aplicaciones", "/pdi/horario")]
    public async Task Menu_holds_what_the_roles_allow(string usuario, string visible, string oculta)
    {
        var client = await server.ClienteComoAsync(usuario);

        var menu = await client.GetFromJsonAsync<List<MenuItemDTO>>("api/menu");
        var rutas = menu!.SelectMany(m => m.MenuItems.Prepend(m)).Select(m => m.path_menuitem).ToList();

        Assert.Contains(visible, rutas);
        Assert.DoesNotContain(oculta, rutas);
        Assert.All(menu!, m => Assert.True(m.path_menuitem != null || m.MenuItems.Count > 0));
    }
}
