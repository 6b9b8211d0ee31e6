/*
 * Flat teacher record: identity, contact data, and descriptions of post, department, section,
 * destination centre and campus.
 */
namespace SV.SharedMain.DTO.Models.Entidad;
public class ProfesorDTO
{
    public ProfesorDTO()
    {
    }
    /// <summary>
    /// Unlike PersonaBaseDTO, nothing here carries validation attributes; idg_riu is a long and
    /// defaults to 0 when absent.
    /// </summary>
    public long idg_riu {get; set;}    
    public string? usuario {get; set;}
    public string? email {get; set;}
    public string? nombre {get; set;}
    public string? apellido1 {get; set;}
    public string? apellido2 {get; set;}
    public string? documento {get; set;}
    public int tipo_documento {get; set;}
    public string? telefono {get; set;}
    public string? des1_plaza {get; set;}
    public string? des1_unidad_depto {get; set;}
    public string? des1_subun_secc {get; set;}
    public string? des1_centro_destino {get; set;}
    public string? des_campus {get; set;}
}
