/*
 * Defines a person's identity data and the location catalogue types: a document with names, a
 * country, province and locality hierarchy, and street-type entries. The person, country and
 * province constructors pre-create their document or child collection, so a new object never has
 * those null. A locality points back to its province.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class DatosPersonalesDTO
{
    public DocumentoDTO Documento { get; set; }
    public string Nombre { get; set; }
    public string Apellido1 { get; set; }

    public string Apellido2 { get; set; }
    public DatosPersonalesDTO() //constructor por defecto para evitar null
    {
        Documento = new DocumentoDTO();
    }
}

public class DatosPersonalesLocalidadDTO: SV.SharedMain.DTO.Models.Comun.BaseDTO
{
    public string Id { get; set; }
    public string Nombre { get; set; }
    /// <summary>
    /// Back-reference to the parent province. No constructor sets it, so it stays null until filled
    /// in.
    /// </summary>
    public virtual DatosPersonalesProvinciaDTO Provincia { get; set; }
}

public class DatosPersonalesPaisDTO
{
    public DatosPersonalesPaisDTO()
    {
        Provincias = new List<DatosPersonalesProvinciaDTO>();
    }

    public string Id { get; set; }
    public string Nombre { get; set; }
    public ICollection<DatosPersonalesProvinciaDTO> Provincias { get; set; }
}

public class DatosPersonalesProvinciaDTO
{
    public DatosPersonalesProvinciaDTO()
    {
        Localidades = new List<DatosPersonalesLocalidadDTO>();
    }

    public string Id { get; set; }
    public string Nombre { get; set; }

    public virtual ICollection<DatosPersonalesLocalidadDTO> Localidades { get; set; }
}

public class DatosPersonalesTipoViaDTO : SV.SharedMain.DTO.Models.Comun.BaseDTO
{
    public string Id { get; set; }
    public string Descripcion { get; set; }
}
