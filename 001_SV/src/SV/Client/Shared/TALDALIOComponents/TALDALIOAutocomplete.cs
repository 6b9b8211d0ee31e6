using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Search box for picking one item from a list the caller loads as the user types (LoadData with
/// the typed filter fills Data). The chosen item is bound both as Value and as SelectedItem and
/// passed to Change. Template or ChildContent is drawn under the box with the chosen item (null
/// while none), to show details of the selection.
/// </summary>
public class TALDALIOAutocomplete<TItem> : ComponentBase
{
    [Parameter] public string Label { get; set; }
    [Parameter] public IEnumerable<TItem> Data { get; set; }
    [Parameter] public EventCallback<LoadDataArgs> LoadData { get; set; }
    [Parameter] public string TextProperty { get; set; }
    [Parameter] public bool IsLoading { get; set; }
    [Parameter] public bool Disabled { get; set; }
    /// <summary>Milliseconds to wait after the last key before LoadData runs.</summary>
    [Parameter] public int Debounce { get; set; } = 500;
    /// <summary>CSS colour for the box's border.</summary>
    [Parameter] public string Accent { get; set; }

    [Parameter] public TItem Value { get; set; }
    [Parameter] public EventCallback<TItem> ValueChanged { get; set; }
    [Parameter] public TItem SelectedItem { get; set; }
    [Parameter] public EventCallback<TItem> SelectedItemChanged { get; set; }
    /// <summary>Raised last, with the chosen item as object.</summary>
    [Parameter] public EventCallback<object> Change { get; set; }

    [Parameter] public RenderFragment<TItem> Template { get; set; }
    [Parameter] public RenderFragment<TItem> ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> Attributes { get; set; }

    /// <summary>The chosen item, whichever of the two bindings the caller uses.</summary>
    private TItem Current => Value != null ? Value : SelectedItem;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.AddMultipleAttributes(2, Attributes);
        TALDALIOFieldLabel.Build(builder, null, Label, null, null, false);
        builder.OpenComponent<RadzenDropDown<TItem>>(3);
        builder.AddComponentParameter(4, "Data", Data);
        builder.AddComponentParameter(5, "TextProperty", TextProperty);
        builder.AddComponentParameter(6, "LoadData", LoadData);
        builder.AddComponentParameter(7, "AllowFiltering", true);
        builder.AddComponentParameter(8, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
        builder.AddComponentParameter(9, "FilterDelay", Debounce);
        builder.AddComponentParameter(10, "AllowClear", true);
        builder.AddComponentParameter(11, "Disabled", Disabled);
        builder.AddComponentParameter(12, "Value", Current);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<TItem>(this, OnSelected));
        builder.AddAttribute(14, "class", "w-100");
        if (!string.IsNullOrEmpty(Accent)) builder.AddAttribute(15, "style", "border-color: " + Accent);
        builder.CloseComponent();
        if (IsLoading)
        {
            builder.OpenComponent<LoadingComponent>(16);
            builder.CloseComponent();
        }
        RenderFragment<TItem> details = Template ?? ChildContent;
        if (details != null)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mt-2");
            builder.AddContent(19, details(Current));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task OnSelected(TItem item)
    {
        Value = item;
        SelectedItem = item;
        await ValueChanged.InvokeAsync(item);
        await SelectedItemChanged.InvokeAsync(item);
        await Change.InvokeAsync(item);
    }
}
