/*
 * Wraps the TinyMCE Blazor Editor with a fixed Spanish toolbar and plugin setup, passing its
 * binding, identity and state parameters through to it. Each instance owns its own configuration
 * dictionary. OnInitialized may replace the default height before the first render, and
 * BuildRenderTree then hands that same dictionary to the editor as Conf. Two-way binding runs
 * through Value, ValueChanged and ValueExpression, which the editor receives as Value,
 * ValueChanged and Field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using TinyMCE.Blazor;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOHtmlEditor : ComponentBase
    {
        [Parameter]
        public bool Disable { get; set; } = false;

        [Parameter]
        public bool ValidateOnInput { get; set; } = false;

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public bool InLine { get; set; } = false;

        [Parameter]
        public string Height { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalAttributes { get; set; }

        /// <summary>
        /// This is an instance field, so changing the height of one editor does not touch any
        /// other. Setting "valid_elements" and "extended_valid_elements" to "*[*]" tells TinyMCE to
        /// accept any element with any attribute, rather than strip markup it does not list.
        /// </summary>
        private Dictionary<string, object> editorConf = new Dictionary<string, object>()
        {
                { "language", "es" },
                { "toolbar", "undo redo | searchreplace | styleselect fontselect fontsizeselect removeformat | bold italic | alignleft aligncenter alignright alignjustify |\r\n            bullist numlist outdent indent | link image hr insertdatetime | table tabledelete | tableprops tablerowprops tablecellprops | tableinsertrowbefore tableinsertrowafter tabledeleterow | tableinsertcolbefore tableinsertcolafter tabledeletecol |\r\n            forecolor backcolor | fullscreen preview code" },
                { "plugins", "advlist autolink link image lists charmap print preview hr anchor pagebreak searchreplace code fullscreen insertdatetime nonbreaking table template paste" },
                { "statusbar", false },
                { "toolbar_mode", "floating" },
                { "menubar", false },
                { "powerpaste_word_import", "clean" },
                { "height", "400" },
                { "valid_elements", "*[*]" },
                { "extended_valid_elements", "*[*]" }
        };

        /// <summary>
        /// This runs once, before the first render, so the height is fixed when the component is
        /// created: a later change to Height does not reach editorConf. A null or empty Height
        /// keeps the default "400".
        /// </summary>
        protected override void OnInitialized()
        {
            if (!string.IsNullOrEmpty(Height))
                this.editorConf["height"] = Height;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The script path is rooted at the site, so the TinyMCE bundle must be served at
            // /js/tinymce/tinymce.min.js.
            builder.OpenComponent<Editor>(0);
            builder.AddComponentParameter(1, "ScriptSrc", "/js/tinymce/tinymce.min.js");
            builder.AddComponentParameter(2, "Conf", editorConf);
            builder.AddComponentParameter(3, "Id", Id);
            builder.AddComponentParameter(4, "Disable", Disable);
            builder.AddComponentParameter(5, "ValidateOnInput", ValidateOnInput);
            builder.AddComponentParameter(6, "Value", Value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            builder.AddComponentParameter(8, "Field", ValueExpression);
            builder.AddComponentParameter(9, "Inline", InLine);
            builder.AddMultipleAttributes(10, AdditionalAttributes);
            builder.CloseComponent();
        }
    }
}
