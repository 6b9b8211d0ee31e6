/*
 * Edits an identity document, a type plus a number, as a single form value, or shows it as
 * formatted text in ReadOnly mode. The mode comes from the cascading FormMode unless the Mode
 * parameter is set, which overrides it. In edit mode a select for the type and a text box for the
 * number write straight into the bound DocumentoDTO. Each change then raises ValueChanged with
 * that same object and notifies the cascaded EditContext under the field named by ValueExpression.
 * OnInitialized builds that field identifier, so it must run before any change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents;

public class GAPFormDocumentoIdentidad : ComponentBase
{
    /// <summary>
    /// Null until Mode is assigned; it then holds the override.
    /// </summary>
    private FormMode? _mode;
    /// <summary>
    /// Identifies the whole DocumentoDTO rather than its inner properties, and change notifications
    /// use it.
    /// </summary>
    private FieldIdentifier _fieldIdentifier;



    [CascadingParameter]
    private Microsoft.AspNetCore.Components.Forms.EditContext CascadedEditContext { get; set; }


    [Parameter]
    public DocumentoDTO Value { get; set; }

    [Parameter]
    public EventCallback<DocumentoDTO> ValueChanged { get; set; }

    /// <summary>
    /// Read once in OnInitialized to build _fieldIdentifier.
    /// </summary>
    [Parameter]
    public Expression<Func<DocumentoDTO>> ValueExpression { get; set; }

    /// <summary>
    /// El formato para mostrar el valor en modo lectura. {0}=Id tipo de documento {1}=Tipo {2}=Número
    /// </summary>
    [Parameter]
    public string ValueFormatString { get; set; } = "{1}: {2}";


    [CascadingParameter]
    private FormMode CascadeMode { get; set; }


    /// <summary>
    /// Example: Id "doc" gives "docHelp" for the help text element.
    /// </summary>
    private string _IdHelp => Id + "Help";

    // Indica las ayudas del componente
    [Parameter]
    public string Help { get; set; }

    // Identificador del componente HTML
    [Parameter]
    public string Id { get; set; }

    // Etiqueta del componente
    [Parameter]
    public string Label { get; set; }

    // Indica si el campo es obligatorio
    [Parameter]
    public bool Required { get; set; }


    /// <summary>
    /// Options for the type select; when null, the select renders with no options.
    /// </summary>
    [Parameter]
    public List<TipoDocumentoDTO> TiposDocumento { get; set; }

    /// <summary>
    /// En parámetro opcioonal que sustituye el modo del formulario,
    /// normalmente porque tiene que mostrar un modo de lectura dentro 
    /// de un formulario que no esta en modo lectura
    /// </summary>
    [Parameter]
    public FormMode Mode
    {
        // Falls back to the cascaded mode until an override is set.
        get => _mode ?? CascadeMode;
        set => _mode = value;
    }


    protected override void OnInitialized()
    {
        // Built once, so a later change to ValueExpression is not reflected in notifications.
        _fieldIdentifier = FieldIdentifier.Create(ValueExpression);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Mode == FormMode.ReadOnly)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.OpenElement(2, "div");
            builder.AddContent(3, Label);
            builder.CloseElement();
            builder.AddMarkupContent(4, "        \r\n        ");
            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "font-weight-bold");
            // Value must not be null here, because FormatValueAsString reads its properties.
            builder.AddContent(7, FormatValueAsString(Value));
            // Appends a non-breaking space so the paragraph has content even when the formatted
            // text is empty.
            builder.AddContent(8, " \u00A0");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-group");
            // Keeps clicks inside the group from bubbling up to onclick handlers on parent
            // elements.
            builder.AddEventStopPropagationAttribute(11, "onclick", true);
            builder.AddContent(12, CreateLabel());
            builder.AddMarkupContent(13, "\r\n        ");

            builder.OpenComponent<InputSelect<string>>(14);
            builder.AddComponentParameter(15, "class", "form-control mb-2");
            builder.AddComponentParameter(16, "id", Id);
            // The select shows the inner IdTipoDocumento, and updates go through
            // OnTipoDocumentoChanged rather than a direct two-way binding.
            builder.AddComponentParameter(17, "Value", Value.IdTipoDocumento);
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, OnTipoDocumentoChanged));
            // Lets InputSelect locate its field in the EditContext for validation styling, keyed
            // on Value.IdTipoDocumento.
            builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => Value.IdTipoDocumento));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(optionsBuilder =>
            {
                if (TiposDocumento != null)
                {
                    foreach (TipoDocumentoDTO d in TiposDocumento)
                    {
                        optionsBuilder.OpenElement(21, "option");
                        // The option value, tipo_documento, is what the select writes into
                        // IdTipoDocumento; the visible text shows id_tipo_documento in
                        // parentheses, followed by the description.
                        optionsBuilder.AddAttribute(22, "value", d.tipo_documento);
                        optionsBuilder.AddContent(23, "(" + d.id_tipo_documento + ") " + d.des_tipo_documento);
                        optionsBuilder.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\r\n        ");

            builder.OpenComponent<InputText>(25);
            builder.AddComponentParameter(26, "class", "form-control mb-2");
            // The number box follows the same pattern as the select, keyed on NumeroDocumento.
            builder.AddComponentParameter(27, "Value", Value.NumeroDocumento);
            builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, OnNumeroDocumentoChanged));
            builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => Value.NumeroDocumento));
            builder.CloseComponent();

            // Help text appears only when it has non-whitespace content.
            if (!string.IsNullOrWhiteSpace(Help))
            {
                builder.OpenElement(30, "small");
                builder.AddAttribute(31, "id", _IdHelp);
                builder.AddAttribute(32, "class", "form-text text-muted");
                builder.AddContent(33, Help);
                builder.CloseElement();
            }

            if (Mode != FormMode.ReadOnly)
            {
                // Messages are keyed by the inner property expressions, so validators must report
                // errors on NumeroDocumento and IdTipoDocumento for them to appear here.
                builder.OpenComponent<ValidationMessage<string>>(34);
                builder.AddComponentParameter(35, "For", (Expression<Func<string>>)(() => Value.NumeroDocumento));
                builder.AddAttribute(36, "class", "invalid-feedback");
                builder.CloseComponent();
            }

            if (Mode != FormMode.ReadOnly)
            {
                builder.OpenComponent<ValidationMessage<string>>(37);
                builder.AddComponentParameter(38, "For", (Expression<Func<string>>)(() => Value.IdTipoDocumento));
                builder.AddAttribute(39, "class", "invalid-feedback");
                builder.CloseComponent();
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Renders nothing when Label is empty; Required adds a red asterisk after the label text.
    /// </summary>
    public RenderFragment CreateLabel() => builder =>
        {
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(0, "div");
                builder.OpenElement(1, "label");
                builder.AddAttribute(2, "for", Id);
                builder.AddAttribute(3, "class", "form-control-label");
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
    /// Example: with the default "{1}: {2}", TipoDocumento "DNI" and NumeroDocumento "12345678"
    /// give "DNI: 12345678".
    /// </summary>
    protected string FormatValueAsString(DocumentoDTO value)
        => string.Format(ValueFormatString, value.IdTipoDocumento, value.TipoDocumento, value.NumeroDocumento);


    /// <summary>
    /// Mutates Value in place, so the parent's object already holds the new number when
    /// ValueChanged fires; an unchanged input does nothing.
    /// </summary>
    protected async Task OnNumeroDocumentoChanged(string numero)
    {
        if (numero != Value.NumeroDocumento)
        {
            Value.NumeroDocumento = numero;
            await ValueChanged.InvokeAsync(Value);
            if (CascadedEditContext != null)
            {
                // Notifies the whole-document field rather than NumeroDocumento, which triggers
                // OnFieldChanged listeners such as the form buttons' validity check.
                CascadedEditContext.NotifyFieldChanged(_fieldIdentifier);
            }
        }
    }

    /// <summary>
    /// Same flow as the number handler, applied to the document type chosen in the select.
    /// </summary>
    protected async Task OnTipoDocumentoChanged(string tipo)
    {
        if (tipo != Value.IdTipoDocumento)
        {
            Value.IdTipoDocumento = tipo;
            await ValueChanged.InvokeAsync(Value);
            if (CascadedEditContext != null)
            {
                CascadedEditContext.NotifyFieldChanged(_fieldIdentifier);
            }
        }
    }
}
