using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Variant where the dropdown binds directly to the key (TValue) and the parent's ValueChanged,
/// while the whole option object (TItem) is reported through SelectedItem and Change.
/// </summary>
public class TALDALIOFormSelectV2<TValue, TItem> : ComponentBase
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
        // An explicitly set Mode wins over the cascaded one.
        get => _mode ?? CascadeMode;
        set => _mode = value;
    }


    //Model
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public EventCallback<TItem> Change { get; set; }

    /// <summary>
    /// Representa el elemento seleccionado actualmente
    /// </summary>
    [Parameter]
    public TItem SelectedItem { get; set; }
    /// <summary>
    /// Evento que se desencadena cuando se selecciona un elemento
    /// </summary>
    [Parameter]
    public EventCallback<TItem> SelectedItemChanged { get; set; }
    /// <summary>
    /// Expresión de acceso al elemento seleccionado
    /// </summary>
    [Parameter]
    public Expression<Func<TItem>> SelectedItemExpression { get; set; }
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
            // An explicit Required always wins. Otherwise the [Required] attribute on the property
            // behind ValueExpression decides, but only if OnInitialized created that identifier.
            if (_required != null) return _required.Value;
            if (_fieldValueIdentifier == null) return false;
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
    public List<TItem> Options { get; set; }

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
    RadzenDropDown<TValue> ddl;
    private FieldIdentifier? _fieldValueIdentifier;
    private FieldIdentifier? _fieldSelectedItemIdentifier;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The read-only branch shows the label and the option's text as plain text instead of the
        // dropdown.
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
                builder.AddContent(7, Template(GetTItemOption(Value)));
            }
            else
            {
                // In this variant Value is a key, so the text is read from the option that
                // GetTItemOption finds for it.
                builder.AddContent(8, FormatValueAsString(Value));
            }
            builder.AddMarkupContent(9, "&nbsp;");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "form-group");
            // Clicks are stopped here so that using the dropdown does not trigger click handlers
            // on enclosing elements.
            builder.AddEventStopPropagationAttribute(12, "onclick", true);
            builder.AddContent(13, CreateLabel());
            builder.OpenComponent<RadzenDropDown<TValue>>(15);
            // A required field gets no clear button.
            builder.AddComponentParameter(16, "AllowClear", !Required);
            builder.AddComponentParameter(17, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
            builder.AddComponentParameter(18, "Class", "w-100");
            builder.AddComponentParameter(19, "Value", (object)Value);
            // Radzen forwards the key straight to the parent's ValueChanged. Value is therefore
            // not reassigned in OnChange, and the parent's binding updates it.
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<TValue>(this, ValueChanged));
            // Passing ValueExpression lets the dropdown itself take part in EditContext validation
            // for the key field.
            builder.AddComponentParameter(21, "ValueExpression", ValueExpression);
            builder.AddComponentParameter(22, "Template", Template);
            builder.AddComponentParameter(23, "AllowFiltering", true);
            builder.AddComponentParameter(24, "Data", Options);
            builder.AddComponentParameter(25, "TextProperty", TextProperty);
            builder.AddComponentParameter(26, "ValueProperty", ValueProperty);
            builder.AddComponentParameter(27, "Change", EventCallback.Factory.Create<object>(this, OnChange));
            builder.AddComponentReferenceCapture(28, component => ddl = (RadzenDropDown<TValue>)component);
            builder.CloseComponent();
            if (!string.IsNullOrWhiteSpace(Help))
            {
                builder.OpenElement(29, "small");
                builder.AddAttribute(30, "id", _IdHelp);
                builder.AddAttribute(31, "class", "form-text text-muted");
                builder.AddContent(32, Help);
                builder.CloseElement();
            }
            builder.OpenComponent<ValidationMessage<TValue>>(33);
            builder.AddComponentParameter(34, "For", ValueExpression);
            builder.AddComponentParameter(35, "class", "invalid-feedback");
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        // Value binding takes priority. A key field that starts empty still gets its identifier,
        // unless a SelectedItem binding is there to fill the key.
        if (ValueExpression != null && (Value != null || SelectedItemExpression == null))
        {
            _fieldValueIdentifier = FieldIdentifier.Create(ValueExpression);
            SelectedItem = GetTItemOption(Value);
        }
        else if (SelectedItem != null && SelectedItemExpression != null)
        {
            _fieldSelectedItemIdentifier = FieldIdentifier.Create(SelectedItemExpression);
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
            // Sequence numbers here are out of order and 3 is reused. Changing them changes how
            // the renderer diffs this fragment.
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
            TItem valueTItem = GetTItemOption(value);
            // When no option matches the key, an empty string is shown instead of
            // SelectedItemText.
            return valueTItem != null ? Convert.ToString(prop.GetValue(valueTItem)) : "";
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

        // Multiple-selection results keep only their first key. An empty collection makes First
        // throw.
        TValue selected = value is IEnumerable<TValue> ? ((IEnumerable<TValue>)value).First() : (TValue)value;
        SelectedItem = GetTItemOption(selected);

        // Only the SelectedItem binding is notified here. The key's field change is left to the
        // dropdown's own ValueChanged and ValueExpression.
        await SelectedItemChanged.InvokeAsync(SelectedItem);
        if (CascadedEditContext != null && _fieldSelectedItemIdentifier.HasValue)
        {
            CascadedEditContext.NotifyFieldChanged(_fieldSelectedItemIdentifier.Value);
        }
        // Change receives the whole option object, not the key, and fires after the EditContext
        // notification.
        await Change.InvokeAsync(SelectedItem);
    }

    private TValue GetOptionValue(TItem selected)
    {
        // A null or default option yields default(TValue).
        if (selected != null && !EqualityComparer<TItem>.Default.Equals(selected, default(TItem)))
        {
            PropertyInfo nameProperty = GetValuePropertyInfo();
            if (Options != null && Options.Count > 0 && nameProperty != null)
            {
                var o = Options.FirstOrDefault(o => nameProperty.GetValue(o).Equals(selected));
                // The key is read from selected itself. The lookup above does not affect the
                // result, but it still runs and throws if an option's key is null.
                return (TValue)nameProperty.GetValue(selected); 
            }
        }
        return default(TValue);
    }

    private TItem GetTItemOption(TValue option)
    {
        if (option != null)
        {
            var prop = GetValuePropertyInfo();
            if (prop != null && Options != null && Options.Count > 0)
            {
                // Keys are compared through object.Equals on the boxed value, so the key's type
                // must match TValue exactly. An int 5 never equals a long 5L.
                var value = Options.FirstOrDefault(o => prop.GetValue(o).Equals(option));
                // When no option matches, value is null and the conversion gives default(TItem).
                // An option of a type other than TItem that is not IConvertible throws.
                TItem o = (TItem)Convert.ChangeType(value, typeof(TItem));
                return o;
            }
        }
        return default(TItem);
    }

    private PropertyInfo GetValuePropertyInfo()
    {
        // The same message covers both an empty ValueProperty and a name that is not a public
        // property of TItem.
        if (string.IsNullOrEmpty(ValueProperty)) throw new FormatException("ValueProperty es necesario");
        PropertyInfo? PropertyInfo = typeof(TItem).GetProperty(ValueProperty);
        if (PropertyInfo == null) throw new FormatException("ValueProperty es necesario");
        return PropertyInfo;
    }

    private PropertyInfo GetTextPropertyInfo()
    {

        // A null TextProperty makes GetProperty throw ArgumentNullException before this check.
        PropertyInfo? PropertyInfo = typeof(TItem).GetProperty(TextProperty);
        if (PropertyInfo == null) throw new FormatException("TextProperty es necesario");
        return PropertyInfo;
    }

    private PropertyInfo[] GetTextPropertiesInfo()
    {
        List<PropertyInfo> myList = new List<PropertyInfo>();

        if (!string.IsNullOrEmpty(TextProperty))
        {
            // TextProperty can list several names separated by commas. Unknown names are skipped,
            // and the value property is always appended last.
            IEnumerable<string> strings = TextProperty.Split(",").Select(p => p.Trim());
            foreach (string propertyString in strings)
            {
                PropertyInfo? propertyInfo = typeof(TItem).GetProperty(propertyString);
                if (propertyInfo != null) myList.Add(propertyInfo);
            }
        }
        myList.Add(GetValuePropertyInfo());
        if (myList.Count == 0) throw new FormatException("ValueProperty es necesario");
        return myList.ToArray();
    }

}
