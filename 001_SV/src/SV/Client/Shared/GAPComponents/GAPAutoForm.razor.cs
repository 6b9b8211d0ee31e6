using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents;

public partial class GAPAutoForm<TItem> : ComponentBase
{
	/// <summary>
	/// Construye el formulario con los elementos generados a partir del modelo
	/// </summary>
	/// <param name="__builder"></param>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		// Every attribute is passed straight through to GAPForm, so this component only adds the
		// generated fields on top of it.
		__builder.OpenComponent<GAPForm<TItem>>(0);
		__builder.AddAttribute(1, "Model", Model);
		__builder.AddAttribute(2, "OnValidSubmitClick", EventCallback.Factory.Create<TItem>(this, OnValidSubmitClick));
		__builder.AddAttribute(3, "OnDeleteClick", EventCallback.Factory.Create<TItem>(this, OnDeleteClick));
		__builder.AddAttribute(4, "OnCancelClick", EventCallback.Factory.Create(this, OnCancelClick));
		__builder.AddAttribute(5, "Mode", Mode);
		__builder.AddAttribute(6, "ModeChanged", EventCallback.Factory.Create<FormMode>(this, ModeChanged));
		__builder.AddAttribute(7, "ButtonsPosition", ButtonsPosition);
		__builder.AddAttribute(8, "ShowEditButton", ShowEditButton);
		__builder.AddAttribute(9, "ShowCancelButton", ShowCancelButton);
		__builder.AddAttribute(10, "ShowDeleteButton", ShowDeleteButton);
		__builder.AddAttribute(11, "ShowSaveButton", ShowSaveButton);
		__builder.AddAttribute(12, "CancelButtonText", CancelButtonText);
		__builder.AddAttribute(13, "DeleteButtonText", DeleteButtonText);
		__builder.AddAttribute(14, "SaveButtonText", SaveButtonText);
		// The child content receives the item being edited, and the generated fields always render
		// before any content the caller supplies.
		__builder.AddAttribute(15, "ChildContent", (RenderFragment<TItem>)(context => __builder2 =>
		{
			__builder2.AddContent(16, CreateComponent(context));
			// Caller content renders only when both it and Model are set, so the extra buttons
			// never receive a null item.
			if (ChildContent != null && Model != null)
				__builder2.AddContent(17, ChildContent(context));
		}));
		__builder.CloseComponent();
	}

	/// <summary>
	/// Cambio del valor de Mode
	/// </summary>
	[Parameter]
	public EventCallback<FormMode> ModeChanged { get; set; }

	/// <summary>
	/// Notificaciones
	/// </summary>
	[Inject]
	private NotificationService notificationService { get; set; }

	/// <summary>
	/// Dialogo
	/// </summary>
	[Inject]
	private DialogService dialogService { get; set; }

	/// <summary>Objeto</summary>
	[Parameter]
	public TItem Model { get; set; }

	/// <summary>
	/// Indica el modo de operación del formulario
	/// </summary>
	[Parameter]
	public FormMode Mode { get; set; } = FormMode.Edit;

	/// <summary>Botones externos</summary>
	[Parameter]
	public RenderFragment<TItem> ChildContent { get; set; }

	/// <summary>Callback when form Save button clicked</summary>
	[Parameter]
	public EventCallback<TItem> OnValidSubmitClick { get; set; }

	/// <summary>Callback when form Delete button clicked</summary>
	[Parameter]
	public EventCallback<TItem> OnDeleteClick { get; set; }

	/// <summary>Callback when form Cancel button clicked</summary>
	[Parameter]
	public EventCallback OnCancelClick { get; set; }

	/// <summary>
	/// Valores del botón de guardar
	/// </summary>
	[Parameter]
	public bool ShowSaveButton { get; set; } = true;

	/// <summary>
	/// Valores del botón de cancelar
	/// </summary>
	[Parameter]
	public bool ShowCancelButton { get; set; } = true;

	/// <summary>
	/// Valores de botón de borrar
	/// </summary>
	[Parameter]
	public bool ShowDeleteButton { get => _showSaveButton && Mode != FormMode.Insert; set => _showSaveButton = value; }

	/// <summary>
	/// Valores de botón de editar
	/// </summary>
	[Parameter]
	public bool ShowEditButton { get; set; } = false;


	/// <summary>
	/// Valores de botón de borrar
	/// </summary>
	private bool _showSaveButton = true;


	/// <summary>
	/// Posicion de los botones en el formulario
	/// </summary>
	[Parameter]
	public FormPosition ButtonsPosition { get; set; } = FormPosition.Both;

	/// <summary>
	/// texto del boton de guardar
	/// </summary>
	[Parameter]
	public string SaveButtonText { get; set; }

	/// <summary>
	/// texto del boton de cancelar
	/// </summary>
	[Parameter]
	public string CancelButtonText { get; set; }

	/// <summary>
	/// texto del boton de borrar
	/// </summary>
	[Parameter]
	public string DeleteButtonText { get; set; }

	/// <summary>
	/// Genera los elementos del formulario a partir de los atributos de las propiedades del modelo
	/// </summary>
	/// <param name="context">Objeto que se edita</param>
	public RenderFragment CreateComponent(TItem context) => builder =>
	{
		// Obtenemos las propiedades visibles
		var visibleProps = typeof(TItem).GetProperties().Where(p => p.GetCustomAttributes<DisplayAttribute>(false).Count() > 0).ToArray();

		// Las ordenamos según el orden indicado en Display
		visibleProps = visibleProps.OrderBy(p => p.GetCustomAttributes<DisplayAttribute>(false).First().GetOrder()).ToArray();

		// Properties with Display but without DataType are skipped here and get no field.
		foreach (var p in visibleProps)
		{
			// The Display attribute sets a property's position in the form, and its DataType
			// attribute picks which editor is rendered.
			if (p.GetCustomAttributes(typeof(DataTypeAttribute), false).Length > 0)
			{
				var objDataType = (DataTypeAttribute)p.GetCustomAttributes(typeof(DataTypeAttribute), false).First();
				var objDisplay = (DisplayAttribute)p.GetCustomAttributes(typeof(DisplayAttribute), false).First();

				// The setter delegates below capture this PropertyInfo together with context, so
				// edits write straight into the model instance.
				var propInfoValue = typeof(TItem).GetProperty(p.Name);
				// ValueExpression needs an expression of the form "() => context.Prop"; the
				// constant node stands in for the captured model.
				var ctx = Expression.Constant(context, typeof(TItem));
				var field = Expression.Property(ctx, p.Name);

				switch (objDataType.DataType)
				{
					// Text-like data types share a single string editor, so the property must be a
					// string or the lambda cannot be built.
					case DataType.PhoneNumber:
					case DataType.Text:
					case DataType.Html:
					case DataType.MultilineText:
					case DataType.EmailAddress:
						builder.OpenComponent<GAPFormElement<string>>(0);
						builder.AddAttribute(2, "Id", "input_" + p.Name);
						builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => propInfoValue.SetValue(context, __value)));
						// Expression.Lambda throws if the property's type is not exactly string;
						// the same exact-type rule applies to every case below.
						builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<string>>(field));
						break;
					case DataType.Date:
						// DataType.Date needs a non-nullable DateTime property, since a DateTime?
						// property fails the lambda.
						builder.OpenComponent<GAPFormElement<DateTime>>(0);
						builder.AddAttribute(2, "Id", "input_" + p.Name);
						builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => propInfoValue.SetValue(context, __value)));
						builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<DateTime>>(field));
						break;
					case DataType.Duration:
						// A Duration is edited as an int, so the property must be int rather than
						// TimeSpan.
						builder.OpenComponent<GAPFormElement<int>>(0);
						builder.AddAttribute(2, "Id", "input_" + p.Name);
						builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => propInfoValue.SetValue(context, __value)));
						builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<int>>(field));
						break;
					case DataType.Currency:
						// Currency uses decimal?, so only nullable decimal properties work here.
						builder.OpenComponent<GAPFormElement<decimal?>>(0);
						builder.AddAttribute(2, "Id", "input_" + p.Name);
						builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, __value => propInfoValue.SetValue(context, __value)));
						builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<decimal?>>(field));
						break;
					// A Custom type renders only when CustomDataType is "Boolean", and then needs
					// a bool property.
					case DataType.Custom:
						// Tratamiento de boolean
						if (objDataType.CustomDataType == nameof(Boolean))
						{
							// The check matches the exact text "Boolean", so "bool" or "boolean"
							// render nothing.
							builder.OpenComponent<GAPFormElement<bool>>(0);
							builder.AddAttribute(2, "Id", "input_" + p.Name);
							builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => propInfoValue.SetValue(context, __value)));
							builder.AddAttribute(4, "ValueExpression", Expression.Lambda<Func<bool>>(field));
						}
						else
							continue;
						break;
					default:
						continue;
				}
				// obtenemos el valor actual de la propiedad
				object value = propInfoValue.GetValue(context);

				// de esta forma cambiamos su valor cuando el formualrio cambia
				builder.AddAttribute(1, "Value", value);

				// cerramos el componente
				builder.CloseComponent();
			}
		}
	};
}
