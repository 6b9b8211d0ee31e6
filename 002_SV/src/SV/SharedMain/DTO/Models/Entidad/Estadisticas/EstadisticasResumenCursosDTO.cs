/*
 * Carries one month's access figures: year and month as text and four double-valued measures of
 * teacher and student access.
 */
namespace SV.SharedMain.DTO.Models.Entidad.Estadisticas;

public class EstadisticasResumenCursosDTO
{
    public string anio { get; set; }
    public string mes { get; set; }
    public double accesosTotalesProfesor { get; set; }
    public double diasDistAcceoProfesor { get; set; }
    public double porcentajeAlumnosAcceso { get; set; }
    public double alumnosDia { get; set; }
}
