/*
 * Formats the bound TimeSpan as an invariant "hh:mm" string for the browser's time input. What the
 * input sends back is parsed through InputBase's CurrentValueAsString, which reports parse
 * failures to the EditContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.GAPComponents;

/// <summary>
/// Time-of-day input (input type="time") for a TimeSpan, as GAPFormElement draws for
/// [DataType(DataType.Time)] properties. Shows and reads hours and minutes.
/// </summary>
public class InputTimeSpan : InputBase<TimeSpan>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "time");
        builder.AddAttribute(3, "class", CssClass);
        builder.AddAttribute(4, "value", CurrentValueAsString);
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder<string>(this, value => CurrentValueAsString = value, CurrentValueAsString));
        builder.CloseElement();
    }

    /// <summary>
    /// hh is only the hours component, so a value of one day or more loses its days: 1.02:30 shows
    /// as 02:30. Seconds are dropped too.
    /// </summary>
    protected override string FormatValueAsString(TimeSpan value) => value.ToString(@"hh\:mm", CultureInfo.InvariantCulture);

    protected override bool TryParseValueFromString(string? value, [MaybeNullWhen(false)] out TimeSpan result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out result))
        {
            validationErrorMessage = null;
            return true;
        }
        // An empty or unparsable string ends here, and FieldName is the bound property's name.
        validationErrorMessage = $"El campo {FieldIdentifier.FieldName} debe ser una hora válida.";
        return false;
    }
}
