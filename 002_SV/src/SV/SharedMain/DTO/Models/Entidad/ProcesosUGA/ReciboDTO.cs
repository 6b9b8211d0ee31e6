/*
 * A single required receipt reference, validated with the same message as the receipt change
 * request.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

public class ReciboDTO
{
    [Display(Name = "Refencia de recibo")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? refreb { get; set; }
}
