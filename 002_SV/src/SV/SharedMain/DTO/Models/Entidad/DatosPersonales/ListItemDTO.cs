/*
 * Holds a string id and a string value as a plain pair for lists of options.
 */
namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class ListItemDTO
{
    public string id { get; set; }
    public string Value { get; set; }
}
