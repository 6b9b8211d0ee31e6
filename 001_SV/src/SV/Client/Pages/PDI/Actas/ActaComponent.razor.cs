/*
 * Recomputes the mean mark and a per-grade summary from the Acta parameter's lines each time
 * parameters are set, keeping both in fields that are rebuilt from scratch on every call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SV.Client.Pages.PDI.Actas
{
    public partial class ActaComponent : ComponentBase
    {
        [Inject] private IStringLocalizer<App> Loc { get; set; }

        [Parameter] public ActaDTO Acta { get; set; }

        private double media = 0;
        /// <summary>
        /// Each tuple holds a grade, how many lines carry it, and that count's share of all lines.
        /// </summary>
        private List<Tuple<string, int, double>> resumen;

        protected override void OnParametersSet()
        {
            //calcular media
            media = Acta.Lineas.Sum(l => l.Nota) / Acta.Lineas.Count;

            // Extract values into an array
            resumen = new List<Tuple<string, int, double>>();
            // Grades are made distinct so that each one gets exactly one summary entry.
            string[] calificaciones = Acta.Lineas.Select(l => l.Calificacion).Distinct().ToArray();
            var total = Acta.Lineas.Count;
            //recorrer array de calificaciones generando una colección de tuplas con tres valores: calificacion, nºEstudiantes y proporción

            foreach (var calificacion in calificaciones)
            {
                var num = Acta.Lineas.Where(l => l.Calificacion == calificacion).Count();
                // Multiplying by 1.0 makes the division floating-point, so 3 of 4 lines gives 0.75
                // rather than 0.
                var prop = num * 1.0/ total;

                resumen.Add(new Tuple<string, int, double>(calificacion, num, prop));
            }
        }
    }
}
