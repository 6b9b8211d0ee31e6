/*
 * Renders one person's full name, made of a first name and two surnames, in one of two ways chosen
 * by Mode. In read-only mode it shows a label over a bold paragraph with the three parts joined by
 * spaces. Otherwise it shows a form group with the label, three bound InputText editors and an
 * optional help line. Each editor gets its value, change callback and field expression from the
 * matching parameter triple, and a ValidationMessage is added when the expression is set. Mode
 * comes from the explicit parameter when one was given, and from the cascading FormMode otherwise.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents
{
    public class GAPFormNombreCompleto : ComponentBase
    {
        /// <summary>
        /// Stays null until a parent sets Mode. While it is null, the getter falls back to the
        /// cascaded value.
        /// </summary>
        private FormMode? _mode;

        [Parameter]
        public string Nombre { get; set; } = null!;
        [Parameter]
        public Microsoft.AspNetCore.Components.EventCallback<string> NombreChanged { get; set; }
        /// <summary>
        /// Passed both to the InputText as ValueExpression and to the ValidationMessage as For, so
        /// it decides which model field the editor and its messages are tied to. The two Apellido
        /// expressions work the same way.
        /// </summary>
        [Parameter]
        public Expression<Func<string>> NombreExpression { get; set; } = null!;

        [Parameter]
        public string Apellido1 { get; set; } = null!;
        [Parameter]
        public Microsoft.AspNetCore.Components.EventCallback<string> Apellido1Changed { get; set; }
        [Parameter]
        public Expression<Func<string>> Apellido1Expression { get; set; } = null!;

        [Parameter]
        public string Apellido2 { get; set; } = null!;
        [Parameter]
        public Microsoft.AspNetCore.Components.EventCallback<string> Apellido2Changed { get; set; }
        [Parameter]
        public Expression<Func<string>> Apellido2Expression { get; set; } = null!;

        /// <summary>
        /// Read only when no explicit Mode was supplied. If no ancestor cascades a FormMode, it
        /// holds the enum's default value.
        /// </summary>
        [CascadingParameter]
        private FormMode CascadeMode { get; set; }

        /// <summary>
        /// Id of the help element, built by appending "Help" to Id. For example, Id "nombre" gives
        /// "nombreHelp".
        /// </summary>
        private string _IdHelp => Id + "Help";

        /// <summary>
        /// Mensaje de ayuda del editor
        /// </summary>
        [Parameter]
        public string Help { get; set; } = null!;

        /// <summary>
        /// Id del control
        /// </summary>
        [Parameter]
        public string Id { get; set; } = null!;
        /// <summary>
        /// Etiqueta del editor
        /// </summary>
        [Parameter]
        public string Label { get; set; } = null!;

        /// <summary>
        /// Obliga a mostrar un simbolo de obligatorio
        /// </summary>
        [Parameter]
        public bool Required { get; set; } = false!;

        /// <summary>
        /// An explicit value always wins over the cascaded one. Once set, the backing field is
        /// never reset to null, so the cascaded value is not consulted again.
        /// </summary>
        [Parameter]
        public FormMode Mode
        {
            get
            {
                if (!_mode.HasValue)
                {
                    return CascadeMode;
                }
                return _mode.Value;
            }
            set
            {
                _mode = value;
            }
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
                builder.OpenElement(5, "p");
                builder.AddAttribute(6, "class", "font-weight-bold");
                // Empty or null parts become empty text in the interpolation. For example, "Ana",
                // "Ruiz" and null render as "Ana Ruiz " with a trailing space.
                builder.AddContent(7, FormatValueAsString(Nombre, Apellido1, Apellido2));
                // The trailing non-breaking space keeps the paragraph from collapsing to zero
                // height when all three parts are empty.
                builder.AddContent(8, " \u00A0");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "form-group");
                // Clicks inside the editing group do not bubble up to handlers on ancestor
                // elements.
                builder.AddEventStopPropagationAttribute(11, "onclick", true);
                builder.AddContent(12, CreateLabel());
                // Each editor claims eight sequence numbers from its start value (14–21, 22–29,
                // 30–37), so the blocks never overlap and the help text can start at 38.
                AddInput(builder, 14, Nombre, NombreChanged, NombreExpression);
                AddInput(builder, 22, Apellido1, Apellido1Changed, Apellido1Expression);
                AddInput(builder, 30, Apellido2, Apellido2Changed, Apellido2Expression);
                // The help line is added only when Help contains non-whitespace text.
                if (!string.IsNullOrWhiteSpace(Help))
                {
                    builder.OpenElement(38, "small");
                    builder.AddAttribute(39, "id", _IdHelp);
                    builder.AddAttribute(40, "class", "form-text text-muted");
                    builder.AddContent(41, Help);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Emits one InputText followed by its optional ValidationMessage, using offsets 0 to 7
        /// from the given sequence. Callers must space their start values at least eight apart.
        /// </summary>
        private void AddInput(RenderTreeBuilder builder, int sequence, string value, EventCallback<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<InputText>(sequence);
            builder.AddComponentParameter(sequence + 1, "class", "form-control mb-2");
            builder.AddComponentParameter(sequence + 2, "Value", value);
            builder.AddComponentParameter(sequence + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(sequence + 4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            // With a null expression the editor is still rendered but gets no validation message.
            if (Mode != FormMode.ReadOnly && valueExpression != null)
            {
                builder.OpenComponent<ValidationMessage<string>>(sequence + 5);
                builder.AddComponentParameter(sequence + 6, "For", valueExpression);
                builder.AddAttribute(sequence + 7, "class", "invalid-feedback");
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Returns a fragment that renders nothing when Label is null or empty. Otherwise it
        /// renders the label inside a div.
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
                // When Required is true, a red asterisk follows the label text.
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
        /// Joins the three parts with single spaces and does no trimming.
        /// </summary>
        protected string FormatValueAsString(string nombre, string apellido1, string apellido2) => $"{nombre} {apellido1} {apellido2}";
    }
}
