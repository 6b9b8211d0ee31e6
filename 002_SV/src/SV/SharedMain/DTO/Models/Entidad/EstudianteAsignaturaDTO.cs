/*
 * Pairs a subject's numeric code with its name.
 */
namespace SV.SharedMain.DTO.Models.Entidad
{
    public class EstudianteAsignaturaDTO
    {
        public int cod_asignatura { get; set; }
        public string des_asignatura { get; set; }        
    }
}
