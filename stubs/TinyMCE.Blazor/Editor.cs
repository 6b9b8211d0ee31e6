// Stand-in for the TinyMCE.Blazor package (not served by the registry here): the Editor component
// with only the parameters the client sets. It edits the bound HTML as text in a textarea.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TinyMCE.Blazor;

public class Editor : ComponentBase
{
    [CascadingParameter] private EditContext? EditContext { get; set; }
    /// <summary>
    /// ScriptSrc and Inline are ignored and only the "height" entry of Conf is read, whereas the
    /// TinyMCE package loads its script from ScriptSrc and hands Conf to the editor it starts.
    /// </summary>
    [Parameter] public string? ScriptSrc { get; set; }
    [Parameter] public Dictionary<string, object>? Conf { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public bool Disable { get; set; }
    [Parameter] public bool ValidateOnInput { get; set; }
    [Parameter] public bool Inline { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? Field { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    private async Task OnChange(ChangeEventArgs e)
    {
        Value = e.Value?.ToString();
        await ValueChanged.InvokeAsync(Value);
        if (Field != null)
            EditContext?.NotifyFieldChanged(FieldIdentifier.Create(Field));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "textarea");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "class", "form-control");
        if (Conf != null && Conf.TryGetValue("height", out var height))
            builder.AddAttribute(4, "style", $"height:{height}px");
        builder.AddAttribute(5, "disabled", Disable);
        builder.AddAttribute(6, "value", Value);
        builder.AddAttribute(7, ValidateOnInput ? "oninput" : "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.CloseElement();
    }
}
