using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

public static class ObjectExtensions
{

    /// <summary>
    /// Realiza una operación similar a string.Format conservando parámetros con nombre. Utilizara las propiedades del objeto var_data para realizar el string.format. No es necesario pasar los valores de cada una de las claves del objeto.
    /// por ejemplo:
    /// var_data.ToString("lorem ipsum: {clave1} {clave2}");
    /// Si var_data = {
    ///   clave1: "dolor"
    ///   clave2: "sit amet"
    /// }
    /// devolverá 'lorem ipsum: dolor sit amet'
    /// </summary>
    /// <param name="template"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static string ToString(this object data, string template)
    {
        string new_str = template;
        try
        {
            if (!string.IsNullOrEmpty(template) && data != null)
            {
                var parameters = new List<object>();

                //Eliminando listados
                var properties = data.GetType().GetProperties();
                // Properties whose types implement IList<T> are left out, so their names are never
                // replaced and they stay as literal text.
                var ilist_properties = properties.Where(prop => prop.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))).ToArray();
                properties = properties.Except(ilist_properties).ToArray();

                for (int i = 0; i < properties.Length; i++)
                {
                    // The three patterns keep an alignment part ",n" or a format part ":fmt" after
                    // the name by turning "{Name" into the positional index. Property names are
                    // inserted without escaping, and a name that is a prefix of a longer name with
                    // no delimiter after it does not match.
                    new_str = Regex.Replace(new_str, "{[ ]*" + properties[i].Name + "[ ]*,", $"{{{i},");
                    new_str = Regex.Replace(new_str, "{[ ]*" + properties[i].Name + "[ ]*:", $"{{{i}:");
                    new_str = Regex.Replace(new_str, "{[ ]*" + properties[i].Name + "[ ]*}", $"{{{i}}}");

                    parameters.Add(properties[i]?.GetValue(data));
                }
                // Any placeholder that does not start with a digit is doubled to "{{x}}" so
                // String.Format emits it literally instead of throwing. Literal braces that were
                // already in the template are still parsed by String.Format.
                new_str = Regex.Replace(new_str, "{([ ]*[^0-9][^}]*)}", @"{{$1}}");
                new_str = String.Format(new_str, parameters.ToArray());
            }

        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new_str;
    }

    /// <summary>
    /// Realiza la copia de los valores de un objeto en otro
    /// </summary>
    /// <param name="data">Objeto destino</param>
    /// <param name="source">Objeto origen</param>
    public static void Load(this object data, object source)
    {
        try
        {
            if (source != null && data != null)
            {
                var properties_source = source.GetType().GetProperties();
                Type type_data = data.GetType();

                foreach (PropertyInfo item in properties_source)
                {
                    if (item != null)
                    {
                        try
                        {
                            // The getter runs before the target is checked, so getters with side
                            // effects fire even when the value is not copied.
                            var datoPropiedad = item.GetValue(source, null);

                            var property_data = type_data.GetProperty(item.Name);
                            if (property_data != null && property_data.CanWrite)
                            {
                                property_data.SetValue(data, datoPropiedad);
                            }
                        }
                        catch (Exception ex) { Console.WriteLine(ex); }
                    }
                }

                var fields_source = source.GetType().GetFields();
                foreach (FieldInfo field in fields_source)
                {
                    if (field != null)
                    {
                        try
                        {
                            var field_data = type_data.GetField(field.Name);
                            var value_data = field.GetValue(source);
                            if (field_data != null) field_data.SetValue(data, value_data);
                        }
                        catch (Exception ex) { Console.WriteLine(ex); }
                    }
                }
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }
    }
}
