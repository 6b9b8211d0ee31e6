/*
 * Draws a labelled Radzen radio button list and takes its mode and disabled state from any
 * enclosing form. The red required mark, the disabled state and the validation message each depend
 * on the cascaded values and the bound ValueExpression.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Labelled list of radio buttons, one per option, bound to the value read through
/// ValueProperty. Read-only mode (cascaded) and a disabled form leave the choice visible but fixed.
/// </summary>
public class TALDALIORadioButtonList<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private EditContext CascadedEditContext { get; set; }
    /// <summary>Mode of the enclosing GAPForm; outside a form the list is editable.</summary>
    [CascadingParameter] private FormMode? CascadeMode { get; set; }
    private FormMode Mode => CascadeMode ?? FormMode.Edit;
    /// <summary>
    /// This is false when no form cascades a value, so the list stays enabled.
    /// </summary>
    [CascadingParameter] private bool CascadeDisabled { get; set; }

    [Parameter] public string Label { get; set; }
    [Parameter] public string LabelClass { get; set; }
    [Parameter] public IEnumerable<TItem> Options { get; set; }
    [Parameter] public string TextProperty { get; set; }
    [Parameter] public string ValueProperty { get; set; }
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        // No id or icon is passed. The required mark is shown only outside read-only mode and only
        // when TALDALIOFieldLabel.IsRequired judges the bound expression required.
        TALDALIOFieldLabel.Build(builder, null, Label, LabelClass, null, Mode != FormMode.ReadOnly && TALDALIOFieldLabel.IsRequired(ValueExpression));
        builder.OpenComponent<RadzenRadioButtonList<TValue>>(2);
        builder.AddComponentParameter(3, "Data", Options);
        builder.AddComponentParameter(4, "TextProperty", TextProperty);
        builder.AddComponentParameter(5, "ValueProperty", ValueProperty);
        builder.AddComponentParameter(6, "Value", Value);
        // The parent's callback is passed straight to Radzen, so the bound value changes with no
        // extra Change event, unlike TALDALIOSelect.
        builder.AddComponentParameter(7, "ValueChanged", ValueChanged);
        builder.AddComponentParameter(8, "ValueExpression", ValueExpression);
        // Read-only mode still draws the buttons, only disabled. Busy disables them as well, so
        // the choice can't change while the form is busy.
        builder.AddComponentParameter(9, "Disabled", CascadeDisabled || Mode == FormMode.ReadOnly || Mode == FormMode.Busy);
        builder.CloseComponent();
        // ValidationMessage needs a cascaded EditContext and a For expression, and it throws
        // without the EditContext. So it is added only inside a form with a bound expression.
        if (CascadedEditContext != null && ValueExpression != null)
        {
            builder.OpenComponent<ValidationMessage<TValue>>(10);
            builder.AddComponentParameter(11, "For", ValueExpression);
            // Bootstrap hides invalid-feedback unless it follows an is-invalid input, so d-block
            // forces it to show.
            builder.AddAttribute(12, "class", "invalid-feedback d-block");
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
