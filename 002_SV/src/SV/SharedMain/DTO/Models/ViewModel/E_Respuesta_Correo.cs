/*
 * Reports the outcome of sending mail as a status level, a message and the exception that was
 * caught, if any.
 */
using System;

namespace SV.SharedMain.DTO.Models.ViewModel
{
    public class E_Respuesta_Correo
    {
        public TipoRespuesta tipo_respuesta { get; set; }
        public string mensaje { get; set; }
        public Exception err { get; set; }


        public enum TipoRespuesta
        {
            EXITO,
            ADVERTENCIA,
            ERROR
        };
    }
}
