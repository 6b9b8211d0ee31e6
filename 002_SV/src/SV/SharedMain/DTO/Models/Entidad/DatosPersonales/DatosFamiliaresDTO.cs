/*
 * Groups two tutors' personal data and a shared residence address. The constructor creates all
 * three so callers can set nested fields without null checks. Only Residencia is marked for nested
 * validation.
 */
using System.ComponentModel.DataAnnotations;
using SV.SharedMain.DTO.Models.Comun;

namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class DatosFamiliaresDTO
{
    public DatosFamiliaresDTO() //constructor por defecto para evitar null
    {
        Tutor1 = new DatosPersonalesDTO();
        Tutor2 = new DatosPersonalesDTO();
        Residencia = new DireccionDTO();
    }
    public DatosPersonalesDTO Tutor1 { get; set; }

    public DatosPersonalesDTO Tutor2 { get; set; }

    [ValidateComplexType]
    public DireccionDTO Residencia { get; set; }
}
