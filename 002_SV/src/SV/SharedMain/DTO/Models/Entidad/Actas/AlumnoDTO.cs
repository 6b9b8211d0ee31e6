/*
 * Holds one AlumnoDTO row; the MiniExcel attributes export only six columns, ordered by Index from
 * Numero_documento, Documento, Nombre, Apellido1 and Apellido2 to Email, and skip the rest.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MiniExcelLibs.Attributes;

namespace SV.SharedMain.DTO.Models.Entidad.Actas {
    public class AlumnoDTO {
        [ExcelIgnore]
        public long idg_riu { get; set; }

        [ExcelColumn(Name = "Nombre", Index = 2, Width = 15)]
        public string Nombre { get; set; }

        [ExcelColumn(Name = "Apellido", Index = 3, Width = 15)]
        public string Apellido1 { get; set; }

        [ExcelColumn(Name = "Apellido 2", Index = 4, Width = 15)]
        public string Apellido2 { get; set; }
        [ExcelIgnore]
        public string TipoDocumento { get; set; }

        [ExcelColumn(Name = "Documento", Index = 1, Width = 10)]
        public string Documento { get; set; }

        private string _numero_documento;
        [ExcelColumn(Name = "Número de identificación", Index = 0, Width = 10)]
        public string Numero_documento {
            // A value set explicitly wins. Otherwise a NIF or NIE Documento longer than seven
            // characters is cut to its first eight, so 12345678Z gives 12345678, and other types
            // return Documento unchanged. Documento must be non-null when the type is NIF or NIE.
            get {
                if(!string.IsNullOrEmpty(_numero_documento))
                    return _numero_documento;
                else
                    if((TipoDocumento == "NIF" || TipoDocumento == "NIE") && Documento.Length > 7)
                        return Documento.Substring(0, 8);
                    else return Documento;
            }
            set => _numero_documento = value;
        }

        [ExcelIgnore]
        public string Tipo { get; set; }
        [ExcelIgnore]
        public string Expediente { get; set; }
        [ExcelIgnore]
        public string Plan { get; set; }
        [ExcelColumn(Name = "e-Mail", Index = 5, Width = 30)]
        public string Email { get; set; }
        [ExcelIgnore]
        public string Telefono { get; set; }
        [ExcelIgnore]
        public string Foto { get; set; }
    }
}
