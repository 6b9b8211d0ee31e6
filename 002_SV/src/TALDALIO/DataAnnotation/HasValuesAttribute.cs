/*
 * Fails a property whose value is an IEnumerable<object> with fewer than MinValues items, e.g. an
 * empty List<string> under the default of 1. Null values and sequences of value types such as
 * List<int> pass, leaving null to Required. FormatErrorMessage fills {0} with the display name and
 * {1} with MinValues.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace TALDALIO.DataAnnotation
{
    public class HasValuesAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext) {
            if (value == null || !(value is IEnumerable<object>)) return null;
            var valores = value as IEnumerable<object>;
            if (valores!.Count() < this.MinValues)
                return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.MemberName });
            return null;
        }

        public int MinValues { get; private set; }

        public HasValuesAttribute(int minValues = 1)
        {
            this.MinValues = minValues;
        }

        public override string FormatErrorMessage(string name) {
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString,
                    name, this.MinValues);
        }
    }
}
