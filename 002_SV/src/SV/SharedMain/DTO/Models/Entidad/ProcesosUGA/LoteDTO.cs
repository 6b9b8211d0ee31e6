/*
 * Same as the load batch input, but with a required batch type text.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

public class LoteDTO
{
    /// <summary>
    /// The $ strings use doubled braces, so {0} stays a literal placeholder that validation
    /// replaces with the Display name.
    /// </summary>
    [Display(Name = "Número de lote")]
    [Required(ErrorMessage = $"Debe introducir un valor para el campo {{0}}")]
    public int numlote { get; set; }

    [Display(Name = "Tipo de lote")]
    [Required(ErrorMessage = $"Debe introducir un valor para el campo {{0}}")]
    public string? tipolote { get; set; }

    [Display(Name = "Año")]
    [Required(ErrorMessage = $"Debe introducir un valor para el campo {{0}}")]
    [Range(1980, 3000, ErrorMessage = $"El valor del campo {{0}} debe ser un valor entre {{1}} y {{2}}")]
    public int anyo { get; set; }

    public string? mensaje_respuesta { get; set; }
}
