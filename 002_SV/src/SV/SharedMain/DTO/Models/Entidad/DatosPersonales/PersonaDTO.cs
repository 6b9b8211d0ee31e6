/*
 * Models a person's profile: personal and family data, sex, nationality, social-security and
 * family-size fields, birth date and place, residence, email, mobile and a required nuss. The
 * constructor pre-creates the nested family, personal and residence objects.
 * UpdateDatosPersonalesDTO repeats most of these fields without attributes or a constructor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TALDALIO.DataAnnotation;

namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class PersonaDTO
{
    public PersonaDTO() //constructor por defecto para evitar null
    {

        this.DatosFamiliares = new DatosFamiliaresDTO();
        this.DatosPersonales = new DatosPersonalesDTO();
        this.Residencia = new DireccionDTO();

    }

    public DatosPersonalesDTO DatosPersonales { get; set; }

    public string IdSexo { get; set; }
    public string Sexo { get; set; }

    public string IdNacionalidad { get; set; }
    public string Nacionalidad { get; set; }

    public string NumeroSeguridadSocial { get; set; }
    public string CCC { get; set; }
    public string FamiliaNumerosa { get; set; }
    public string IdGradoFamiliaNumerosa { get; set; }
    public string GradoFamiliaNumerosa { get; set; }
    /// <summary>
    /// A DateTime, so a birth date that was never set reads as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime NacimientoFecha { get; set; }

    public string NacimientoIdPais { get; set; }
    public string NacimientoPais { get; set; }
    public string NacimientoIdProvincia { get; set; }
    public string NacimientoProvincia { get; set; }
    public string NacimientoIdMunicipio { get; set; }
    public string NacimientoMunicipio { get; set; }

    /// <summary>
    /// Marked for nested validation of its own members, which include the family Residencia with
    /// its own marker.
    /// </summary>
    [ValidateComplexType]
    public DatosFamiliaresDTO DatosFamiliares { get; set; }

    [ValidateComplexType]
    public DireccionDTO Residencia { get; set; }

    /// <summary>
    /// EmailAddress checks the format, while DataType only describes the kind of value. A null
    /// value passes, so the field is optional.
    /// </summary>
    [StringLength(250)]
    [Display(Name = "e-Mail")]
    [DataType(DataType.EmailAddress)]
    [EmailAddress]
    public string Email { get; set; }

    [StringLength(100)]
    [DataType(DataType.PhoneNumber)]
    [Phone]
    public string Movil { get; set; }

    /// <summary>
    /// nuss is both required and checked by the NUSS attribute. NumeroSeguridadSocial above carries
    /// no attributes.
    /// </summary>
    [NUSS]
    [Required]
    [Display(Name = "Nº de Seguridad social")]
    public string nuss { get; set; }
}

/// <summary>
/// NacimientoFecha is a string here, unlike the DateTime in PersonaDTO, and there is no nuss
/// member. Nested objects stay null until set.
/// </summary>
public class UpdateDatosPersonalesDTO
{
    public DatosPersonalesDTO DatosPersonales { get; set; }
    public string IdSexo { get; set; }
    public string Sexo { get; set; }
    public string IdNacionalidad { get; set; }
    public string Nacionalidad { get; set; }
    public string NumeroSeguridadSocial { get; set; }
    public string CCC { get; set; }
    public string FamiliaNumerosa { get; set; }
    public string IdGradoFamiliaNumerosa { get; set; }
    public string GradoFamiliaNumerosa { get; set; }
    public string NacimientoFecha { get; set; }
    public string NacimientoIdPais { get; set; }
    public string NacimientoPais { get; set; }
    public string NacimientoIdProvincia { get; set; }
    public string NacimientoProvincia { get; set; }
    public string NacimientoIdMunicipio { get; set; }
    public string NacimientoMunicipio { get; set; }
    public DatosFamiliaresDTO DatosFamiliares { get; set; }
    public DireccionDTO Residencia { get; set; }
    public string Email { get; set; }
    public string Movil { get; set; }
}
