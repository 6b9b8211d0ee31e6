/*
 * Mirrors a record with snake_case fields: string ids, descriptions and references, integer
 * id_estado and interesado_tipo_documento, and a firma_cascada flag. Its caducidad, created_at and
 * updated_at are non-nullable DateTime values that read DateTime.MinValue when never set.
 */
namespace SV.SharedMain.DTO.Models.Entidad.BandejaFirma {
    public class BandejaFirmaSolicitud {
        public string? id_peticion_trabaja { get; set; }
        public string? des_peticion_trabaja { get; set; }
        public int id_estado { get; set; }
        public string? des_estado { get; set; }
        public string? expediente_id { get; set; }
        public string? referencia { get; set; }
        public string? interesado_documento { get; set; }
        public int interesado_tipo_documento { get; set; }
        public string? interesado_nombre_completo { get; set; }
        public string? destinatarios { get; set; }
        public DateTime caducidad { get; set; }
        public bool firma_cascada { get; set; }
        public string? operacion { get; set; }
        public string? motivo_rechazo { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }
}
