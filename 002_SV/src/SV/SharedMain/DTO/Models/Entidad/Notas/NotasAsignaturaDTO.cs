/*
 * A subject row in the grades tree; it adds nothing to the shared subject fields.
 */
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.SharedMain.DTO.Models.Entidad.Notas;

public class NotasAsignaturaDTO : AsignaturaDTO
{
}
