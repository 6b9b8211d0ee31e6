/*
 * Wraps the TinyMCE Blazor Editor component and passes it a fixed configuration, loaded from a
 * local script path, together with the caller's value binding, field expression, Disable,
 * ValidateOnInput, Inline and any unmatched attributes. OnInitialized prepares the state that
 * every later render reuses. It replaces the configured height with Height when one is given, and
 * it makes the element id unique by appending a new GUID.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TinyMCE.Blazor;

namespace SV.Client.Shared.GAPComponents
{
    public class GAPHtmlEditor : ComponentBase
    {
        [Parameter]
        public string Text { get; set; } = null!;

        [Parameter]
        public string Value { get; set; } = null!;

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }
        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; } = null!;

        [Parameter]
        public bool Disable { get; set; } = false!;

        [Parameter]
        public bool ValidateOnInput { get; set; } = false!;

        [Parameter]
        public string Id { get; set; } = null!;

        [Parameter]
        public string Height { get; set; } = null!;

        [Parameter]
        public bool InLine { get; set; } = false;

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalAttributes { get; set; } = null!;

        /// <summary>
        /// Each component instance gets its own dictionary, so a height change in one editor does
        /// not affect another. The height defaults to the string "400".
        /// </summary>
        Dictionary<string, object> editorConf = new Dictionary<string, object>
            {
                { "language", "es" },
                { "toolbar", @"undo redo | searchreplace | styleselect fontselect fontsizeselect | bold italic | alignleft aligncenter alignright alignjustify |
            bullist numlist outdent indent | link image hr insertdatetime |
            forecolor backcolor | fullscreen preview code" },
                { "plugins", "advlist autolink link image lists charmap print preview hr anchor pagebreak searchreplace code fullscreen insertdatetime nonbreaking table template paste" },
                { "statusbar", false },
                { "toolbar_mode", "floating" },
                { "menubar", false },
                { "powerpaste_word_import", "clean" },
                {"content_css","/css/app.css,/css/bootstrap/bootstrap.app.css"},
                {"height","400"}
            };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Editor>(0);
            builder.AddComponentParameter(1, "ScriptSrc", "/js/tinymce/tinymce.min.js");
            // The same dictionary instance is passed on every render. The height override from
            // initialization therefore appears on every render.
            builder.AddComponentParameter(2, "Conf", editorConf);
            builder.AddComponentParameter(3, "Id", Id);
            builder.AddComponentParameter(4, "Disable", Disable);
            builder.AddComponentParameter(5, "ValidateOnInput", ValidateOnInput);
            builder.AddComponentParameter(6, "Value", Value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            // The value expression is passed to the editor's Field parameter, which is how the
            // editor's value is tied to a model field.
            builder.AddComponentParameter(8, "Field", ValueExpression);
            builder.AddComponentParameter(9, "Inline", InLine);
            // Attributes the caller sets that match no declared parameter are forwarded unchanged
            // to the editor.
            builder.AddMultipleAttributes(10, AdditionalAttributes);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Height is copied into the configuration only here, once per component instance.
            if (!string.IsNullOrEmpty(Height))
                editorConf["height"] = Height;
            // For example, Id "desc" becomes "desc_" followed by a new GUID, and an empty Id
            // becomes the GUID alone, so two editors given the same Id still get distinct element
            // ids.
            Id = string.IsNullOrEmpty(Id) ? Guid.NewGuid().ToString() : Id + "_" + Guid.NewGuid().ToString();
        }
    }
}
