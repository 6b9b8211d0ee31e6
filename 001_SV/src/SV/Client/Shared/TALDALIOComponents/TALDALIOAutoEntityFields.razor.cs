/*
 * Builds a view of any model type by reflecting over its properties. Only properties that carry a
 * DisplayAttribute are shown, in their Display order, and each becomes one child component
 * labelled with the property name. A property without a DataTypeAttribute is shown as plain text
 * through TALDALIOField<string>. A property with one gets a TALDALIOFormField whose value type
 * follows the data type, and it is wired so that edits are written straight back into the same
 * model instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TALDALIO.GAP.Client.Helpers;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOAutoEntityFields<TItem> : ComponentBase
    {
        [Parameter]
        public TItem Model { get; set; } = default!;

        [Parameter]
        public EventCallback<TItem> ModelChanged { get; set; }

        [CascadingParameter]
        public FormMode Mode { get; set; } = FormMode.Edit;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The whole tree comes from CreateComponent, so a null Model renders nothing.
            __builder.AddContent(0, CreateComponent(Model));
        }

        /// <summary>
        /// Returns a fragment that captures context; every setter and value expression built below
        /// acts on that captured instance.
        /// </summary>
        public RenderFragment CreateComponent(TItem context) =>
            builder =>
            {
                if (context != null)
                {
                    PropertyInfo[] properties = typeof(TItem).GetProperties();
                    // Properties without a DisplayAttribute are dropped here and never rendered.
                    properties = properties.Where(p => p.GetCustomAttributes<DisplayAttribute>(false).Count() > 0).ToArray();
                    // GetOrder returns null when Order is not set, and OrderBy sorts null keys
                    // ahead of any number; the sort is stable, so ties keep the order
                    // GetProperties returned. Example: A with no Order, B with Order 2 and C with
                    // Order 1 render as A, C, B.
                    properties = properties.OrderBy(p => p.GetCustomAttributes<DisplayAttribute>(false).First().GetOrder())?.ToArray();

                    foreach (PropertyInfo property in properties)
                    {
                        Type propertyType = property.GetType();

                        // Without a DataTypeAttribute the property is only displayed;
                        // interpolation turns the value into a string, so null shows as empty
                        // text.
                        if (property.GetCustomAttributes(typeof(DataTypeAttribute), false).Length == 0)
                        {
                            PropertyInfo propInfoValue = typeof(TItem).GetProperty(property.Name);
                            builder.OpenComponent(0, typeof(TALDALIOField<string>));
                            builder.AddAttribute(1, "Label", property.Name);
                            object? propValue = propInfoValue.GetValue(context);
                            builder.AddAttribute(1, "Value", $"{propValue}");
                            builder.CloseComponent();
                        }
                        else
                        {
                            DataTypeAttribute dataTypeAttribute = (DataTypeAttribute)property.GetCustomAttributes(typeof(DataTypeAttribute), false).First();
                            PropertyInfo propInfoValue = typeof(TItem).GetProperty(property.Name);

                            // The model is wrapped as a constant so each ValueExpression below is
                            // a parameterless lambda reading this property from this instance,
                            // like () => model.Price.
                            ConstantExpression objCnst = Expression.Constant(context, typeof(TItem));
                            MemberExpression mbrPrpt = Expression.Property(objCnst, property.Name);
                            // Each case opens a TALDALIOFormField whose type argument must match
                            // the property's declared type, because the current value is cast to
                            // that type when the callback is built; Label, Value and
                            // CloseComponent are added after the switch.
                            switch (dataTypeAttribute.DataType)
                            {
                                case DataType.PhoneNumber:
                                case DataType.Text:
                                case DataType.Html:
                                case DataType.MultilineText:
                                case DataType.EmailAddress:
                                    builder.OpenComponent(0, typeof(SV.Client.Shared.TALDALIOComponents.TALDALIOFormField<string>));
                                    builder.AddAttribute(2, "Id", "input_" + property.Name);
                                    // CreateInferred builds a callback that sets the property by
                                    // reflection and uses the current value only to infer the
                                    // type; wrapping it with Create and this as receiver lets this
                                    // component re-render after each edit.
                                    builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, EventCallback.Factory.CreateInferred<string>(this, __value => propInfoValue.SetValue(context, __value), (string)propInfoValue.GetValue(context))));
                                    builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<string>>(mbrPrpt));
                                    break;

                                case DataType.Date:
                                    builder.OpenComponent(0, typeof(TALDALIOFormField<DateTime>));
                                    builder.AddAttribute(2, "Id", "input_" + property.Name);
                                    builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, EventCallback.Factory.CreateInferred<DateTime>(this, __value => propInfoValue.SetValue(context, __value), (DateTime)propInfoValue.GetValue(context))));
                                    builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<DateTime>>(mbrPrpt));
                                    break;

                                case DataType.Duration:
                                    builder.OpenComponent(0, typeof(TALDALIOFormField<int?>));
                                    builder.AddAttribute(2, "Id", "input_" + property.Name);
                                    builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int?>(this, EventCallback.Factory.CreateInferred<int?>(this, __value => propInfoValue.SetValue(context, __value), (int?)propInfoValue.GetValue(context))));
                                    builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<int?>>(mbrPrpt));
                                    break;

                                // Example: a decimal? Price holding 9.5 with DataType.Currency
                                // yields TALDALIOFormField<decimal?> with Id input_Price, Label
                                // Price and Value 9.5.
                                case DataType.Currency:
                                    builder.OpenComponent(0, typeof(TALDALIOFormField<decimal?>));
                                    builder.AddAttribute(2, "Id", "input_" + property.Name);
                                    builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, EventCallback.Factory.CreateInferred<decimal?>(this, __value => propInfoValue.SetValue(context, __value), (decimal?)propInfoValue.GetValue(context))));
                                    builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<decimal?>>(mbrPrpt));
                                    break;

                                // Only the custom type "Boolean" opens a component; any other
                                // custom string opens none and the property is skipped.
                                case DataType.Custom:
                                    if (dataTypeAttribute.CustomDataType == "Boolean")
                                    {
                                        builder.OpenComponent(0, typeof(SV.Client.Shared.TALDALIOComponents.TALDALIOFormField<bool>));
                                        builder.AddAttribute(2, "Id", "input_" + property.Name);
                                        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, EventCallback.Factory.CreateInferred<bool>(this, __value => propInfoValue.SetValue(context, __value), (bool)propInfoValue.GetValue(context))));
                                        builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<bool>>(mbrPrpt));
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                    break;

                                // continue skips the Label, Value and CloseComponent calls below,
                                // which must not run because no component was opened for this
                                // property.
                                default:
                                    continue;
                            }

                            // These attributes must come after those added inside the switch and
                            // before CloseComponent; here the raw value is passed, not the string
                            // used in the display-only branch.
                            builder.AddAttribute(1, "Label", property.Name);
                            object? valueudio = propInfoValue.GetValue(context);
                            builder.AddAttribute(1, "Value", valueudio);
                            builder.CloseComponent();
                        }
                    }
                }
            };
    }
}
