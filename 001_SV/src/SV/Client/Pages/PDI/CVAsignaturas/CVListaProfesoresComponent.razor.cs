/*
 * Presentational component whose parent supplies a title and a list of professors as parameters;
 * it holds no logic.
 */
using SV.SharedMain.DTO.Models.Entidad;
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;

namespace SV.Client.Pages.PDI.CVAsignaturas
{
    public partial class CVListaProfesoresComponent
    {
        [Parameter]
        public String Titulo { get; set; }
        [Parameter]
        public List<ProfesorDTO> Profesores { get; set; }
    }
}
