/*
 * Makes a property required only when another property of the same object holds, or does not hold,
 * certain values. IsValid reads that other property by reflection and fails when the validated
 * value counts as empty under the condition that applies.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TALDALIO.DataAnnotation
{
    public class RequiredConditionalAttribute : ValidationAttribute
    {
        public string PropertyName { get; set; }
        public object[] InValues { get; set; }
        public object[] NotInValues { get; set; }

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            object instance = validationContext.ObjectInstance;
            // If neither list is given, or there is no object instance, there is no condition to
            // test, so every value passes.
            if (instance == null || (InValues == null || InValues.Count() == 0) && (NotInValues == null || NotInValues.Count() == 0))
            {
                return ValidationResult.Success;
            }

            // PropertyName names the controlling property; a name that is not found gives null,
            // which is then matched against the lists like any other value.
            var currentValue = instance.GetType().GetProperty(PropertyName)?.GetValue(instance, null);

            var targetProperty = validationContext.ObjectType.GetProperty(validationContext.MemberName);
            // InValues is checked first. With InValues = {1} and the other property equal to 1, a
            // null, whitespace string or int 0 fails; with NotInValues = {1} and the other
            // property equal to 2, the value fails the same way. Other types, such as a long 0,
            // count as filled.
            if (InValues != null && InValues.Count() > 0 && InValues.Contains(currentValue) && ((value is string && string.IsNullOrWhiteSpace(value.ToString())) || (value is int && value.Equals(0)) || value == null))
            {
                return new ValidationResult(ErrorMessage, new[] { validationContext.MemberName });
            }
            else if (NotInValues != null && NotInValues.Count() > 0 && !NotInValues.Contains(currentValue) && ((value is string && string.IsNullOrWhiteSpace(value.ToString())) || (value is int && value.Equals(0)) || value == null))
            {
                return new ValidationResult(ErrorMessage, new[] { validationContext.MemberName });
            }
            else
                return ValidationResult.Success;

        }
    }
}
