/*
 * Helpers that the field components call while rendering. Build writes the label markup into the
 * caller's builder. IsRequired and GetDataType read data-annotation attributes off the property
 * that a binding expression points to.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Label and required mark shared by the TALDALIO form fields, drawn like TALDALIOFormSelect's.
/// </summary>
internal static class TALDALIOFieldLabel
{
    /// <summary>Nothing is drawn for an empty label.</summary>
    public static void Build(RenderTreeBuilder builder, string id, string label, string labelClass, string icon, bool required)
    {
        // Returning before any frame is added leaves the caller's tree unchanged, so
        // TALDALIOAutocomplete without a Label gets no wrapper div either.
        if (string.IsNullOrEmpty(label)) return;
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "label");
        builder.AddAttribute(2, "for", id);
        // A null labelClass leaves a trailing space: "form-control-label ".
        builder.AddAttribute(3, "class", "form-control-label " + labelClass);
        if (!string.IsNullOrEmpty(icon))
        {
            builder.OpenComponent<RadzenIcon>(4);
            builder.AddComponentParameter(5, "Icon", icon);
            builder.AddAttribute(6, "class", "me-1");
            builder.CloseComponent();
        }
        builder.AddContent(7, label);
        if (required)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "style", "color:red");
            builder.AddAttribute(10, "class", "ml-2");
            builder.AddContent(11, "*");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>Whether the bound property carries [Required]; false when it can't be found.</summary>
    public static bool IsRequired<T>(Expression<Func<T>> expression)
    {
        if (expression == null) return false;
        var field = FieldIdentifier.Create(expression);
        // Model is the object the expression's member is read from: for example, () => order.Name
        // gives order and "Name". GetProperty finds only a public property, so a bound field
        // yields false.
        var property = field.Model.GetType().GetProperty(field.FieldName);
        return property != null && Attribute.IsDefined(property, typeof(RequiredAttribute));
    }

    /// <summary>The DataType attribute of the bound property, if any.</summary>
    public static DataType? GetDataType<T>(Expression<Func<T>> expression)
    {
        if (expression == null) return null;
        var field = FieldIdentifier.Create(expression);
        var property = field.Model.GetType().GetProperty(field.FieldName);
        // Only the first DataType attribute declared on the property itself is read (inherit is
        // false), and a property with none yields null.
        var attribute = property?.GetCustomAttributes(typeof(DataTypeAttribute), false).FirstOrDefault() as DataTypeAttribute;
        return attribute?.DataType;
    }
}
