/*
 * Holds a postal address as free-text parts plus id/name pairs for street type, country, province
 * and municipality, and composes a one-line street address from some of those parts.
 */
namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class DireccionDTO
{
    public string IdTipoVia { get; set; }
    public string TipoVia { get; set; }

    public string Direccion { get; set; }

    public string Numero { get; set; }
    public string Escalera { get; set; }
    public string Letra { get; set; }
    public string Piso { get; set; }

    public string IdPais { get; set; }
    public string Pais { get; set; }

    public string IdProvincia { get; set; }
    public string Provincia { get; set; }

    public string IdMunicipio { get; set; }
    public string Municipio { get; set; }

    public string CP { get; set; }
    public string Tefefono { get; set; }

    public string DireccionCompleta
    {
        get
        {
            // Empty parts are skipped, while Direccion is used as is. For example, "Mayor", "5",
            // "", "3", "B" gives "Mayor, 5, 3º B", and a null Direccion with Numero "5" gives ",
            // 5". Street type, place names and CP are left out.
            string dir = Direccion;
            if (!string.IsNullOrEmpty(Numero))
                dir += ", " + Numero;
            if (!string.IsNullOrEmpty(Escalera))
                dir += ", " + Escalera;
            if (!string.IsNullOrEmpty(Piso))
                dir += ", " + Piso + "º";
            if (!string.IsNullOrEmpty(Letra))
                dir += " " + Letra;

            return dir;
        }
    }
}
