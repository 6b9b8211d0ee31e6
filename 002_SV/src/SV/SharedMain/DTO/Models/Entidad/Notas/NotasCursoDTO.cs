/*
 * Root of the grades tree: a course, then its plans, calls and subjects, with an active flag.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Notas;

public class NotasCursoDTO : CursoDTO
{
    public bool CursoActivo { get; set; }
    public List<NotasPlanDTO>? Planes { get; set; }
}
