/*
 * Adds OData query options to a Uri, keeping its other query parameters and replacing existing
 * values for the same keys. The filter first goes through three rewrites in fixed order,
 * lowercasing and dropping ".tolower()", collapsing null-guard ternaries and turning
 * ".Contains(...)" calls into contains() calls, and its double quotes then become single quotes.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;


public static class UriExtensions
{


    public static Uri GetODataUri(this Uri uri,
                       string filter = null, int? top = null,
                       int? skip = null, string orderby = null,
                       string expand = null, string select = null,
                       bool? count = null)
    {
        var uriBuilder = new UriBuilder(uri);
        var collection = HttpUtility.ParseQueryString(uriBuilder.Query);

        var tmpFilter = filter;
        // Order matters: "(Nombre == null ? \"\" : Nombre).ToLower().Contains(\"cien\")" becomes
        // "(nombre == null ? \"\" : nombre).contains(\"cien\")", then "nombre.contains(\"cien\")",
        // then "contains(nombre,'cien')".
        tmpFilter = removeFilterToLower(tmpFilter);
        tmpFilter = transformFilterFieldName(tmpFilter);
        tmpFilter = transformFilterContains(tmpFilter);

        // Tested on the original filter, so a null or empty filter adds no $filter, even though
        // the rewrites turned null into "".
        if (!string.IsNullOrEmpty(filter))
        {
            collection["$filter"] = tmpFilter.Replace("\"", @"'") ?? "";
        }

        if (top.HasValue)
        {
            collection["$top"] = $"{top}";
        }
        if (skip.HasValue)
        {
            collection["$skip"] = $"{skip}";
        }
        if (!string.IsNullOrEmpty(orderby))
        {
            collection["$orderby"] = orderby ?? "";
        }
        if (!string.IsNullOrEmpty(expand))
        {
            collection["$expand"] = expand ?? "";
        }
        if (!string.IsNullOrEmpty(select))
        {
            collection["$select"] = select ?? "";
        }
        if (count.HasValue)
        {
            // Boolean formats as "True" or "False", so lowercasing gives the "true" or "false"
            // that OData expects.
            collection["$count"] = $"{count}".ToLower();
        }

        // The collection from ParseQueryString URL-encodes its keys and values when turned back
        // into text.
        uriBuilder.Query = collection.ToString();
        return uriBuilder.Uri;
    }

    /// <summary>
    /// Lowercases everything, values included, so 'X' in a literal becomes 'x', and null becomes
    /// "".
    /// </summary>
    private static string removeFilterToLower(string filter)
    {
        string tmpFilter = filter?.ToLower() ?? "";
        tmpFilter = tmpFilter.Replace(".tolower()", "");
        return tmpFilter;
    }

    private static string transformFilterFieldName(string original)
    {
        string result = original;
        // Collapses "(campo == null ? '' : campo)" to "campo" when both sides name the same field,
        // and it needs whitespace before "==" and after "?".
        var expFieldName = new Regex(@"\(((?<fieldName>([A-Za-z_]+[A-Za-z0-9_]*))[\s]+==[\s]*(null|NULL)+[\s]*\?[\s]+(''|"""")[\s]*:[\s]*(\k<fieldName>)+)\)");
        result = expFieldName.Replace(result, "${fieldName}");
        return result;
    }

    //[Contains] (denominacion, 'ciencias')
    private static string transformFilterContains(string filter)
    {
        // Rewrites "nombre.contains('ciencias')" as "contains(nombre,'ciencias')", but only when
        // the value starts with a word character and holds only word characters and spaces, so a
        // value with a hyphen stays unchanged.
        string patt = @"(?<fieldName>([A-Za-z_][A-Za-z0-9_]*)).Contains\((""|')(?<valor>(\w[\w\s]*))(""|')*\)";

        var expFieldValue = new Regex(patt, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        string patternFieldValue = "contains(${fieldName},'${valor}')";
        var result = expFieldValue.Replace(filter, patternFieldValue);
        return result;
    }
}
