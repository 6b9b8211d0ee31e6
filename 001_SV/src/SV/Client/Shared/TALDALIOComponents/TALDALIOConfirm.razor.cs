/*
 * Builds the body of a confirmation dialog that closes through Radzen's DialogService, with a
 * result that depends on the mode flags. With ShowConfirmText the user must type a reply, which OK
 * returns as a string and Cancel replaces with null. With ShowConfirmCheck the user must tick an
 * agreement box and OK returns its state; with neither flag, OK returns true and Cancel false. The
 * message, text area, checkbox and buttons each sit in their own one-column row, and OK stays
 * disabled until the active mode's input is filled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents
{
    public partial class TALDALIOConfirm : ComponentBase
    {
        [Inject]
        DialogService dialogService { get; set; } = null!;
        /// <summary>
        /// Used as the text area's placeholder, not as a heading.
        /// </summary>
        [Parameter]
        public string Title { get; set; }
        /// <summary>
        /// Rendered as markup, so any HTML it contains is inserted into the dialog as-is.
        /// </summary>
        [Parameter]
        public string Text { get; set; }
        /// <summary>
        /// Character limit for the typed reply, passed to the text area as MaxLength.
        /// </summary>
        [Parameter]
        public int StringLength { get; set; }

        /// <summary>
        /// Defaults to true, so the dialog asks for text unless the caller switches it off.
        /// </summary>
        [Parameter]
        public bool ShowConfirmText { get; set; } = true;
        [Parameter]
        public bool ShowConfirmCheck { get; set; } = false;
        [Parameter]
        public string ConfirmCheckText { get; set; } = "Estoy de acuerdo";
        /// <summary>
        /// Starting state of the agreement box. The checkbox callback overwrites it, and OK returns
        /// it in checkbox mode.
        /// </summary>
        [Parameter]
        public bool IsChecked { get; set; } = false;
        [Parameter]
        public string OkText { get; set; } = "OK";
        [Parameter]
        public string CancelText { get; set; } = "Cancelar";
        [Inject]
        IStringLocalizer<App> Loc { get; set; } = null!;

        /// <summary>
        /// The typed reply, null until the user enters text. It is bound two-way to the text area
        /// and returned by OK in text mode.
        /// </summary>
        private string value;

        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// Text mode takes precedence, so with both flags set OK returns the typed string and not
        /// the checkbox state. For example, with ShowConfirmText false and ShowConfirmCheck true,
        /// the dialog closes with IsChecked.
        /// </summary>
        void Ok()
        {
            if (ShowConfirmText)
                dialogService.Close(value);
            else if (ShowConfirmCheck)
                dialogService.Close(IsChecked);
            else
                dialogService.Close(true);
        }

        /// <summary>
        /// In text mode these buttons give the caller either a non-empty string or null, because OK
        /// is disabled while the reply is empty. Other modes get false from Cancel.
        /// </summary>
        void Cancel()
        {
            if (ShowConfirmText)
                dialogService.Close(null);
            else
                dialogService.Close(false);
        }

        /// <summary>
        /// Renders four rows: message, text area, checkbox and buttons. The input rows are always
        /// emitted and shown or hidden through their Visible parameters.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2");

            builder.OpenComponent<TALDALIORow>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<TALDALIOColumn>(4);
                builder2.AddAttribute(5, "ChildContent", (RenderFragment)(builder3 =>
                {
                    // The MarkupString cast renders Text as HTML instead of escaping it.
                    builder3.AddContent(6, (MarkupString)Text);
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TALDALIORow>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<TALDALIOColumn>(10);
                builder2.AddAttribute(11, "ChildContent", (RenderFragment)(builder3 =>
                {
                    builder3.OpenComponent<RadzenTextArea>(12);
                    builder3.AddComponentParameter(13, "Name", "value");
                    // A StringLength of 0 means no limit, so no MaxLength is set on the
                    // text area.
                    builder3.AddComponentParameter(14, "MaxLength", StringLength == 0 ? null : (long?)StringLength);
                    builder3.AddComponentParameter(15, "Rows", 11);
                    builder3.AddComponentParameter(16, "Placeholder", Title);
                    builder3.AddComponentParameter(17, "Class", "w-100");
                    // Hidden rather than left out when text mode is off, so the row is still
                    // emitted.
                    builder3.AddComponentParameter(18, "Visible", ShowConfirmText);
                    builder3.AddComponentParameter(19, "Value", value);
                    // Handlers created with this component as receiver re-render the dialog after
                    // each change, so the OK button's Disabled state is recomputed.
                    builder3.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => value = newValue));
                    builder3.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => value));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TALDALIORow>(23);
            builder.AddComponentParameter(24, "Class", "mt-3");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<TALDALIOColumn>(26);
                builder2.AddAttribute(27, "ChildContent", (RenderFragment)(builder3 =>
                {
                    builder3.OpenElement(28, "div");
                    builder3.AddAttribute(29, "class", "form-check");
                    builder3.OpenComponent<RadzenCheckBox<bool>>(30);
                    builder3.AddComponentParameter(31, "Name", "ischecked");
                    builder3.AddComponentParameter(32, "Placeholder", ConfirmCheckText);
                    builder3.AddComponentParameter(33, "Visible", ShowConfirmCheck);
                    builder3.AddComponentParameter(34, "Value", IsChecked);
                    // Writes straight into the IsChecked parameter, replacing the value the caller
                    // passed in.
                    builder3.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<bool>(this, newValue => IsChecked = newValue));
                    builder3.AddComponentParameter(36, "ValueExpression", (Expression<Func<bool>>)(() => IsChecked));
                    builder3.CloseComponent();
                    builder3.OpenComponent<RadzenLabel>(38);
                    builder3.AddComponentParameter(39, "Text", ConfirmCheckText);
                    builder3.AddComponentParameter(40, "Component", "ischecked");
                    builder3.AddComponentParameter(41, "Style", "margin-left: 8px; vertical-align: middle;");
                    builder3.CloseComponent();
                    builder3.CloseElement();
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TALDALIORow>(43);
            builder.AddComponentParameter(44, "Class", "mt-3");
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<TALDALIOColumn>(46);
                builder2.AddAttribute(47, "ChildContent", (RenderFragment)(builder3 =>
                {
                    builder3.OpenComponent<RadzenButton>(48);
                    builder3.AddComponentParameter(49, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => Cancel()));
                    builder3.AddComponentParameter(50, "ButtonStyle", ButtonStyle.Light);
                    builder3.AddComponentParameter(51, "Text", CancelText);
                    builder3.AddComponentParameter(52, "Style", "width: 120px");
                    builder3.AddComponentParameter(53, "Class", "me-1");
                    builder3.CloseComponent();
                    builder3.OpenComponent<RadzenButton>(55);
                    builder3.AddComponentParameter(56, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => Ok()));
                    builder3.AddComponentParameter(57, "Text", OkText);
                    builder3.AddComponentParameter(58, "Style", "width: 120px");
                    // Text mode with a null or empty reply disables OK, as does checkbox mode with
                    // the box unticked. With neither flag set, the button is always enabled.
                    builder3.AddComponentParameter(59, "Disabled", (ShowConfirmText && string.IsNullOrEmpty(value)) || (ShowConfirmCheck && !IsChecked));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
