/*
 * Checks a document number against its check character. Validate chooses the rule by
 * IdTipoDocumento: "1" runs EsNIF, "5" runs EsNIE and "10" runs EsCIF, and each failure adds an
 * error on NumeroDocumento. Any other type adds no error. All three checks report failure by
 * returning false rather than throwing.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SV.SharedMain.DTO.Models.Entidad.DatosPersonales;

public class DocumentoDTO  : IValidatableObject
{
    public string IdTipoDocumento { get; set; }
    public string TipoDocumento { get; set; }

    public string NumeroDocumento { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        List<ValidationResult> validationResults = new List<ValidationResult>();

        if (IdTipoDocumento == "1" && !EsNIF(NumeroDocumento))  // Numero de Identificación Fiscal  
        {
            validationResults.Add(new ValidationResult("NIF incorrecto (Formato 8 digitos y una leta).", new[] { "NumeroDocumento" }));
        }
        if (IdTipoDocumento == "5" && !EsNIE(NumeroDocumento))  // Numero de Identidad de Extranjeros
        {
            validationResults.Add(new ValidationResult("NIE incorrecto", new[] { "NumeroDocumento" }));
        }
        if (IdTipoDocumento == "10" && !EsCIF(NumeroDocumento))  //Código de Identificación Fiscal
        {
            validationResults.Add(new ValidationResult("CIF incorrecto.", new[] { "NumeroDocumento" }));
        }

        return validationResults;
    }

    // Determines if the DNI nº is valid, including letter (this algorithm applies to both spanish and non spanish people)
    // Toma 8 numeros y calcula la letra que les corresponde
    public static bool EsNIF(string dni)
    {
        //Revision de formato
        if (dni == null || dni.Length != 9)
        {
            return false;
        }
        // The first eight characters must parse as a non-negative Int32, and the ninth is the
        // letter. The letter is compared case-sensitively with an uppercase table, so "12345678z"
        // fails.
        var aux = dni.Substring(0, dni.Length - 1);
        var letra = dni.Substring(dni.Length - 1, 1);
        //Comprueba que sean todo números.
        var esNumerica = Int32.TryParse(aux,out var numeroDni);
        // Default TryParse styles also accept a leading sign or surrounding spaces. The < 0 test
        // rejects the negative results.
        if (!esNumerica || numeroDni < 0)
        {
            return false;
        }
        // For example, 12345678 % 23 = 14 and index 14 of the table is Z, so "12345678Z" is valid.
        var numLetraDNI = CalculateDNILeter(numeroDni);
        if (numLetraDNI != letra)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a remainder from 0 to 22 to its letter. The input must be non-negative, which EsNIF
    /// guarantees before calling, or the index would be negative.
    /// </summary>
    private static string CalculateDNILeter(int dniNumbers)
    {
        var caracteresNIF = new string[]{ "T", "R", "W", "A", "G", "M", "Y", "F", "P", "D", "X", "B", "N", "J", "Z", "S", "Q", "V", "H", "L", "C", "K", "E" };
        int resto = dniNumbers % 23;

        return caracteresNIF[resto];
    }

    /// <summary>
    /// Returns false for null, empty, wrong length, a pattern mismatch or a wrong check letter. Any
    /// exception raised along the way also yields false.
    /// </summary>
    public static bool EsNIE(string value)
    {
        // Check letters are indexed by the remainder mod 23. The 24th character is never reached,
        // because the index stays between 0 and 22.
        string letrasvalidas = "TRWAGMYFPDXBNJZSQVHLCKET";
        string letterNIE = string.Empty;
        string letterValidated = string.Empty;
        int numberCode;
        var valueTemp = value ?? string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(valueTemp))
            {
                var valueUpper = valueTemp;
                if (valueUpper.Length != 9 && valueUpper.Length != 11) return false; //El formato de NIE es X-1234567-L
                // The pattern is anchored only at the end. It requires the string to end with one
                // of X, Y, Z, K, L or M, then seven digits, then an uppercase check letter.
                if (!Regex.IsMatch(valueUpper, @"[K-MX-Z]\d{7}[" + letrasvalidas + "]$")) return false; // empieza por X, Y, Z, o K,L,M si el dni es del 01000000 al 99999999
                // The prefix letter is read from position 0 and the seven digits from positions 1
                // to 7.
                letterNIE = valueUpper.FirstOrDefault().ToString();
                int.TryParse(valueUpper.Substring(1, 7), out numberCode);
                letterValidated = valueUpper.LastOrDefault().ToString();
                // Before the mod 23, X adds nothing, Y adds 10000000 and Z adds 20000000 to the
                // digits. K, L and M match no case and are left unchanged, like X.
                switch (letterNIE)
                {
                    case "X":
                        break;
                    case "Y":
                        numberCode += 10000000;
                        break;
                    case "Z":
                        numberCode += 20000000;
                        break;
                }
                // For example, "X1234567L" gives 1234567 % 23 = 19, and index 19 is L, so it is
                // valid. "Y1234567" would need X, since 11234567 % 23 = 10.
                if (letterValidated != letrasvalidas[numberCode % 23].ToString()) // asin calculamos que le corresponde el NIE es correcto si coincide
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        catch
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// An instance method, unlike the other two checks. A null argument throws on Length, which the
    /// catch below turns into false.
    /// </summary>
    public bool EsCIF(string cif)
    {
        try
        {
            var par = 0;
            int non = 0;
            int num;
            string[] letExc = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "0" };
            // Only the first nine characters are read, and anything after them is ignored.
            if (cif.Length < 9)
                return false;
            // Upper-casing lets a lowercase control letter still match letExc.
            cif = cif.ToUpper();
            var control = cif.Substring(8, 1);
            var letra = cif.Substring(0, 1);
            string producto;
            int n;
            // The n++ inside the body plus the loop's own increment visit n = 1, 3, 5. Each pass
            // doubles the digit at n and adds the next digit unchanged. So positions 1, 3 and 5
            // are doubled, positions 2, 4 and 6 are summed as they are, and position 7 is doubled
            // after the loop.
            for (n = 1; n < 7; n++)
            {
                // Appending "0" makes a one-digit product two characters long, so both Substring
                // calls work. The two characters are then added, giving the digit sum: 7 becomes
                // "140", so 1 + 4 = 5, and 3 becomes "60", so 6 + 0 = 6.
                producto = ((int.Parse(cif.Substring(n++, 1))) * 2).ToString() + "0";
                par = par + int.Parse(producto.Substring(0, 1)) + int.Parse(producto.Substring(1, 1));
                non = non + int.Parse(cif.Substring(n, 1));
            }
            // Here n is 7, the last digit before the control character at position 8.
            producto = ((int.Parse(cif.Substring(n, 1))) * 2).ToString() + "0";
            par = par + int.Parse(producto.Substring(0, 1)) + int.Parse(producto.Substring(1, 1));
            // Solo quiero sacar el lado derecho d esa suma orque es el que me interesa ppara el calculo
            num = non + par;
            // Takes the last decimal digit of the total. For example, num 43 gives 3, so cal
            // becomes 7. A last digit of 0 gives 10, which the next step turns into 0.
            var cal = int.Parse(num.ToString().Substring(num.ToString().Length - 1, 1));
            cal = 10 - cal;
            if (cal == 10)
                cal = 0;
            // The control character passes either as the digit cal or as the letter at (cal + 9) %
            // 10 in letExc. That index only runs from 0 to 9, covering A to J: cal 1 gives A and
            // cal 0 gives J.
            if (control == cal.ToString() || control == letExc[(cal + 9) % 10])
                return true;
            return false;
        }
        catch (Exception ex)
        {
            // A non-digit in positions 1 to 7 makes int.Parse throw. That exception, and a null
            // input, end here and report the number as invalid.
            return false;
        }
    }
}
