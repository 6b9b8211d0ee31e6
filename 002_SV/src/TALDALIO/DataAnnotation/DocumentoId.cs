/*
 * Checks an identity document string against a numeric type that reflection reads from another
 * property of the validated object, named by TipoDocumentoPropertyName. Type 1 uses EsNIF, type 5
 * uses EsNIE and type 10 uses EsCIF, each a check-character test. A null instance, a missing or
 * non-integer type, a non-string value or any other type id counts as valid, so an empty field is
 * never reported here.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Linq;

namespace TALDALIO.DataAnnotation
{
    public class DocumentoId : ValidationAttribute
    {
        /// <summary>
        /// The property's value may be an int, or anything whose ToString parses as one, such as
        /// "5".
        /// </summary>
        public string TipoDocumentoPropertyName { get; set; } = "id_tipo_documento";
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance;

            if (instance == null)
            {
                // La instancia es nula, no se realiza ninguna validación
                return ValidationResult.Success;
            }

            // Obtener el valor de la propiedad TipoDocumentoPropertyName    
            var tipoDocumento = instance.GetType().GetProperty(TipoDocumentoPropertyName)?.GetValue(instance);

            if (tipoDocumento == null || !int.TryParse(tipoDocumento.ToString(), out int idTipoDocumento)) {
                // No se puede validar sin un tipo de documento válido
                return ValidationResult.Success;
            }
            if (idTipoDocumento == 1 && value is string && !EsNIF(value.ToString()!)) // NIF
                return new ValidationResult("NIF incorrecto (Formato 8 digitos y una leta)",
                         new[] { validationContext.MemberName });
            if (idTipoDocumento == 5 && value is string && !EsNIE(value.ToString()!)) // NIE
                return new ValidationResult("NIE incorrecto",
                         new[] { validationContext.MemberName });
            if (idTipoDocumento == 10 && value is string && !EsCIF(value!.ToString()!)) {
                return new ValidationResult("CIF incorrecto",
                         new[] { validationContext.MemberName });
            }
            return ValidationResult.Success;
        }
        /// <summary>
        /// Needs exactly nine characters: an eight-digit number followed by the letter
        /// CalculateDNILeter derives from it, compared case-sensitively. For example, 12345678
        /// leaves remainder 14 mod 23, so 12345678Z passes. A leading minus sign parses but is
        /// rejected as negative.
        /// </summary>
        public static bool EsNIF(string dni) {
            if (dni.Length != 9)
                return false;

            string numbersPart = dni.Substring(0, dni.Length - 1);
            string letterPart = dni.Substring(dni.Length - 1, 1);

            bool isNumber = int.TryParse(numbersPart, out int dniNumbers);

            if (!isNumber || dniNumbers < 0) {
                return false;
            }

            if (CalculateDNILeter(dniNumbers) != letterPart) {
                return false;
            }

            return true;
        }
        private static string CalculateDNILeter(int dniNumbers) {
            string[] dniLetters = {
             "T", "R", "W", "A", "G", "M", "Y", "F", "P", "D", "X", "B",
             "N", "J", "Z", "S", "Q", "V", "H", "L", "C", "K", "E"
        };

            int remainder = dniNumbers % 23;
            return dniLetters[remainder];
        }
        /// <summary>
        /// Needs 9 or 11 characters whose last nine are one of K, L, M, X, Y or Z, then seven
        /// digits and a letter from pattern. The seven characters after the first are offset by
        /// 10000000 for a leading Y and 20000000 for a leading Z. The last letter must equal
        /// pattern at that number mod 23; e.g. X1234567 leaves remainder 19, so X1234567L passes.
        /// Null, empty or any exception gives false.
        /// </summary>
        public static bool EsNIE(string value) {
            string pattern = "TRWAGMYFPDXBNJZSQVHLCKET";
            string firstLetter = string.Empty;
            string secondLetter = string.Empty;
            int middleNumber;

            string nie = value ?? string.Empty;
            try {
                if (!string.IsNullOrEmpty(nie)) {
                    if ((nie.Length != 9) && (nie.Length != 11))
                        return false;

                    if (!Regex.IsMatch(nie, @"[K-MX-Z]\d{7}[" + pattern + "]$"))
                        return false;

                    firstLetter = nie.FirstOrDefault().ToString();

                    int.TryParse(nie.Substring(1, 7), out middleNumber);

                    secondLetter = nie.LastOrDefault().ToString();

                    switch (firstLetter) {
                        case "X":
                            break;

                        case "Y":
                            middleNumber += 10000000;
                            break;

                        case "Z":
                            middleNumber += 20000000;
                            break;
                    }

                    if (secondLetter != pattern[middleNumber % 23].ToString())
                        return false;

                }
                else {
                    return false;
                }
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses characters 1 to 8 of the upper-cased string and never the first. Digits at 1, 3, 5
        /// and 7 are doubled with their digit sums added, and those at 2, 4 and 6 are added as is.
        /// The control is 10 minus the total's last digit, with 10 becoming 0, and character 8 must
        /// be that digit or the letter at (control+9)%10. For example, B1234567 totals 26, so 4 or
        /// D passes. A non-digit makes int.Parse throw and returns false.
        /// </summary>
        public bool EsCIF(string cif) {
            try {
                int nPares = 0, nPar = 0, nNon = 0, nDigit = 0;
                int nControl;

                string[] asLetters = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "0" };

                if (cif.Length < 9) return false;
                cif = cif.ToUpper();


                string cDigit = cif.Substring(8, 1);

                int i = 1;
                // The i++ inside Substring moves to the partner digit, so passes run for i = 1, 3
                // and 5 and leave i at 7 for the final doubled digit.
                for (i = 1; i < 7; i++) {
                    // Appending "0" makes the product at least two characters long, so 6 becomes
                    // "60" and adds 6, while 14 becomes "140" and adds 1+4.
                    string sDigit = (2 * int.Parse(cif.Substring(i++, 1))).ToString() + "0";
                    nPar += int.Parse(sDigit.Substring(0, 1)) + int.Parse(sDigit.Substring(1, 1));
                    nNon += int.Parse(cif.Substring(i, 1));
                }

                string sDigit2 = (2 * int.Parse(cif.Substring(i, 1))).ToString() + "0";
                nPar += int.Parse(sDigit2.Substring(0, 1)) + int.Parse(sDigit2.Substring(1, 1));

                nPares = nNon + nPar;
                nDigit = int.Parse(nPares.ToString().Substring(nPares.ToString().Length - 1, 1));
                nDigit = 10 - nDigit;

                if (nDigit == 10)
                    nDigit = 0;

                if (cDigit == nDigit.ToString() || cDigit == asLetters[(nDigit + 9) % 10])
                    return true;
            }
            catch (Exception) {
                return false;
            }
            return false;
        }
    }
}
