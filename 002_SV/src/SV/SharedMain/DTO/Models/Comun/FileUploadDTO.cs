/*
 * Holds an upload's raw bytes with its name, content type and TipoDocumental; the strings start
 * empty and Data starts null.
 */
namespace SV.SharedMain.DTO.Models.Comun {
    public class FileUploadDTO {
        public string FileName { get; set; } = "";
        public string ContentType { get; set; } = "";
        public byte[] Data { get; set; }
        public string TipoDocumental { get; set; } = "";
    }
}
