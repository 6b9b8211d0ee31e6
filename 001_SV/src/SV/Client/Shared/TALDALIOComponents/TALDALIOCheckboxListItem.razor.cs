/*
 * Renders a list of checkboxes, one per entry in Options, and keeps the bound Value list in step
 * with which boxes are ticked. Each option's display text and key come from TextProperty and
 * ValueProperty through reflection, or from the option itself when those are not set. A change
 * event passes the option's key to CheckboxClicked, which looks the option up again, adds it to or
 * removes it from Value, then raises ValueChanged and Change and tells the cascaded EditContext
 * that the field changed. In read-only mode, taken from Mode or else the cascaded form mode, the
 * selection is shown as comma-separated text instead of checkboxes. The required asterisk and the
 * EditContext notification both depend on the field identifier built once in OnInitialized.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.TALDALIOComponents
{
    public partial class TALDALIOCheckboxListItem<TValue, TOption> : ComponentBase
    {
#nullable enable
        /// <summary>
        /// Supplied by an enclosing form and used here only to report field changes, so validation
        /// for the bound field can run again.
        /// </summary>
        [CascadingParameter]
        EditContext? CascadedEditContext { get; set; }

        //
        // Summary:
        //     Gets or sets a hint text to display as a tooltip under the text.
        [Parameter]
        public string? Help { get; set; }

        //
        // Summary:
        //     Gets or sets the ID used for the rendered component.
        [Parameter]
        public string? Id { get; set; }

        //
        // Summary:
        //     Gets or sets the text displayed above the component.
        [Parameter]
        public string? Label { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the component is disabled.
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Stays null until the Required parameter is set; while it is null, the getter works out
        /// the answer from the bound model.
        /// </summary>
        private bool? _required;

        //
        // Summary:
        //     Gets or sets a value indicating whether the value is required.
        [Parameter]
        public bool Required
        {
            // An explicit Required parameter always wins. Otherwise the bound model property is
            // checked for a RequiredAttribute, so binding to a property marked [Required] shows
            // the asterisk without setting Required at all.
            get
            {
                if (_required.HasValue)
                {
                    return _required.Value;
                }

                // Without a field identifier there is no model to inspect, so the field counts as
                // not required. This happens when ValueExpression was missing or Value was null at
                // initialization.
                if (!_fieldValueIdentifier.HasValue)
                    return false;

                // The lookup uses the model's runtime type and the field name from the identifier;
                // if no public property has that name, the result is false.
                var propInfo = _fieldValueIdentifier.Value.Model.GetType().GetProperty(_fieldValueIdentifier.Value.FieldName);

                return propInfo != null ? Attribute.IsDefined(propInfo, typeof(RequiredAttribute)) : false;
            }
            set
            {
                _required = value;
            }
        }


        /// <summary>
        /// Null means no Mode parameter was passed, so the cascaded form mode applies instead.
        /// </summary>
        private FormMode? _mode;
        [CascadingParameter]
        FormMode CascadeMode { get; set; }

        /// <summary>
        /// Gets or sets the rendering mode of the Form.
        /// </summary>
        [Parameter]
        public FormMode Mode
        {
            get
            {
                return _mode.HasValue ? _mode.Value : CascadeMode;
            }
            set
            {
                _mode = value;
            }
        }

        /// <summary>
        /// Holds the selected options. CheckboxClicked changes this list in place rather than
        /// replacing it, and creates it on the first tick if it is null.
        /// </summary>
        [Parameter]
        public List<TOption>? Value { get; set; }

        //
        // Summary:
        //     Gets or sets a callback triggered when user selection is changed.
        [Parameter]
        public EventCallback<List<TOption?>?> ValueChanged { get; set; }

        //
        // Summary:
        //     Gets or sets an expression that identifies the value.
        [Parameter]
        public Expression<Func<List<TOption?>?>>? ValueExpression { get; set; }

        //
        // Summary:
        //     Gets or sets a callback triggered when user selection is changed.
        [Parameter]
        public EventCallback<List<TOption?>?> Change { get; set; }

        /// <summary>
        /// Id of the help text element. For example, an Id of "roles" gives "rolesHelp".
        /// </summary>
        private string _IdHelp
        {
            get
            {
                return Id + "Help";
            }
        }

        //
        // Summary:
        //     Gets or sets the collection of TOption to display in the component.
        [Parameter]
        public List<TOption?>? Options { get; set; }

        //
        // Summary:
        //     This event is triggered after loading the data.
        [Parameter]
        public EventCallback<Radzen.LoadDataArgs> LoadOptions { get; set; }

        //
        // Summary:
        //     Gets or sets a string path to the value property of a complex TOption.
        [Parameter]
        public string? ValueProperty { get; set; }

        //
        // Summary:
        //     Gets or sets a string path to the text property of a complex TOption.
        [Parameter]
        public string? TextProperty { get; set; }

        //
        // Summary:
        //     Gets or sets the orientation.
        [Parameter]
        public Radzen.Orientation Orientation { get; set; }


        /// <summary>
        /// When false, BuildRenderTree emits nothing at all.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Set only in OnInitialized and read by Required and OnChange, so a ValueExpression
        /// supplied after the first render is not picked up.
        /// </summary>
        private FieldIdentifier? _fieldValueIdentifier;

        /// <summary>
        /// The identifier is created only when both Value and ValueExpression are non-null on the
        /// first parameter set. A null initial Value leaves it unset for the component's whole
        /// lifetime.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Value != null && ValueExpression != null)
            {
                _fieldValueIdentifier = FieldIdentifier.Create(ValueExpression);
            }
        }

        /// <summary>
        /// Joins the display text of each selected option and skips entries whose text is empty.
        /// For example, texts "Red", "" and "Blue" give "Red, Blue", and a null list gives an empty
        /// string.
        /// </summary>
        protected string FormatValueAsString(List<TOption>? value)
        {
            List<string> selectedOptionsText = new List<string>();
            if (value != null)
            {
                foreach (var item in value)
                {
                    var optionText = GetOptionText(item);
                    if (!string.IsNullOrEmpty(optionText))
                        selectedOptionsText.Add(optionText);
                }
            }
            return string.Join(", ", selectedOptionsText);

        }

        /// <summary>
        /// Returns a fragment that renders nothing when Label is empty. Otherwise it renders a
        /// label pointing at Id, followed by a red asterisk when Required is true.
        /// </summary>
        public RenderFragment CreateLabel()
        {
            RenderFragment RenderString = builder =>
            {
                if (!string.IsNullOrEmpty(Label))
                {
                    builder.OpenElement(0, "div");
                    builder.OpenElement(1, "label");
                    builder.AddAttribute(2, "for", Id);
                    builder.AddAttribute(3, "class", "form-control-label");
                    builder.AddContent(7, Label);
                    // Reading Required here can run the reflection lookup on every render.
                    if (Required == true)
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
            return RenderString;
        }

        /// <summary>
        /// Raises the two-way binding callback first and Change second. It then notifies the
        /// EditContext so the ValidationMessage re-evaluates this field; that step is skipped when
        /// there is no form or no field identifier.
        /// </summary>
        private async void OnChange(List<TOption>? value)
        {
            await ValueChanged.InvokeAsync(value);
            await Change.InvokeAsync(value);
            if (CascadedEditContext != null && _fieldValueIdentifier != null)
            {
                CascadedEditContext.NotifyFieldChanged(_fieldValueIdentifier.Value);
            }
        }

        /// <summary>
        /// aSelectedId is the option key captured at render time, and aChecked is the change
        /// event's value cast to bool. A tick appends the matching option to Value; an untick
        /// removes it.
        /// </summary>
        public void CheckboxClicked(TValue? aSelectedId, object? aChecked)
        {
            TOption selected = GetOption(aSelectedId);
            // This second lookup passes Value as the list. Removal only goes ahead when it returns
            // non-null.
            TOption selectedOption = GetOption(aSelectedId, Value);
            if ((bool)aChecked!)
            {
                if (selected != null)
                {
                    // Value is created on demand, so a component bound to null gets a new list on
                    // the first tick.
                    Value ??= new List<TOption>();
                    Value.Add(selected);
                }
            }
            else
            {
                if (selectedOption != null)
                {
                    Value!.Remove(selected);
                }
            }
            // The callbacks are raised before the forced re-render, and StateHasChanged then
            // redraws the checked states from the updated Value.
            OnChange(Value);
            StateHasChanged(); //force re-render
        }

        /// <summary>
        /// Resolves a key against the Options list.
        /// </summary>
        private TOption GetOption(TValue? value)
        {
            return GetOption(value, Options);
        }

        /// <summary>
        /// With ValueProperty set and a non-empty list, returns the first entry whose property
        /// equals the key. Otherwise, when TOption can hold a TValue, the key itself is converted;
        /// failing that, the default is returned. For example, with TValue and TOption both int and
        /// no ValueProperty, key 5 returns 5.
        /// </summary>
        private TOption GetOption(TValue? value, List<TOption>? options)
        {
            if (value != null)
            {
                PropertyInfo? prop = GetValuePropertyInfo();

                if (prop != null && options != null && options.Count() > 0)
                {
                    TOption? t = Options!.FirstOrDefault(o => prop.GetValue(o)!.Equals(value));
                    return (TOption)Convert.ChangeType(t, typeof(TOption))!;
                }
            }

            if (typeof(TOption).IsAssignableFrom(typeof(TValue)))
                return (TOption)Convert.ChangeType(value, typeof(TOption))!;

            return default(TOption)!;
        }

        /// <summary>
        /// Reads an option's key from ValueProperty, or converts the option itself to TValue when
        /// no property is configured. BuildRenderTree uses it to capture the key that each checkbox
        /// reports back.
        /// </summary>
        private TValue GetOptionValue(TOption? selected)
        {
            if (selected != null && !String.IsNullOrEmpty(ValueProperty))
            {
                var prop = GetValuePropertyInfo();
                if (prop != null)
                    return (TValue)prop.GetValue(selected)!;
            }

            return (TValue)Convert.ChangeType(selected, typeof(TValue))!;
        }

        /// <summary>
        /// Display text comes from TextProperty when it is set and found, otherwise from the
        /// option's own ToString. A null value formats as an empty string, which
        /// FormatValueAsString then skips.
        /// </summary>
        private string GetOptionText(TOption? selected)
        {
            if (selected != null && !String.IsNullOrEmpty(TextProperty))
            {
                var prop = GetTextPropertyInfo();
                if (prop != null)
                {
                    var value = prop.GetValue(selected);
                    return $"{value}";
                }
            }

            return $"{selected}";
        }

        /// <summary>
        /// Type.GetProperty matches the name exactly and only among public properties. The result
        /// is null when ValueProperty is empty or no such property exists.
        /// </summary>
        private PropertyInfo? GetValuePropertyInfo()
        {
            if (!String.IsNullOrEmpty(ValueProperty) && typeof(TOption) != null)
            {
                var prop = typeof(TOption).GetProperty(ValueProperty);
                return prop;
            }
            return null;
        }

        /// <summary>
        /// Returns null when TextProperty is empty, which makes GetOptionText fall back to the
        /// option's ToString.
        /// </summary>
        private PropertyInfo? GetTextPropertyInfo()
        {
            var prop = typeof(TOption).GetProperty(TextProperty!);
            if (String.IsNullOrEmpty(TextProperty))
                return null;
            else
                return prop;
        }

        /// <summary>
        /// Renders nothing when hidden, and the label with comma-joined selection text in read-only
        /// mode. Otherwise it renders the editable checkbox group, optional help text and a
        /// validation message.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
                return;

            if (Mode == FormMode.ReadOnly)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mb-2");
                builder.OpenElement(2, "div");
                builder.AddContent(3, Label);
                builder.CloseElement();
                builder.OpenElement(5, "p");
                builder.AddAttribute(6, "class", "font-weight-bold");
                builder.AddContent(7, FormatValueAsString(Value));
                // The non-breaking space keeps the paragraph from collapsing when nothing is
                // selected.
                builder.AddMarkupContent(8, "&nbsp;");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "form-group");
                // Stopping click propagation keeps clicks inside the group from reaching handlers
                // on enclosing elements.
                builder.AddEventStopPropagationAttribute(11, "onclick", true);
                builder.AddContent(12, CreateLabel());
                builder.OpenElement(14, "div");
                if (Options != null)
                {
                    foreach (var option in Options)
                    {
                        string optionText = GetOptionText(option);
                        TValue optionValue = GetOptionValue(option);
                        bool isChecked = false;
                        // A new GUID for each option on each render ties the label's for attribute
                        // to its input, so these ids change on every re-render.
                        string checkboxId = Guid.NewGuid().ToString();
                        // The checked state uses List.Contains, which relies on the option type's
                        // Equals. For reference types, selected entries must be the same instances
                        // or compare equal.
                        if (Value != null && Value.Contains(option!))
                        {
                            isChecked = true;
                        }
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "form-check");
                        builder.OpenElement(17, "input");
                        builder.AddAttribute(18, "class", "form-check-input");
                        builder.AddAttribute(19, "type", "checkbox");
                        builder.AddAttribute(20, "checked", isChecked);
                        // optionValue is a fresh local on each loop iteration, so each callback
                        // reports its own option's key.
                        builder.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, eventArgs => CheckboxClicked(optionValue, eventArgs.Value)));
                        builder.AddAttribute(22, "id", checkboxId);
                        builder.CloseElement();
                        builder.OpenElement(24, "label");
                        builder.AddAttribute(25, "class", "form-check-label");
                        builder.AddAttribute(26, "for", checkboxId);
                        builder.AddContent(27, optionText);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                // Help is rendered only when it contains non-whitespace text.
                if (!string.IsNullOrWhiteSpace(Help))
                {
                    builder.OpenElement(28, "small");
                    builder.AddAttribute(29, "id", _IdHelp);
                    builder.AddAttribute(30, "class", "form-text text-muted");
                    builder.AddContent(31, Help);
                    builder.CloseElement();
                }
                if (Mode != FormMode.ReadOnly)
                {
                    builder.OpenComponent<ValidationMessage<List<TOption>?>>(32);
                    // The expression points at the bound model field when ValueExpression is
                    // supplied, otherwise at this component's Value.
                    builder.AddComponentParameter(33, "For", ValueExpression != null ? (Expression<Func<List<TOption>?>>)ValueExpression! : (Expression<Func<List<TOption>?>>)(() => Value));
                    builder.AddAttribute(34, "class", "invalid-feedback");
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }

    }
}
