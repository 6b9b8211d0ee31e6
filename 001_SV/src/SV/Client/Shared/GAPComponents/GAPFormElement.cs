/*
 * Renders one bound model property as a labeled form field. The input is chosen from the
 * property's DataType attribute, or from the FieldType parameter when one is given. When the form
 * mode is ReadOnly, the value is shown as plain content instead. InputBase<T> supplies
 * FieldIdentifier, Value and CurrentValueAsString, and _FieldProperty reflects over
 * FieldIdentifier.Model to find the matching PropertyInfo, from which Label, FieldType,
 * ValidationFor and _Required read attributes. BuildRenderTree assembles the label, the input,
 * optional help text and a ValidationMessage; CreateComponent dispatches to the Build* helpers,
 * which all pass the binding through AddCommonAttribute. TryParseValueFromString converts typed
 * text back into T.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents {
    /// <summary>
    /// Most accessors go through FieldIdentifier, which InputBase fills from ValueExpression when
    /// parameters are set, so they must not be read before that has happened.
    /// </summary>
    public class GAPFormElement <T> : InputBase<T>
    {

        /// <summary>
        /// Caches the label; a label resolved to an empty string is looked up again on every read,
        /// because the getter tests IsNullOrEmpty.
        /// </summary>
        private string _Label;
        private Expression<Func<T>> _ValidationFor;
        /// <summary>
        /// Null means no explicit Mode was passed, so the cascaded mode applies.
        /// </summary>
        private FormMode? _mode;
        private DataType? _FieldType;

        /// <summary>
        /// Filled by an enclosing CascadingValue of type FormMode; used only while the Mode
        /// parameter is unset, and holds the enum's default value when neither is supplied.
        /// </summary>
        [CascadingParameter]
        private FormMode CascadeMode { get; set; }

        [CascadingParameter]
        private bool Disabled { get; set; } = false;

        [Parameter]
        public string ValueFormatString { get; set; } = null;
  
        /// <summary>
        /// Id of the help text element, e.g. Id "email" gives "emailHelp".
        /// </summary>
        private string _IdHelp => Id + "Help";

        /// <summary>
        /// Shown under the input only in editable mode and only when it has non-whitespace text.
        /// </summary>
        [Parameter]
        public string Help { get; set; }

        /// <summary>The input to draw instead of the one the field's data type gives.</summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Passed to the inner input and used as the label's for attribute, which ties the two
        /// together.
        /// </summary>
        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Label
        {
            get
            {
                // An explicit Label always wins; otherwise the Name of a [Display] attribute on
                // the property is used, e.g. [Display(Name = "Correo")] gives "Correo", and a
                // missing attribute gives "".
                if (string.IsNullOrEmpty(_Label) && !string.IsNullOrEmpty(FieldIdentifier.FieldName)) {
                    var display = _FieldProperty.GetCustomAttributes(typeof(DisplayAttribute), false);
                    string label = display.Length >= 1 ? ((DisplayAttribute)display.First()).Name : "";
                    _Label = label;
                }
                return _Label;
            }
            set
            {
                _Label = value;
            }
        }

        [Parameter]
        public Expression<Func<T>> ValidationFor
        {
            get
            {
                // Builds () => model.Property over the bound model instance, e.g. () => m.Name for
                // field "Name", so ValidationMessage resolves the same FieldIdentifier as this
                // input; the result is cached after the first read.
                if (_ValidationFor is null) {
                    ConstantExpression constant = Expression.Constant(FieldIdentifier.Model, FieldIdentifier.Model.GetType());
                    MemberExpression member = Expression.Property(constant, _FieldProperty.Name);
                    _ValidationFor = Expression.Lambda<Func<T>>(member);
                }
                return _ValidationFor;
            }
            set
            {
                _ValidationFor = value;
            }
        }

        [Parameter]
        public FormMode Mode
        {
            get
            {
                // Explicit Mode first, cascaded mode second.
                if (!_mode.HasValue) return CascadeMode;
                else return _mode.Value;
            }
            set
            {
                _mode = value;
            }
        }

        [Parameter]
        public DataType FieldType
        {
            get
            {
                // Resolved once and cached: [DataType(DataType.EmailAddress)] gives EmailAddress,
                // and a property with no DataType attribute gives Text.
                if (!_FieldType.HasValue)
                {
                    var attrs = _FieldProperty.GetCustomAttributes(typeof(DataTypeAttribute), false);
                    var attr = attrs != null && attrs.Length > 0 ? (DataTypeAttribute)attrs.First() : null;
                    if (attr != null) _FieldType = attr.DataType;
                    else _FieldType = DataType.Text;
                }
                return _FieldType.Value;
            }
            set
            {
                _FieldType = value;
            }
        }

        /// <summary>
        /// Looked up again on every access by the field name on the model's runtime type; returns
        /// null when no public property has that name.
        /// </summary>
        private System.Reflection.PropertyInfo _FieldProperty {
            get {
                string column = FieldIdentifier.FieldName;
                Type modelClass = FieldIdentifier.Model.GetType();

                return modelClass.GetProperty(column);
            }
        }

        private bool _Required {
            get {
                // Drives only the red asterisk in CreateLabel; the validation itself is done by
                // the EditContext's validator.
                bool required = Attribute.IsDefined(_FieldProperty, typeof(RequiredAttribute));
                return required;
            }
        }



        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Read-only layout: the label as plain text above the value, with no help text, no
            // validation message and no ChildContent.
            if (Mode == FormMode.ReadOnly)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mb-2");
                builder.OpenElement(2, "div");
                builder.AddContent(3, Label);
                builder.CloseElement();
                builder.AddContent(5, CreateComponent());
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "form-group");
                // Stops click events inside the field from bubbling to enclosing elements'
                // handlers.
                builder.AddEventStopPropagationAttribute(8, "onclick", true);
                builder.AddContent(9, CreateLabel());
                // ChildContent replaces only the generated input; the label, help text and
                // validation message still come from the bound property.
                builder.AddContent(11, ChildContent ?? CreateComponent());
                if (!string.IsNullOrWhiteSpace(Help)) {
                    builder.OpenElement(12, "small");
                    builder.AddAttribute(13, "id", _IdHelp);
                    builder.AddAttribute(14, "class", "form-text text-muted");
                    builder.AddContent(15, Help);
                    builder.CloseElement();
                }
                // The ValidationFor getter builds an expression when none was passed, so bound
                // fields always get a message element.
                if (Mode != FormMode.ReadOnly && ValidationFor != null) {
                    builder.OpenComponent<ValidationMessage<T>>(16);
                    builder.AddAttribute(17, "For", ValidationFor);
                    builder.AddAttribute(18, "class", "invalid-feedback");
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders nothing when Label is empty; otherwise renders a label for Id, followed by an
        /// asterisk when the property carries [Required].
        /// </summary>
        public RenderFragment CreateLabel() => builder => {
            if (!string.IsNullOrEmpty(Label)) {
                builder.OpenElement(0, "div");
                builder.OpenElement(1, "label");
                builder.AddAttribute(2, "for", Id);
                builder.AddAttribute(3, "class", "form-control-label");
                builder.AddContent(7, Label);
                if (_Required) {
                    builder.OpenElement(3, "span");
                    builder.AddAttribute(4, "style", "color:red");
                    builder.AddAttribute(5, "class", "ml-2");
                    builder.AddContent(6, "*");
                    builder.CloseElement();
                }
                builder.CloseElement(); // label
                builder.CloseElement(); // div
            }
        };

        /// <summary>
        /// FieldType decides the branch; the DataType attribute is read again only so the
        /// custom-type name can be checked.
        /// </summary>
        public RenderFragment CreateComponent() => builder => {
            var attrDataType = (DataTypeAttribute)_FieldProperty.GetCustomAttributes(typeof(DataTypeAttribute), false).FirstOrDefault();
            var attrDisplay = (DisplayAttribute)_FieldProperty.GetCustomAttributes(typeof(DisplayAttribute), false).FirstOrDefault();
            DataType dataType = FieldType;

            // Read-only mapping: a Custom "boolean" becomes a disabled switch, Html becomes
            // markup, and every other type becomes a bold paragraph of CurrentValueAsString;
            // Custom types with any other name render nothing.
            if (Mode == FormMode.ReadOnly)
            {
                switch (dataType) {
                    case DataType.Custom:
                        // Lowercased before comparing, so [DataType("Boolean")] and
                        // [DataType("boolean")] both match.
                        if (attrDataType?.CustomDataType?.ToLower() == "boolean") {
                            BuildSwitch(builder,disabled:true);
                        }
                        break;

                    case DataType.Html:

                        builder.OpenElement(1, "div");
                        builder.AddAttribute(3, "class", "container");
                        builder.AddAttribute(3, "style", "white-space:normal");
                        // The stored string is inserted as markup, so its tags render as HTML
                        // rather than as text.
                        builder.AddContent(4, (MarkupString)CurrentValueAsString);
                        builder.CloseElement();
                        break;
                    default:
                        builder.OpenElement(1, "p");
                        builder.AddAttribute(3, "class", "font-weight-bold");
                        builder.AddContent(4, CurrentValueAsString);
                        builder.CloseElement();
                        break;
                }
            }
            else
            {
                // Editable mapping, e.g. Currency or Duration gives InputNumber<T> and Time gives
                // InputTimeSpan; DataType values not listed here render no input.
                switch (dataType) {
                    case DataType.PhoneNumber:
                    case DataType.Text:
                        BuildInputText(builder);
                        break;
                    case DataType.Url:
                        BuildInputText(builder, "url");
                        break;
                    case DataType.EmailAddress:
                        BuildInputText(builder, "email");
                        break;
                    case DataType.MultilineText:
                        BuildInputMultilineText(builder);
                        break;
                    case DataType.Html:
                        BuildInputHtml(builder);
                        break;
                    case DataType.Date:
                        BuildInputDate(builder);
                        break;
                    case DataType.Time:
                        BuildInputTimeSpan(builder);
                        break;
                    case DataType.Duration:
                    case DataType.Currency:
                        BuildInputNumber(builder);
                        break;
                    case DataType.Custom:
                        if (attrDataType?.CustomDataType?.ToLower() == "boolean") {
                            BuildSwitch(builder);
                        }
                        break;
                }
            }
        };

        /// <summary>
        /// Writes the binding attributes from sequence number index and returns the next free
        /// number. For example, index 2 with both callbacks present uses 2 to 6 and returns 7.
        /// ValueChanged and ValueExpression are added only when present, which lets the inner input
        /// write back to the same property this component is bound to.
        /// </summary>
        protected int AddCommonAttribute(RenderTreeBuilder builder, int index = 2, string cssclass = "form-control") {
            int attr_no = index;
            builder.AddAttribute(attr_no++, "Id", Id);
            builder.AddAttribute(attr_no++, "Value", Value);
            if (ValueChanged.HasDelegate) builder.AddAttribute(attr_no++, "ValueChanged", ValueChanged);
            if (ValueExpression != null) builder.AddAttribute(attr_no++, "ValueExpression", ValueExpression);
            builder.AddAttribute(attr_no++, "class", cssclass);
            return attr_no;
        }

        protected void BuildInputText(RenderTreeBuilder builder, string inputType = "text") {
            // Tests the runtime type of the current Value, so a null value, such as an empty
            // nullable int, gets InputText instead of InputNumber<T>.
            if (IsNumericType(Value))
                builder.OpenComponent<InputNumber<T>>(1);
            else
                builder.OpenComponent<InputText>(1);
            builder.AddAttribute(1, "type", inputType);

            AddCommonAttribute(builder);

            builder.CloseComponent();
        }

        protected void BuildInputMultilineText(RenderTreeBuilder builder) {
            builder.OpenComponent<InputTextArea>(1);

            AddCommonAttribute(builder);
            // Sequence 7 follows the highest number AddCommonAttribute can use from its default
            // start of 2.
            builder.AddAttribute(7, "row", 7);

            builder.CloseComponent();
        }

        /// <summary>
        /// With the default index 0, the switch takes 0, Disabled takes 1 and the binding
        /// attributes start at 2 with an empty class.
        /// </summary>
        protected void BuildSwitch(RenderTreeBuilder builder, int index = 0,bool disabled = false) {
            int attr_no = index;
            builder.OpenComponent(attr_no++, typeof(RadzenSwitch));
            builder.AddAttribute(attr_no++, "Disabled", disabled);
            // The post-increment passes the current number, and the return value then replaces
            // attr_no.
            attr_no = AddCommonAttribute(builder,attr_no++,"");

            builder.CloseComponent();
        }

        protected  void BuildInputHtml(RenderTreeBuilder builder) {
            builder.OpenComponent<GAPHtmlEditor>(1);

            AddCommonAttribute(builder);

            builder.CloseComponent();
        }

        protected void BuildInputNumber(RenderTreeBuilder builder) {
            builder.OpenComponent(0, typeof(InputNumber<T>));

            AddCommonAttribute(builder);

            builder.CloseComponent();
        }

        protected void BuildInputDate(RenderTreeBuilder builder) {
            builder.OpenComponent<InputDate<T>>(1);

            AddCommonAttribute(builder);

            builder.CloseComponent();
        }

        protected void BuildInputTimeSpan(RenderTreeBuilder builder) {
            builder.OpenComponent<InputTimeSpan>(1);

            AddCommonAttribute(builder);

            builder.CloseComponent();
        }


        /// <summary>
        /// InputBase calls this when CurrentValueAsString is set from the UI. Strings pass through
        /// unchanged, and int and decimal are parsed with the current UI culture. An enum name that
        /// does not parse returns false with a message naming the field, and a T not listed here
        /// throws InvalidOperationException.
        /// </summary>
        protected override bool TryParseValueFromString(string value, out T result, out string validationErrorMessage)
        {
            if (typeof(T) == typeof(string))
            {
                result = (T)(object)value;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T) == typeof(int) || typeof(T) == typeof(int?))
            {
                int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentUICulture, out int r);
                result = (T)(object)r;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T) == typeof(decimal) || typeof(T) == typeof(decimal?))
            {
                decimal.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentUICulture, out decimal r);
                result = (T)(object)r;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTime?))
            {
                // DateTime.Parse and TimeSpan.Parse throw on text they cannot read instead of
                // returning false.
                DateTime r = DateTime.Parse(value);
                result = (T)(object)r;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T) == typeof(TimeSpan) || typeof(T) == typeof(TimeSpan?)) {
                TimeSpan r = TimeSpan.Parse(value);
                result = (T)(object)r;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T) == typeof(Guid))
            {
                Guid r;
                Guid.TryParse(value, out r);
                result = (T)(object)r;
                validationErrorMessage = null;
                return true;
            }
            else if (typeof(T).IsEnum)
            {
                try
                {
                    result = (T)Enum.Parse(typeof(T), value);
                    validationErrorMessage = null;
                    return true;
                }
                catch (ArgumentException)
                {
                    result = default;
                    validationErrorMessage = $"El campo {FieldIdentifier.FieldName} no es válido.";
                    return false;
                }
            }
            else
            {
                throw new InvalidOperationException($"{GetType()} no soporta el tipo '{typeof(T)}'.");
            }
        }

        /// <summary>
        /// Uses the TypeCode of the boxed runtime type, so a nullable int holding 5 counts as
        /// numeric and null does not.
        /// </summary>
        private static bool IsNumericType(object o)
        {
            if (o == null) return false;

            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
