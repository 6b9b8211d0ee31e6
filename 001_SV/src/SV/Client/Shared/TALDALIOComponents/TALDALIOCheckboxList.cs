/*
 * A Blazor form input bound to a List<TValue> that shows one checkbox per item in Options, or, in
 * read-only mode, the selected items' texts joined by commas. Each option's value and label are
 * read by reflection from the properties named by ValueProperty and TextProperty; without those
 * names, the option itself is converted or printed. A click goes through CheckboxClicked, which
 * edits the bound list in place. OnChange then raises ValueChanged and Change and notifies the
 * EditContext so validation runs again. Mode, Disabled and Required take an explicit parameter
 * first and otherwise fall back to cascaded values or to a [Required] attribute on the bound model
 * property.
 */
#nullable enable
using Microsoft.AspNetCore.Components.Forms;
using Radzen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TinyMCE.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TALDALIO.GAP.Client.Helpers;
using System.Reflection;
using Radzen.Blazor;
using System.ComponentModel.DataAnnotations;

namespace SV.Client.Shared.TALDALIOComponents;

public class TALDALIOCheckboxList<TValue, TOption> : InputBase<List<TValue>>
{
    [Parameter]
    public string LabelClass { get; set; } = "form-control-label";
    [CascadingParameter]
    FormMode CascadeMode { get; set; }
    [Parameter]
    public FormMode Mode
    {
        // An explicitly set Mode wins; while _mode is still null, the FormMode cascaded from an
        // enclosing component is used.
        get { return !(_mode).HasValue ? CascadeMode : ((_mode).Value); }
        set { _mode = value; }
    }
    FormMode? _mode;
    [Parameter]
    public EventCallback<IEnumerable<TValue>> Change { get; set; }

    /// <summary>
    /// aChecked is the raw value of the input's onchange event and is cast to bool. A null list is
    /// created first. Adding skips values already present, so the list behaves like a set. Example:
    /// Value [1,2], checking 3 gives [1,2,3]; then unchecking 2 gives [1,3]. The same list instance
    /// is passed on to OnChange.
    /// </summary>
    public void CheckboxClicked(TValue aSelectedId, object aChecked)
    {
        if (Value == null) Value = new List<TValue>();
        if ((bool)aChecked)
        {
            if (!Value.Contains(aSelectedId))
            {
                Value.Add(aSelectedId);
            }
        }
        else
        {
            if (Value.Contains(aSelectedId))
            {
                Value.Remove(aSelectedId);
            }
        }
        OnChange(Value);
        // Re-renders so every box's checked state is rebuilt from the updated list.
        StateHasChanged();
    }

    /// <summary>
    /// Maps each selected value back to its option through GetOption, then to its text, and drops
    /// empty texts. Selected values 1 and 3 whose options read "A" and "C" give "A, C"; a null or
    /// empty list gives "".
    /// </summary>
    protected String FormatValueAsString(IEnumerable<TValue> value)
    {
        var list = new List<String>();
        if (value != null)
        {
            foreach (var aVal in value)
            {
                var aOption = GetOption(aVal);
                var oText = GetOptionText(aOption);
                if (!string.IsNullOrEmpty(oText))
                    list.Add(oText!);
            }
        }

        return String.Join(", ", list);
    }

