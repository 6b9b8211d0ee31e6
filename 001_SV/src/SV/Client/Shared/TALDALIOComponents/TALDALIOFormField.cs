using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Labelled input bound with Value/ValueChanged/ValueExpression (or @bind-Value). The editor
/// follows TValue: a switch for bool, a numeric box for numbers, a date picker for dates, and
/// for strings a text box, or a text area when the bound property is [DataType(MultilineText)].
/// In read-only mode the label and the value are shown as text.
/// </summary>
public class TALDALIOFormField<TValue> : ComponentBase
{
    [CascadingParameter] private EditContext CascadedEditContext { get; set; }
    /// <summary>Mode of the enclosing GAPForm; outside a form the field is editable.</summary>
    [CascadingParameter] private FormMode? CascadeMode { get; set; }
    [CascadingParameter] private bool CascadeDisabled { get; set; }

    private FormMode Mode => CascadeMode ?? FormMode.Edit;

    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    /// <summary>Field whose validation messages are shown; ValueExpression when not given.</summary>
    [Parameter] public Expression<Func<TValue>> For { get; set; }

    [Parameter] public string Id { get; set; }
    [Parameter] public string Label { get; set; }
    /// <summary>Label under the names some pages use for it (Title, LabelText).</summary>
    [Parameter] public string Title { get; set; }
    [Parameter] public string LabelText { get; set; }
    [Parameter] public string LabelClass { get; set; }
    [Parameter] public string Icon { get; set; }
    [Parameter] public string Placeholder { get; set; }

    private bool? _required;
    /// <summary>Shows the required mark; when not set, follows [Required] on the bound property.</summary>
    [Parameter] public bool Required { get => _required ?? TALDALIOFieldLabel.IsRequired(ValueExpression); set => _required = value; }

    /// <summary>
    /// Attributes that some pages set under other names (Field, Expression, T, TValue); taken so
    /// they don't fail, not rendered.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> IgnoredAttributes { get; set; }

    private string LabelToShow => Label ?? Title ?? LabelText;
    private static readonly Type valueType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Mode == FormMode.ReadOnly ? "mb-2" : "form-group");
        TALDALIOFieldLabel.Build(builder, Id, LabelToShow, LabelClass, Icon, Required && Mode != FormMode.ReadOnly);
        if (Mode == FormMode.ReadOnly && typeof(TValue) != typeof(bool))
        {
            builder.OpenElement(2, "p");
            builder.AddAttribute(3, "class", "font-weight-bold");
            builder.AddContent(4, Value is DateTime date ? date.ToShortDateString() : Convert.ToString(Value, CultureInfo.CurrentCulture));
            builder.AddMarkupContent(5, "&nbsp;");
            builder.CloseElement();
        }
        else
        {
            BuildEditor(builder);
            // Validation messages need the EditContext of an enclosing form.
            if (CascadedEditContext != null && (For ?? ValueExpression) != null && Mode != FormMode.ReadOnly)
            {
                builder.OpenComponent<ValidationMessage<TValue>>(30);
                builder.AddComponentParameter(31, "For", For ?? ValueExpression);
                builder.AddAttribute(32, "class", "invalid-feedback d-block");
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    }

    private void BuildEditor(RenderTreeBuilder builder)
    {
        if (typeof(TValue) == typeof(string))
        {
            bool multiline = TALDALIOFieldLabel.GetDataType(ValueExpression) is DataType.MultilineText or DataType.Html;
            if (multiline) builder.OpenComponent<RadzenTextArea>(6);
            else builder.OpenComponent<RadzenTextBox>(7);
            if (multiline) builder.AddComponentParameter(8, "Rows", 8);
        }
        else if (typeof(TValue) == typeof(bool))
        {
            builder.OpenComponent<RadzenSwitch>(9);
        }
        else if (valueType == typeof(DateTime) || valueType == typeof(DateTimeOffset))
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(10);
            builder.AddComponentParameter(11, "DateFormat", "d");
        }
        else if (!valueType.IsEnum && Type.GetTypeCode(valueType) is >= TypeCode.SByte and <= TypeCode.Decimal)
        {
            builder.OpenComponent<RadzenNumeric<TValue>>(12);
        }
        else
        {
            throw new InvalidOperationException($"{GetType()} no soporta el tipo '{typeof(TValue)}'.");
        }
        // TValue is exactly the editor's value type in every branch, so the values pass as they are.
        builder.AddComponentParameter(13, "Name", Id);
        builder.AddAttribute(14, "id", Id);
        builder.AddComponentParameter(15, "Value", Value);
        builder.AddComponentParameter(16, "ValueChanged", ValueChanged);
        builder.AddComponentParameter(17, "ValueExpression", ValueExpression);
        builder.AddComponentParameter(18, "Disabled", CascadeDisabled || Mode == FormMode.ReadOnly || Mode == FormMode.Busy);
        if (typeof(TValue) != typeof(bool)) builder.AddComponentParameter(19, "Placeholder", Placeholder);
        builder.AddAttribute(20, "class", typeof(TValue) == typeof(bool) ? null : "w-100");
        builder.CloseComponent();
    }
}
