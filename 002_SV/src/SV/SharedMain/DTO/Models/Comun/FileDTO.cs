/*
 * Carries a file's name, Base64 content, content type and length as plain settable properties.
 */
namespace SV.SharedMain.DTO.Models.Comun {
    public class FileDTO {
        public string Name { get; set; }
        public string Base64Content { get; set; }
        public string ContentType { get; set; }
        public long ContentLength { get; set; }
    }
}
