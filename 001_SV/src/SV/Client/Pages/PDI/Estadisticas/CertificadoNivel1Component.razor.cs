/*
 * Blazor component code-behind that receives course statistics from an ancestor and gets localized
 * text through dependency injection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Client.Pages.PDI.Estadisticas
{
    public partial class CertificadoNivel1Component : ComponentBase
    {
        /// <summary>
        /// Matched by type from an ancestor CascadingValue, and stays null if none supplies one.
        /// </summary>
        [CascadingParameter]
        public EstadisticasCursoDTO Value { get; set; }

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null;
    }
}
