using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TALDALIO.DataAnnotation
{
    /// <summary>
    /// Checks a 12-digit social security number: province (2 digits), user number (8 digits) and
    /// control (2 digits). An empty value passes.
    /// </summary>
    public class NUSSAttribute : ValidationAttribute
    {
        public NUSSAttribute() { }
        public override string FormatErrorMessage(string name) {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessageString,
                name);
        }

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext) {
            var instance = validationContext.ObjectInstance;

            if (instance == null) {
                // La instancia es nula, no se realiza ninguna validación
                return ValidationResult.Success;
            }

            if (string.IsNullOrEmpty($"{value}"))
            {
                return ValidationResult.Success;
            }

            //PP	:	Código de provincia.
            //12345678	:	Número único de usuario (número secuencial que identifica únicamente al interesado).
            //CC	:	Dígitos de control: para la generación de estos dígitos se utilizará el cálculo que a continuación indicamos:

            //        El código de la PROVINCIA (dos dígitos) se concatena con el código del INDIVIDUO (ocho dígitos), y se convierte en expresión numérica el número resultante.
            //Si el número de usuario es inferior a 10000000, multiplicaremos el código de provincia por 10000000 y le sumaremos el número:(Código de Provincia * 10000000 + número)
            //Al resultado anterior le aplicaremos el módulo 97.

            string regex = @"^\d{2}\d{8}\d{2}$";

            if (!Regex.IsMatch($"{value}", regex))
            {
                return new ValidationResult("Formato incorrecto (ppddddddddcc), deben ser 12 dígitos",
                         new[] { validationContext.MemberName });
            }

            if (!int.TryParse($"{value}"[0..2], out int provincia))
                return new ValidationResult("Formato incorrecto (ppddddddddcc), pp debe ser el código de provincia",
                         new[] { validationContext.MemberName });


            if (!long.TryParse($"{value}"[2..10], out long numUser))
                return new ValidationResult("Formato incorrecto (ppddddddddcc), dddddddd debe ser el numero único de usuario",
                         new[] { validationContext.MemberName });

            if (!int.TryParse($"{value}"[10..12], out int dc))
                return new ValidationResult("Formato incorrecto (ppddddddddcc), cc es el dígito de control",
                         new[] { validationContext.MemberName });

            // The control is (province and number taken as one number) mod 97. For example, 28 and
            // 12345678 give 2812345678 % 97 = 40, so "281234567840" is valid. A number below
            // 10000000 is placed after the province as province*10000000 + number.
            var resto = numUser < 10000000 ? numUser + provincia * 10000000 : Convert.ToInt64($"{provincia}{numUser}");
            var mod = resto % 97;

            if (mod == dc)
                return ValidationResult.Success;

            return new ValidationResult("NUSS incorrecto",
                         new[] { validationContext.MemberName });
        }
    }
}
