/*
 * Input for a load batch: batch number and year, plus a field for the response message.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

public class LoteCargaDTO
{
    [Display(Name = "Número de lote")]
    [Required(ErrorMessage = $"Debe introducir un valor para el campo {{0}}")]
    public int numlote { get; set; }

    /// <summary>
    /// Years outside 1980 to 3000 fail. For 1979, {1} and {2} in the message are filled with those
    /// two bounds.
    /// </summary>
    [Display(Name = "Año")]
    [Required(ErrorMessage = $"Debe introducir un valor para el campo {{0}}")]
    [Range(1980, 3000, ErrorMessage = $"El valor del campo {{0}} debe ser un valor entre {{1}} y {{2}}")]
    public int anyo { get; set; }

    public string? mensaje_respuesta { get; set; }
}
