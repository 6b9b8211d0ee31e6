using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Labelled drop-down bound to a value (TValue) read from the options (TItem) through
/// ValueProperty; without ValueProperty each option is its own value and text. In read-only mode
/// it shows Text, or the text of the selected option.
/// </summary>
public class TALDALIOSelect<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private EditContext CascadedEditContext { get; set; }
    /// <summary>Mode of the enclosing GAPForm; outside a form the field is editable.</summary>
    [CascadingParameter] private FormMode? CascadeMode { get; set; }
    [CascadingParameter] private bool CascadeDisabled { get; set; }

    private FormMode Mode => CascadeMode ?? FormMode.Edit;

    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    /// <summary>Raised after ValueChanged with the new value.</summary>
    [Parameter] public EventCallback<TValue> Change { get; set; }

    [Parameter] public IEnumerable<TItem> Options { get; set; }
    /// <summary>Options under the name the UGA pages use.</summary>
    [Parameter] public IEnumerable<TItem> Data { get => Options; set => Options = value; }
    [Parameter] public string TextProperty { get; set; }
    [Parameter] public string ValueProperty { get; set; }
    /// <summary>Text shown in read-only mode; the selected option's text when not given.</summary>
    [Parameter] public string Text { get; set; }

    [Parameter] public string Id { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter] public string LabelClass { get; set; }
    [Parameter] public string Icon { get; set; }

    private bool? _required;
    /// <summary>A required select can't be cleared; when not set, follows [Required] on the bound property.</summary>
    [Parameter] public bool Required { get => _required ?? TALDALIOFieldLabel.IsRequired(ValueExpression); set => _required = value; }
    /// <summary>Whether a required select shows the red mark beside its label.</summary>
    [Parameter] public bool ShowRequired { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Mode == FormMode.ReadOnly ? "mb-2" : "form-group");
        TALDALIOFieldLabel.Build(builder, Id, Label, LabelClass, Icon, Required && ShowRequired && Mode != FormMode.ReadOnly);
        if (Mode == FormMode.ReadOnly)
        {
            builder.OpenElement(2, "p");
            builder.AddAttribute(3, "class", "font-weight-bold");
            builder.AddContent(4, Text ?? SelectedText());
            builder.AddMarkupContent(5, "&nbsp;");
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<RadzenDropDown<TValue>>(6);
            builder.AddComponentParameter(7, "Name", Id);
            builder.AddAttribute(8, "id", Id);
            builder.AddComponentParameter(9, "Data", Options);
            builder.AddComponentParameter(10, "TextProperty", TextProperty);
            builder.AddComponentParameter(11, "ValueProperty", ValueProperty);
            builder.AddComponentParameter(12, "Value", Value);
            builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<TValue>(this, OnValueChanged));
            builder.AddComponentParameter(14, "ValueExpression", ValueExpression);
            builder.AddComponentParameter(15, "AllowClear", !Required);
            builder.AddComponentParameter(16, "AllowFiltering", true);
            builder.AddComponentParameter(17, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(18, "Disabled", CascadeDisabled || Mode == FormMode.Busy);
            builder.AddAttribute(19, "class", "w-100");
            builder.CloseComponent();
            if (CascadedEditContext != null && ValueExpression != null)
            {
                builder.OpenComponent<ValidationMessage<TValue>>(20);
                builder.AddComponentParameter(21, "For", ValueExpression);
                builder.AddAttribute(22, "class", "invalid-feedback d-block");
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    }

    private async Task OnValueChanged(TValue value)
    {
        Value = value;
        await ValueChanged.InvokeAsync(value);
        await Change.InvokeAsync(value);
    }

    /// <summary>Text of the option whose value is Value, or Value itself when none matches.</summary>
    private string SelectedText()
    {
        if (Value == null) return null;
        PropertyInfo valueProp = string.IsNullOrEmpty(ValueProperty) ? null : typeof(TItem).GetProperty(ValueProperty);
        PropertyInfo textProp = string.IsNullOrEmpty(TextProperty) ? null : typeof(TItem).GetProperty(TextProperty);
        foreach (TItem option in Options ?? Enumerable.Empty<TItem>())
        {
            object optionValue = valueProp != null ? valueProp.GetValue(option) : option;
            if (Equals(optionValue, Value))
                return Convert.ToString(textProp != null ? textProp.GetValue(option) : option);
        }
        return Convert.ToString(Value);
    }
}
