/*
 * Provides DTOs with reflection helpers: copying same-named properties from another object, an
 * empty IValidatableObject hook, and text templating. ToString(template) first expands @foreach
 * blocks for IList<> properties through ToStringForEach, which calls each element's
 * ToString(string) on the block body. It then fills {Name} and {Name:format} placeholders from the
 * other properties. Nested BaseDTO values go to ToString(template, objectName), which fills dotted
 * placeholders and recurses. Nothing is cached, and properties are read from the runtime type on
 * every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SV.SharedMain.DTO.Models.Comun {
    public abstract class BaseDTO : IValidatableObject {
        public BaseDTO() {
        }
        /// <summary>
        /// Copies each property of item onto the same-named property here when the types are equal,
        /// or when this property is generic with item's type as its first argument, so an int
        /// source fills an int? target. Names absent here are skipped, and item must not be null.
        /// </summary>
        public void Cargar(object item) {
            List<PropertyInfo> itemProperties = item.GetType().GetProperties().ToList();
            if(itemProperties?.Count > 0) {
                foreach(PropertyInfo itemPi in itemProperties) {
                    PropertyInfo tempPi = this.GetType().GetProperty(itemPi.Name);
                    if(tempPi != null && (tempPi.PropertyType == itemPi.PropertyType || (tempPi.PropertyType.IsGenericType && tempPi.PropertyType.GetGenericArguments()[0] == itemPi.PropertyType))) {
                        tempPi.SetValue(this, itemPi.GetValue(item));
                    }
                }
            }
        }

        /// <summary>
        /// Reports no errors; subclasses override it for object-level checks.
        /// </summary>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
            List<ValidationResult> results = new List<ValidationResult>();

            return results;
        }

        public string ToString(string template) {
            string modifiedString = template;
            if(!string.IsNullOrEmpty(template)) {
                PropertyInfo[] properties = this.GetType().GetProperties();
                // IList<> properties are expanded before scalar placeholders so that names inside
                // a @foreach body, such as {Nota}, take each element's value rather than this
                // object's.
                PropertyInfo[] ListProperties = properties.Where(prop => prop.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))).ToArray();
                properties = properties.Except(ListProperties).ToArray();
                for(int i = 0; i < ListProperties.Length; i++) {
                    modifiedString = ToStringForEach(modifiedString, ListProperties[i].Name);
                }
                for(int i = 0; i < properties.Length; i++) {
                    var typeProp = properties[i].PropertyType;
                    //Por si es nlulable que true si no que será el mismo tipo
                    var underlyingNullableTypeProp = Nullable.GetUnderlyingType(typeProp);
                    var realTypeProp = underlyingNullableTypeProp ?? typeProp;
                    object testValue = properties[i].GetValue(this);
                    // A null nested object takes the else branch: its {Name} placeholder becomes
                    // empty while dotted ones stay unreplaced.
                    if(testValue != null && typeof(BaseDTO).IsAssignableFrom(realTypeProp)) modifiedString = ((BaseDTO)testValue).ToString(modifiedString, properties[i].Name);
                    else {
                        // Catches a format or alignment suffix after the name and hands it to
                        // string.Format; e.g. {Nota:0.00} with Nota 7.5 gives 7.50, using the
                        // current culture's decimal separator.
                        Regex regex = new("{" + properties[i].Name + "+(?<v>[,?:?]+[^}]*)}");
                        MatchCollection matchCollections = regex.Matches(modifiedString);
                        foreach(Match match in matchCollections) {
                            modifiedString = modifiedString.Replace(match.Value, string.Format("{0" + match.Groups["v"].Value + "}", testValue));
                        }
                        modifiedString = modifiedString.Replace("{" + properties[i].Name + "}", Convert.ToString(testValue));
                    }

                }
            }
            return modifiedString;
        }
        public string ToString(string template, string objectName) {
            string modifiedString = template;
            PropertyInfo[] properties = this.GetType().GetProperties();
            for(int i = 0; i < properties.Length; i++) {
                var typeProp = properties[i].PropertyType;
                //Por si es nlulable que true si no que será el mismo tipo
                var underlyingNullableTypeProp = Nullable.GetUnderlyingType(typeProp);
                var realTypeProp = underlyingNullableTypeProp ?? typeProp;
                object testValue = properties[i].GetValue(this);
                if(testValue != null && typeof(BaseDTO).IsAssignableFrom(realTypeProp)) modifiedString = ((BaseDTO)testValue).ToString(modifiedString, objectName + "." + properties[i].Name);

                else {
                    Regex regex = new("{" + objectName + "." + properties[i].Name + "+(?<v>[,?:?]+[^}]*)}");
                    MatchCollection matchCollections = regex.Matches(modifiedString);
                    foreach(Match match in matchCollections) {
                        modifiedString = modifiedString.Replace(match.Value, string.Format("{0" + match.Groups["v"].Value + "}", testValue));
                    }
                    modifiedString = modifiedString.Replace("{" + objectName + "." + properties[i].Name + "}", Convert.ToString(testValue));
                }
            }

            return modifiedString;
        }

        private string ToStringForEach(string template, string propertyName) {
            string modifiedString = template;
            // The body runs up to @endforeach and cannot contain '@', so blocks cannot nest; each
            // block for this list is replaced.
            Regex regex = new("@foreach {" + propertyName + "}(?<patron>[^@]+)@endforeach");
            MatchCollection matchCollections = regex.Matches(template);
            //los añadimos en forma de string al texto
            PropertyInfo prop = this.GetType().GetProperty(propertyName);
            foreach(Match match in matchCollections) {
                string toAdd = "";
                // Only sequences of reference types pass, through covariance; a null list or a
                // List<int> leaves toAdd empty, so the block is simply removed.
                if(prop.GetValue(this) is IEnumerable<dynamic> genericProps) {
                    var genericPropsList = genericProps.Cast<dynamic>().ToList();
                    if(genericPropsList.GetType().GenericTypeArguments != null) {
                        foreach(var item2 in genericPropsList) {
                            // Elements lacking a public ToString(string) add nothing; BaseDTO
                            // elements render the body from their own properties.
                            var test2 = item2.GetType().GetMethod("ToString", new[] { typeof(string) });
                            toAdd += test2?.Invoke(item2, new object[] { match.Groups["patron"].Value })?.ToString();
                        }
                    }
                }

                modifiedString = modifiedString.Replace(match.Value, toAdd);
            }


            return modifiedString;
        }
    }
}
