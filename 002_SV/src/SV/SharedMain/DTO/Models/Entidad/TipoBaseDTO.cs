/*
 * Lookup item with an id, a code, a description and a sort order; the plain form uses an int id.
 */
namespace SV.SharedMain.DTO.Models.Entidad;

public class TipoBaseDTO : TipoBaseDTO<int>
{
}

public class TipoBaseDTO<T>
{
    /// <summary>
    /// When T is int, T? is plain int, so id starts at 0.
    /// </summary>
    public T? id { get; set; } = default;
    public string? codigo { get; set; }
    public string? descripcion { get; set; }
    public int orden { get; set; }
}
