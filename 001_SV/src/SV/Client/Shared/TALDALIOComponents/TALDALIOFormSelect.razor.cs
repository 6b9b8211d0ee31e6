using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using TALDALIO.GAP.Client.Helpers;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
namespace SV.Client.Shared.TALDALIOComponents;
/// <summary>
/// Dropdown field bound either to Value (an option object of type TValue) or to SelectedItem (the
/// key read from ValueProperty). OnParametersSet derives whichever side was not given, and OnChange
/// keeps both in step.
/// </summary>
public class TALDALIOFormSelect<TValue, TValueProperty> : ComponentBase
{
    //Si esta vacia el componente cogerá el injectado del padre, de los contrario sera el componente
    ///<summary>
    /// Obtiene o establece el modo en el que se mostrará el componente. Si no se establece, se utilizará el modo de cascada.
    ///</summary>
    [CascadingParameter] private EditContext CascadedEditContext { get; set; }
    [CascadingParameter] private FormMode CascadeMode { get; set; }
    private FormMode? _mode;
    [Parameter]
    public FormMode Mode
    {
        // An explicitly set Mode wins over the cascaded one, so a field can stay editable inside a
        // read-only form or the other way round.
        get => _mode ?? CascadeMode;
        set => _mode = value;
    }


    //Model
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> Change { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }


    /// <summary>
    /// Representa el elemento seleccionado actualmente
    /// </summary>
    [Parameter]
    public TValueProperty SelectedItem { get; set; }
    /// <summary>
    /// Evento que se desencadena cuando se selecciona un elemento
    /// </summary>
    [Parameter]
    public EventCallback<TValueProperty> SelectedItemChanged { get; set; }
    /// <summary>
    /// Expresión de acceso al elemento seleccionado
    /// </summary>
    [Parameter]
    public Expression<Func<TValueProperty>> SelectedItemExpression { get; set; }
    /// <summary>
    /// El texto del elemento seleccionado actualmente
    /// </summary>
    [Parameter]
    public string SelectedItemText { get; set; }
    private string? _IdHelp => Id + "Help";

    /// <summary>
    /// Texto de ayuda.
    /// </summary>
    [Parameter]
    public string Help { get; set; }

    /// <summary>
    /// Identificador del elemento.
    /// </summary>
    [Parameter]
    public string Id { get; set; }

    /// <summary>
    /// Etiqueta del elemento.
    /// </summary>
    [Parameter]
    public string Label { get; set; }

    /// <summary>
    /// Indica si el elemento está deshabilitado.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }
    private bool? _required;

    /// <summary>
    /// Controla como se sebe mostrar el elemento. Si no se establece, el tipo se inferirá por la expresión (en este caso, será requerido si el campo tiene el atributo Required).
    /// </summary>
    [Parameter]
    public bool Required
    {
        get
        {
            // An explicit Required always wins. Otherwise the [Required] attribute on the bound
            // model property decides, and that lookup is only possible when OnInitialized built
            // the identifier from ValueExpression.
            if (_required != null) return _required.Value;
            if (_fieldValueIdentifier == null) return false;
            // The lookup uses the runtime model type and the field name from the expression. A
            // nested or computed expression whose name is not a public property on that type gives
            // null, and so returns false.
            PropertyInfo? propertyInfo = _fieldValueIdentifier.Value.Model.GetType().GetProperty(_fieldValueIdentifier.Value.FieldName); ;
            return propertyInfo != null ? Attribute.IsDefined(propertyInfo, typeof(RequiredAttribute)) : false;
        }
        set
        {
            _required = value;
        }
    }

    /// <summary>
    /// Lista de opciones disponibles en el elemento.
    /// </summary>
    [Parameter]
    public List<TValue> Options { get; set; }

    /// <summary>
    /// Propiedad del valor en la lista de opciones.
    /// </summary>
    [Parameter]
    public string ValueProperty { get; set; }