    /// <summary>
    /// Id of the help text, for example Id "tags" gives "tagsHelp".
    /// </summary>
    string? _IdHelp => $"{Id}Help";
    [Parameter] public string? Help { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Label { get; set; }
    [CascadingParameter]
    bool _disabledCascade { get; set; }

    [Parameter]
    public bool Disabled
    {
        // Same fallback as Mode: an explicit value wins, otherwise the cascaded bool is used.
        get { if (_disabled.HasValue) { return _disabled.Value; } else { return _disabledCascade; } }
        set { _disabled = value; }
    }
    bool? _disabled;
    [Parameter]
    public bool Visible { get; set; } = true;

    [Parameter]
    public bool Required
    {
        get
        {
            if (_required.HasValue) { return _required.Value; }
            else
            {
                // Without an explicit value, looks up the bound property on the model through
                // FieldIdentifier, which InputBase builds from the value expression, and reports
                // whether it carries [Required].
                PropertyInfo? _PropertyInfo = FieldIdentifier.Model.GetType().GetProperty(FieldIdentifier.FieldName);
                if (_PropertyInfo != null)
                    return Attribute.IsDefined(_PropertyInfo, typeof(RequiredAttribute));
                else
                    return false;
            }
        }
        set { _required = value; }
    }
    bool? _required;

    // Te devuelve todas las opciones
    [Parameter] public IEnumerable<TOption> Options { get; set; } = null!;
    [Parameter] public EventCallback<LoadDataArgs> LoadOptions { get; set; }
    // Propiedad de TOption que usas como valor en el valueChange
    [Parameter] public string? ValueProperty { get; set; }
    // Propiedad de TOption que usas como texto de cada casilla
    [Parameter] public string? TextProperty { get; set; }
    [Parameter] public bool Switch { get; set; } = false;
    [Parameter] public Orientation Orientation { get; set; }
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    //Si en cada casilla necesitas mas datos del TOption para que se vea tiene que usar este template.
    [Parameter] public RenderFragment<TOption>? TextTemplate { get; set; }

    [Parameter]
    public Expression<Func<List<TValue>>> ValidationFor
    {
        get
        {
            // When no expression is supplied, builds () => Model.FieldName from FieldIdentifier
            // and caches it in _ValidationFor, so the ValidationMessage below points at the same
            // field the input is bound to.
            if (_ValidationFor == null)
            {
                ConstantExpression constant = Expression.Constant(FieldIdentifier.Model, FieldIdentifier.Model.GetType());
                MemberExpression exp = Expression.Property(constant, FieldIdentifier.FieldName);
                _ValidationFor = Expression.Lambda<Func<List<TValue>>>(exp);
            }
            return _ValidationFor;
        }
        set { _ValidationFor = value; }
    }
    Expression<Func<List<TValue>>>? _ValidationFor;

    /// <summary>
    ///     Construye la etiqueta del campo.
    /// </summary>
    /// <returns cref="RenderFragment">
    ///     Returns rendered label
    /// </returns>
    public RenderFragment CreateLabel() => builder =>
    {
        // Nothing is rendered without a Label; when Required is true, a red asterisk follows the
        // text.
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, "for", Id);
            builder.AddAttribute(3, "class", LabelClass);
            builder.AddContent(7, Label);
            if (Required)
            {
                builder.OpenElement(3, "span");
                builder.AddAttribute(4, "style", "color:red");
                builder.AddAttribute(5, "class", "ml-2");
                builder.AddContent(6, "*");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    };

    /// <summary>
    /// The label's "for" matches the checkbox id generated for the same option, so clicking the
    /// text toggles the box. TextTemplate takes priority over the text from GetOptionText.
    /// </summary>
    public RenderFragment CreateItemLabel(TOption item, string checkId) => builder =>
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "for", checkId);
        builder.AddAttribute(2, "class", "form-check-label");
        if (TextTemplate != null)
        {
            builder.AddContent(3, TextTemplate(item));
        }
        else
        {
            var itemText = GetOptionText(item);
            builder.AddContent(3, itemText);
        }
        builder.CloseElement();
    };

    private async
    void OnChange(List<TValue>? value)
    {

        // ValueChanged runs first so the parent's binding holds the new list before Change and the
        // EditContext notification run validation against it.
        await ValueChanged.InvokeAsync(value);

        await Change.InvokeAsync(value);
        if (EditContext != null)
            EditContext.NotifyFieldChanged(FieldIdentifier);
    }
    /// <summary>
    /// With ValueProperty set and Options present, returns the first option whose ValueProperty
    /// value equals value. Otherwise, when TOption can hold a TValue, the value itself is converted
    /// to TOption; failing both, default is returned.
    /// </summary>
    private TOption? GetOption(TValue value)
    {
        // Si tengo el valor , busco la opción correspondiente.
        if (value != null)
        {
            PropertyInfo? prop = GetValuePropertyInfo();
            if (prop != null && Options != null && Options.Count() > 0)
            {
                TOption? opcion = Options.FirstOrDefault(o => prop.GetValue(o)!.Equals(value));
                return (TOption)Convert.ChangeType(opcion, typeof(TOption));
            }
        }

        if (typeof(TOption).IsAssignableFrom(typeof(TValue)))
            return (TOption)Convert.ChangeType(value, typeof(TOption));

        return default(TOption);
    }

    /// <summary>
    /// Reads ValueProperty from the option. Without it, the option itself is converted to TValue,
    /// for example when Options is a list of ints and TValue is int.
    /// </summary>
    private TValue? GetOptionValue(TOption? selected)
    {
        if (selected != null && !string.IsNullOrEmpty(ValueProperty))
        {
            PropertyInfo? prop = GetValuePropertyInfo();
            if (prop is not null)
                return (TValue)prop.GetValue(selected);
        }

        return (TValue)Convert.ChangeType(selected, typeof(TValue));
    }

    /// <summary>
    /// Interpolation turns a null property value or a null option into "". Without TextProperty,
    /// the option's own ToString is used.
    /// </summary>
    private string GetOptionText(TOption? selected)
    {
        if (selected != null && !string.IsNullOrEmpty(TextProperty))
        {
            PropertyInfo? prop = GetTextPropertyInfo();
            if (prop is not null)
            {
                var value = prop.GetValue(selected);
                return $"{value}";
            }
        }

        return $"{selected}";
    }

    /// <summary>
    /// Returns null when ValueProperty is empty. Type.GetProperty also yields null when TOption has
    /// no public property of that name, which makes the callers fall back to conversion.
    /// </summary>
    private PropertyInfo? GetValuePropertyInfo()
    {
        if (string.IsNullOrEmpty(ValueProperty) || typeof(TOption) == null)
            return null;
        else
        {

            var propInfo = typeof(TOption).GetProperty(ValueProperty!);
            return propInfo;
        }
    }

    /// <summary>
    /// GetOptionText only calls this after checking that TextProperty is not empty.
    /// </summary>
    private PropertyInfo? GetTextPropertyInfo()
    {
        PropertyInfo? textProperty = typeof(TOption).GetProperty(TextProperty!);
        if (string.IsNullOrEmpty(TextProperty))
            return null;
        else
            return textProperty;
    }

    /// <summary>
    /// The list can only change through checkbox clicks, so any text value is rejected with a
    /// message that names the field.
    /// </summary>
    protected override bool TryParseValueFromString(string? value, [System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out List<TValue> result, [System.Diagnostics.CodeAnalysis.NotNullWhen(false)] out string? validationErrorMessage)
    {
        result = null!;
        validationErrorMessage = $"{FieldIdentifier.FieldName} no admite valores de texto.";
        return false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var aInputId = Id + "-input";
        // Switch adds the form-switch class so each box is styled as a toggle switch.
        var aOptionClass = Switch ? "form-check form-switch" : "form-check";

        // An invisible component renders nothing at all, not even ChildContent.
        if (!Visible) return;
        // In read-only mode, the label is plain text and the selection is shown as text. The
        // trailing &nbsp; keeps the paragraph's height when nothing is selected.
        if (Mode == FormMode.ReadOnly)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "div");
            builder.AddContent(3, Label);
            builder.CloseElement();

            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", "font-weight-bold");
            builder.AddContent(6, FormatValueAsString(Value));
            builder.AddMarkupContent(7, "&nbsp;");
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(0, "div"); // Contenedor externo
            builder.AddAttribute(1, "class", $"form-group {CssClass}");

            builder.AddContent(2, CreateLabel());
            //LOS CHECKBOXES
            if (Options != null && Options.Count() > 0)
            {
                foreach (var aOption in Options)
                {
                    var aOptionText = GetOptionText(aOption);
                    var aOptionValue = GetOptionValue(aOption);
                    var aChecked = false;
                    // A new id is generated for every option on every render; it only has to tie
                    // this checkbox to its label within one render.
                    var checkId = Guid.NewGuid().ToString();

                    // Se comprueba si el valor del objeto actual está contenido aquí
                    if (Value != null && Value.Contains(aOptionValue))
                    {
                        aChecked = true;
                    }
                    // INicio contenedor bajo
                    builder.OpenElement(3, "div");// Contenedor interno
                    builder.AddAttribute(4, "class", aOptionClass);
                    builder.OpenElement(5, "input");
                    //Añadir al elemento hijo checkbox
                    builder.AddAttribute(6, "type", "checkbox");
                    builder.AddAttribute(7, "id", checkId);
                    builder.AddAttribute(8, "class", "form-check-input");
                    builder.AddAttribute(9, "checked", aChecked);
                    builder.AddAttribute(10, "disabled", Disabled);
                    // Each iteration has its own aOptionValue, so every checkbox's handler toggles
                    // only its own option's value.
                    builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args =>
                    {
                        CheckboxClicked(aOptionValue!, args.Value);
                    }));
                    builder.CloseElement();
                    //Crear el label con el checkbox
                    builder.AddContent(12, CreateItemLabel(aOption, checkId));
                    builder.CloseElement();
                    //Fin de contenedor de 1 checkbox

                }
            }
            //Final del panel TALDALIOCheckbox

            if (!string.IsNullOrWhiteSpace(Help))
            {
                builder.OpenElement(13, "small");
                builder.AddAttribute(14, "id", _IdHelp);
                builder.AddAttribute(15, "class", "form-text text-muted");
                builder.AddContent(16, Help);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The validation message sits outside the form-group div and follows the field given
            // by ValidationFor.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<List<TValue>>>(19);
            builder.AddAttribute(20, "For", ValidationFor);
            builder.CloseComponent();
        }

        // ChildContent is appended after the field in both edit and read-only modes.
        if (ChildContent != null)
            builder.AddContent(21, ChildContent);
    }
}
