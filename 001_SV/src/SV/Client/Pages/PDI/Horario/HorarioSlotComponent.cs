/*
 * Dialog body for one timetable slot: six read-only fields in a row, each a TALDALIOField<string>
 * whose label is looked up in the localizer by the key passed to AddCampo.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Client.Pages.PDI.Horario
{
    /// <summary>
    /// Detail of one timetable slot, opened as a dialog from the scheduler.
    /// </summary>
    public class HorarioSlotComponent : ComponentBase
    {
        [Inject] IStringLocalizer<App> Loc { get; set; } = null!;

        [Parameter] public ProfesorHorarioSlotDTO Slot { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            // Every value goes through Slot?., so a null Slot yields null in each field. The
            // subject field then becomes " - ", because interpolation prints nulls as empty text.
            AddCampo(builder, 2, "Curso académico", Slot?.anio_aca, 4);
            AddCampo(builder, 3, "Asignatura", $"{Slot?.cod_asignatura} - {Slot?.des_asignatura}", 8);
            AddCampo(builder, 4, "Grupo", Slot?.id_grp_actividad, 4);
            AddCampo(builder, 5, "Aula", Slot?.des_aula, 8);
            // Start and end use a day/month/year pattern with 24-hour time. The sizes pair up as
            // 4+8, 4+8 and 6+6, each pair totalling 12.
            AddCampo(builder, 6, "Inicio", Slot?.inicio.ToString("dd/MM/yyyy HH:mm"), 6);
            AddCampo(builder, 7, "Fin", Slot?.fin.ToString("dd/MM/yyyy HH:mm"), 6);
            builder.CloseElement();
        }

        /// <summary>
        /// Each field sits in its own region, so its numbering starts again at 0.
        /// </summary>
        private void AddCampo(RenderTreeBuilder builder, int secuencia, string titulo, string? valor, int size)
        {
            builder.OpenRegion(secuencia);
            builder.OpenComponent<TALDALIOField<string>>(0);
            builder.AddComponentParameter(1, "Label", Loc[titulo].Value);
            builder.AddComponentParameter(2, "Value", valor);
            builder.AddComponentParameter(3, "Size", size);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
