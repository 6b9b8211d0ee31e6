using System.Collections.Generic;

namespace SV.SharedMain.DTO.Models.ViewModel
{
    public class E_Respuesta_BD
    {
        /// <summary>
        /// Indica que la petición se ha realizado de forma correcta
        /// </summary>
        public TipoRespuesta tipo_respuesta { get; set; }

        public List<string> mensajes { get; set; }


        /// <summary>
        /// The ordinal order is the numeric value, so keep new members at the end if the values are
        /// stored.
        /// </summary>
        public enum TipoRespuesta
        {
            ACIERTO,
            ERROR,
            ERROR_CONCURRENCIA,
            ACCION_SIN_CAMBIOS
        };
    }
}