    /// <summary>
    /// Propiedad del texto en la lista de opciones.
    /// </summary>
    [Parameter]
    public string TextProperty { get; set; }
    [Parameter]
    public RenderFragment<object> Template { get; set; }
    RadzenDropDown<TValueProperty> ddl;
    private FieldIdentifier? _fieldValueIdentifier;
    private FieldIdentifier? _fieldSelectedItemIdentifier;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The read-only branch shows the label and the option's text as plain text, with no
        // dropdown and no validation message.
        if (Mode == FormMode.ReadOnly)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.OpenElement(2, "div");
            builder.AddContent(3, Label);
            builder.CloseElement();
            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "font-weight-bold");
            if (Template != null)
            {
                builder.AddContent(7, Template(Value));
            }
            else
            {
                // With no Template, the shown text comes from TextProperty on Value. When Value is
                // null it falls back to SelectedItemText.
                builder.AddContent(8, FormatValueAsString(Value));
            }
            // The trailing non-breaking space keeps the paragraph one line tall even when the text
            // is empty.
            builder.AddMarkupContent(9, "&nbsp;");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "form-group");
            // Clicks are stopped here so that opening the dropdown does not also fire click
            // handlers on enclosing elements.
            builder.AddEventStopPropagationAttribute(12, "onclick", true);
            builder.AddContent(13, CreateLabel());
            builder.OpenComponent<RadzenDropDown<TValueProperty>>(15);
            // A required field gets no clear button, so the user cannot empty it from the
            // dropdown.
            builder.AddComponentParameter(16, "AllowClear", !Required);
            builder.AddComponentParameter(17, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(18, "AllowVirtualization", true);
            builder.AddComponentParameter(19, "Class", "w-100");
            // The dropdown is bound to the key (SelectedItem), not to the option object, because
            // ValueProperty makes Radzen compare and report keys.
            builder.AddComponentParameter(20, "Value", (object)SelectedItem);
            builder.AddComponentParameter(21, "Template", Template);
            builder.AddComponentParameter(22, "AllowFiltering", true);
            builder.AddComponentParameter(23, "Data", Options);
            builder.AddComponentParameter(24, "TextProperty", TextProperty);
            builder.AddComponentParameter(25, "ValueProperty", ValueProperty);
            // Only Change is wired and there is no ValueChanged. OnChange therefore has to push
            // both Value and SelectedItem back to the parent.
            builder.AddComponentParameter(26, "Change", EventCallback.Factory.Create<object>(this, OnChange));
            builder.AddComponentReferenceCapture(27, component => ddl = (RadzenDropDown<TValueProperty>)component);
            builder.CloseComponent();
            if (!string.IsNullOrWhiteSpace(Help))
            {
                builder.OpenElement(28, "small");
                builder.AddAttribute(29, "id", _IdHelp);
                builder.AddAttribute(30, "class", "form-text text-muted");
                builder.AddContent(31, Help);
                builder.CloseElement();
            }
            builder.OpenComponent<ValidationMessage<TValue>>(32);
            // Validation targets the bound model field from ValueExpression, falling back to
            // this component's own Value property when no expression was given.
            builder.AddComponentParameter(33, "For", ValueExpression ?? (Expression<Func<TValue>>)(() => Value));
            builder.AddComponentParameter(34, "class", "invalid-feedback");
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        // Value binding takes priority: when both bindings are given, only the Value identifier is
        // created. The identifier is created even when the field starts empty.
        if (ValueExpression != null)
        {
            _fieldValueIdentifier = FieldIdentifier.Create(ValueExpression);
        }
        else if (SelectedItemExpression != null)
        {
            _fieldSelectedItemIdentifier = FieldIdentifier.Create(SelectedItemExpression);
        }
    }

    protected override void OnParametersSet()
    {
        if (ValueExpression != null && (Value != null || SelectedItemExpression == null))
        {
            // GetTValueProperyOption throws FormatException if ValueProperty is missing or not a
            // property of TValue.
            SelectedItem = GetTValueProperyOption(Value);
        }
        else if (SelectedItemExpression != null)
        {
            Value = GetOptionValue(SelectedItem);
        }
    }

    /// <summary>
    /// Crear la etiqueta a partir de las propiedades del componente
    /// </summary>
    /// <returns></returns>
    public RenderFragment CreateLabel() => builder =>
    {
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, "for", Id);
            builder.AddAttribute(3, "class", "form-control-label");
            // Sequence numbers here are out of order and 3 is reused. This fragment is built on
            // its own, but changing these numbers changes how the renderer diffs it.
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
    /// Da formato string al contenido de los datos seleccionados
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected string FormatValueAsString(TValue value)
    {
        if (value != null)
        {
            PropertyInfo prop = GetTextPropertyInfo();
            return Convert.ToString(prop.GetValue(value));
        }
        return SelectedItemText;
    }
    /// <summary>
    /// Cuando se produce el evento change de la lista se encarga de devoler el valor y el objeto seleccionado
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private async Task OnChange(object value)
    {
        // The dropdown may report a collection, for example from multiple selection; only its
        // first element is kept. An empty collection makes First throw.
        TValueProperty selected = value is IEnumerable<TValueProperty> ? ((IEnumerable<TValueProperty>)value).First() : (TValueProperty)value;
        SelectedItem = selected;
        Value = GetOptionValue(selected);

        // Callbacks fire in this order: ValueChanged, SelectedItemChanged, then Change. Handlers
        // of Change therefore already see both bound values updated.
        await ValueChanged.InvokeAsync(Value);
        await SelectedItemChanged.InvokeAsync(SelectedItem);
        await Change.InvokeAsync(Value);

        // An EditContext is notified only for the bindings that received an identifier in
        // OnInitialized.
        if (CascadedEditContext != null && _fieldValueIdentifier.HasValue)
        {
            CascadedEditContext.NotifyFieldChanged(_fieldValueIdentifier.Value);
        }
        if (CascadedEditContext != null && _fieldSelectedItemIdentifier.HasValue)
        {
            CascadedEditContext.NotifyFieldChanged(_fieldSelectedItemIdentifier.Value);
        }
    }
    private TValue GetOptionValue(TValueProperty selected)
    {
        // A null or default key, such as 0 for an int key, maps to default(TValue), so a default
        // key cannot select a real option.
        if (selected == null || EqualityComparer<TValueProperty>.Default.Equals(selected, default(TValueProperty)))
            return default(TValue);
        PropertyInfo nameProperty = GetValuePropertyInfo();
        if (Options != null && Options.Count > 0 && nameProperty != null)
            return Options.FirstOrDefault(o => nameProperty.GetValue(o).Equals(selected));
        return default(TValue);
    }
    /// <summary>
    /// Obtiene el item de las opciones que coincide con el valor TValueProperty que el valor de los datos
    /// </summary>
    /// <param name="option"></param>
    /// <returns></returns>
    private TValueProperty GetTValueProperyOption(TValue option)
    {
        if (option != null)
        {
            PropertyInfo nameProperty = GetValuePropertyInfo();
            if (nameProperty != null)
            {
                var data = nameProperty.GetValue(option);
                // Convert.ChangeType needs the key to be IConvertible or already of
                // TValueProperty. For example, an int key 5 converts to long 5L when
                // TValueProperty is long.
                TValueProperty o = (TValueProperty)Convert.ChangeType(data, typeof(TValueProperty));
                return o;
            }
        }
        return default(TValueProperty);
    }

    private PropertyInfo GetValuePropertyInfo()
    {
        // The same message is used both when ValueProperty is empty and when it does not name a
        // public property of TValue.
        if (string.IsNullOrEmpty(ValueProperty)) throw new FormatException("ValueProperty es necesario");
        PropertyInfo? PropertyInfo = typeof(TValue).GetProperty(ValueProperty);
        if (PropertyInfo == null) throw new FormatException("ValueProperty es necesario");
        return PropertyInfo;
    }

    private PropertyInfo GetTextPropertyInfo()
    {

        // A null TextProperty makes GetProperty throw ArgumentNullException before this check
        // runs.
        PropertyInfo? PropertyInfo = typeof(TValue).GetProperty(TextProperty);
        if (PropertyInfo == null) throw new FormatException("TextProperty es necesario");
        return PropertyInfo;
    }

    private PropertyInfo[] GetTextPropertiesInfo()
    {
        List<PropertyInfo> myList = new List<PropertyInfo>();

        if (!string.IsNullOrEmpty(TextProperty))
        {
            // TextProperty can list several names separated by commas. Names that do not match a
            // property are skipped without error, and the value property is always appended last.
            IEnumerable<string> strings = TextProperty.Split(",").Select(p => p.Trim());
            foreach (string propertyString in strings)
            {
                PropertyInfo? propertyInfo = typeof(TValue).GetProperty(propertyString);
                if (propertyInfo != null) myList.Add(propertyInfo);
            }
        }
        myList.Add(GetValuePropertyInfo());
        if (myList.Count == 0) throw new FormatException("ValueProperty es necesario");
        return myList.ToArray();
    }
}
