/*
 * Pairs a receipt reference with an _ori set and a _dti set, each holding an academic year, a
 * student file number and a plan code; every field is required.
 */
using System.ComponentModel.DataAnnotations;

namespace SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

public class ModificacionReciboDTO
{
    [Display(Name = "Refencia de recibo")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? refreb { get; set; }

    [Display(Name = "Año académico")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? anyaca_ori { get; set; }
    
    [Display(Name = "Nº de expediente del/la estudiante")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? exp_ori { get; set; }

    [Display(Name = "Código del plan")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? plan_ori { get; set; }
    
    /// <summary>
    /// These _dti fields reuse the Display names of the _ori fields, so validation messages for a
    /// pair read the same and only the member name tells them apart.
    /// </summary>
    [Display(Name = "Año académico")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? anyaca_dti { get; set; }
    
    [Display(Name = "Nº de expediente del/la estudiante")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? exp_dti { get; set; }
    
    [Display(Name = "Código del plan")]
    [Required(ErrorMessage = $"Debes indicar un valor para {{0}}")]
    public string? plan_dti { get; set; }
}
