/*
 * A navigation menu node that nests child nodes of its own type and has an id, an icon, a label, a
 * path and a role string.
 */
using SV.SharedMain.DTO.Models.Comun;
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad;

public class MenuItemDTO : BaseDTO
{
    /// <summary>
    /// Starting with an empty list lets code walk MenuItems on a leaf node without a null check.
    /// </summary>
    public MenuItemDTO()
    {
        MenuItems = new List<MenuItemDTO>();
    }
    [StringLength(50)]
    [Display(Order = 1, Name = "ID")]
    [DataType(DataType.Text)]
    public string? id_menuitem { get; set; }

    [StringLength(50)]
    [Display(Order = 1, Name = "Icono")]
    [DataType(DataType.Text)]
    public string? icon_menuitem { get; set; }

    [StringLength(100)]
    [Display(Order = 1, Name = "Menu")]
    [DataType(DataType.Text)]
    public string? des1_menuitem { get; set; }

    public string? path_menuitem { get; set; }

    public string? roles_menuitem { get; set; }

    public List<MenuItemDTO> MenuItems { get; set; }

}
