/*
 * A group and value pair listed under an enrolled subject.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Matriculas;

public class MatriculasActividadDTO
{
    public string? Grupo { get; set; }
    public string? Valor { get; set; }
}
