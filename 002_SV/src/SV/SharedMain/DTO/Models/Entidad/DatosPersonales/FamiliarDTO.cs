/*
 * Carries a relative's document and names. There is no constructor, so Documento starts null.
 */
namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class FamiliarDTO
{
    public DocumentoDTO Documento { get; set; }
    public string Nombre { get; set; }
    public string Apellido1 { get; set; }
    public string Apellido2 { get; set; }
}
