/*
 * Fails a property that is not below another property of the same object, named in the constructor
 * and read by reflection. int, long, decimal and byte values are compared as decimals, and
 * DateTime values need a DateTime on the other side. Any other type, null included, passes
 * unchecked. AllowEquality relaxes the test to less-than-or-equal and swaps the default message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace TALDALIO.DataAnnotation
{
    internal class GreaterThanAttribute
    {
    }

    public class LessThanAttribute : ValidationAttribute
    {
        private const string lessThanErrorMessage = "{0} must be less than {1}.";

        private const string lessThanOrEqualToErrorMessage =
           "{0} must be less than or equal to {1}.";

        private bool allowEquality;
        protected override ValidationResult? IsValid(object? value,
                                ValidationContext validationContext)
        {
            // A misspelled OtherProperty yields a failure result rather than an exception, and
            // that result names no member.
            var otherPropetyInfo =
                 validationContext.ObjectType.GetProperty(this.OtherProperty);

            if (otherPropetyInfo == null)
            {
                return new ValidationResult(string.Format(
                    CultureInfo.CurrentCulture, "Could not find a property named {0}.",
                    this.OtherProperty));
            }
            object? otherPropertyValue =
                otherPropetyInfo.GetValue(validationContext.ObjectInstance, null);

            // The four numeric cases share one branch, and value itself is passed on.
            switch (value)
            {
                case int v:
                case long lo:
                case decimal dec:
                case byte b:
                    return EvaluateDecimal(value, otherPropertyValue, validationContext);
                case DateTime date:
                    return EvaluateDateTime(value, otherPropertyValue, validationContext);
                case string str:
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Both sides go through ToString and decimal.TryParse under the current culture, and a
        /// null or non-numeric other value fails naming OtherProperty. For example, 4 against 5
        /// passes, 6 fails, and 5 fails unless AllowEquality is set.
        /// </summary>
        protected ValidationResult? EvaluateDecimal(
                object? value,
                object? otherPropertyValue, ValidationContext validationContext)
        {
            decimal decValue;
            if (!decimal.TryParse(value!.ToString()!, out decValue))
                return new ValidationResult(
                    string.Format(CultureInfo.CurrentCulture,
                        "{0} is not a numeric value.",
                        validationContext.DisplayName));

            decimal decOtherPropteryValue;
            if (!decimal.TryParse(otherPropertyValue?.ToString(),
                         out decOtherPropteryValue))
                return new ValidationResult(
                    string.Format(CultureInfo.CurrentCulture,
                        "{0} is not a numeric value.",
                        OtherProperty));

            if (AllowEquality && decValue == decOtherPropteryValue) {
                return null;
            }

            if (decValue >= decOtherPropteryValue) {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return null;
        }
        /// <summary>
        /// The switch has already matched value as a DateTime. A DateTime? other property holding a
        /// date boxes as DateTime and passes the type test, while null fails naming OtherProperty.
        /// </summary>
        protected ValidationResult? EvaluateDateTime(
                object? value,
                object? otherPropertyValue, ValidationContext validationContext)
        {
            var dtValue = (DateTime)value!;
            if (!(otherPropertyValue is DateTime dtOtherPropertyValue))
                return new ValidationResult(
                    string.Format(CultureInfo.CurrentCulture,
                        "{0} is not a date value.",
                        OtherProperty));

            if (AllowEquality && dtValue == dtOtherPropertyValue) {
                return null;
            }

            if (dtValue >= dtOtherPropertyValue) {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return null;
        }
        public string OtherProperty { get; private set; }
        public bool AllowEquality
        {
            get => this.allowEquality;
            // Replaces ErrorMessage with the matching built-in template, overwriting any message
            // assigned earlier.
            set
            {
                this.allowEquality = value;
                ErrorMessage = value ? lessThanOrEqualToErrorMessage : lessThanErrorMessage;
            }
        }
        /// <summary>
        /// Starts with the strict template; a null name throws at construction.
        /// </summary>
        public LessThanAttribute(string otherProperty)
                     : base(lessThanErrorMessage)
        {

            if (otherProperty == null)
            {
                throw new ArgumentNullException(nameof(otherProperty));
            }
            this.OtherProperty = otherProperty;
        }

        /// <summary>
        /// {0} is the member's display name and {1} is the other property's name, not its value,
        /// giving e.g. "Inicio must be less than Fin."
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString,
                name, this.OtherProperty);
        }

        /// <summary>
        /// Prefixes the name with "*.", so "Fin" becomes "*.Fin"; null throws ArgumentException.
        /// </summary>
        public static string FormatPropertyForClientValidation(string property)
        {
            if (property == null)
            {
                throw new ArgumentException("Value cannot be null or empty.", "property");
            }
            return "*." + property;
        }
    }
}
