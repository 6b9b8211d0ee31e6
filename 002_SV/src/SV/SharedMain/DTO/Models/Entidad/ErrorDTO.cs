/*
 * Carries an error as a code and a message text.
 */
namespace SV.SharedMain.DTO.Models.Entidad
{
    public class ErrorDTO
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
