// Stand-in for the university back end's menu service, which can't be had here: the stored menu
// tree, cut down to the items the signed-in user's active roles may see.
using System.Security.Claims;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Server.Endpoints;

public static class MenuEndpoints
{
    public static void MapMenuEndpoints(this WebApplication app)
    {
        app.MapGet("api/menu", (ClaimsPrincipal user, Store store) =>
            store.Con(s => s.Menu.Select(m => Filtrar(m, user)).OfType<MenuItemDTO>().ToList()));
    }

    /// <summary>
    /// A copy of the item with only the children the user may see, or null. A group stays only
    /// while it keeps a child; a leaf needs one of its roles_menuitem (comma-separated, "*" for any
    /// signed-in user, empty for everyone), as GAPMenuItemAuthorized reads them.
    /// </summary>
    private static MenuItemDTO? Filtrar(MenuItemDTO item, ClaimsPrincipal user)
    {
        var hijos = item.MenuItems.Select(h => Filtrar(h, user)).OfType<MenuItemDTO>().ToList();
        bool visible = item.MenuItems.Count > 0 ? hijos.Count > 0 : Permitido(item.roles_menuitem, user);
        if (!visible) return null;
        return new MenuItemDTO
        {
            id_menuitem = item.id_menuitem,
            icon_menuitem = item.icon_menuitem,
            des1_menuitem = item.des1_menuitem,
            path_menuitem = item.path_menuitem,
            roles_menuitem = item.roles_menuitem,
            MenuItems = hijos,
        };
    }

    private static bool Permitido(string? roles, ClaimsPrincipal user)
    {
        if (string.IsNullOrEmpty(roles)) return true;
        if (user.Identity?.IsAuthenticated != true) return false;
        return roles == "*" || roles.Split(',').Any(r => user.IsInRole(r.Trim()));
    }
}
