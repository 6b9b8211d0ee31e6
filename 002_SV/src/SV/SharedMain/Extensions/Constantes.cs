/*
 * Maps weekday numbers held as strings to Spanish names for Monday to Friday only, so "6" or "7"
 * read with the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace SV.SharedMain.Extensions
{
    public class Constantes
    {
        public static Dictionary<string, string> DiasSemana = new Dictionary<string, string>()
        {
            {"1", "Lunes"},
            {"2", "Martes"},
            {"3", "Miércoles"},
            {"4", "Jueves"},
            {"5", "Viernes"}
        };
    }
}
