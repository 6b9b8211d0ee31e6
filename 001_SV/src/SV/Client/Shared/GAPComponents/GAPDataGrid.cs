/*
 * Renders a heading, a toolbar and a Radzen grid in that order by writing frames directly onto the
 * RenderTreeBuilder, passing the grid settings straight through as component parameters. Every
 * frame has a fixed sequence number so Blazor can match frames between renders. AddButton takes
 * six consecutive numbers starting from the one it is given, which is why the New button starts at
 * 5, Refresh at 11 and the grid at 17.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared.GAPComponents;

/// <summary>
/// Data grid with a title and, above it, New and Refresh buttons that appear only when their
/// callbacks are wired. Filtering, sorting and paging are on; clicking a row raises RowSelect.
/// While Data is null the grid shows as loading.
/// </summary>
public class GAPDataGrid<TItem> : ComponentBase
{
    [Parameter] public string Title { get; set; }
    /// <summary>Heading size of the title, as RadzenHeading takes it ("H1" to "H6").</summary>
    [Parameter] public string TitleSize { get; set; } = "H2";
    [Parameter] public IEnumerable<TItem> Data { get; set; }
    [Parameter] public FilterMode FilterMode { get; set; } = FilterMode.Simple;
    [Parameter] public EventCallback<TItem> RowSelect { get; set; }
    [Parameter] public EventCallback OnNewClick { get; set; }
    [Parameter] public EventCallback OnRefreshClick { get; set; }
    [Parameter] public RenderFragment EmptyTemplate { get; set; }
    [Parameter] public RenderFragment Columns { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty Title draws no heading at all, and sequence numbers 0–2 are then absent
        // from the frame tree.
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenComponent<RadzenHeading>(0);
            builder.AddComponentParameter(1, "Size", TitleSize);
            builder.AddComponentParameter(2, "Text", Title);
            builder.CloseComponent();
        }
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "pt-2 pb-2");
        // AddButton uses sequence to sequence+5, so New takes 5–10 and Refresh takes 11–16. Any
        // frame added between them needs the later numbers shifted.
        if (OnNewClick.HasDelegate) AddButton(builder, 5, "add", "Nuevo", ButtonStyle.Primary, OnNewClick);
        if (OnRefreshClick.HasDelegate) AddButton(builder, 11, "autorenew", "Actualizar", ButtonStyle.Light, OnRefreshClick);
        builder.CloseElement();

        builder.OpenComponent<RadzenDataGrid<TItem>>(17);
        builder.AddComponentParameter(18, "Data", Data);
        // A null Data shows the loading state. An empty collection is not null, so it shows
        // EmptyTemplate instead.
        builder.AddComponentParameter(19, "IsLoading", Data == null);
        builder.AddComponentParameter(20, "AllowFiltering", true);
        builder.AddComponentParameter(21, "FilterMode", FilterMode);
        builder.AddComponentParameter(22, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
        builder.AddComponentParameter(23, "AllowSorting", true);
        builder.AddComponentParameter(24, "AllowColumnResize", true);
        builder.AddComponentParameter(25, "AllowPaging", true);
        builder.AddComponentParameter(26, "PageSize", 10);
        builder.AddComponentParameter(27, "RowSelect", RowSelect);
        builder.AddComponentParameter(28, "EmptyTemplate", EmptyTemplate);
        builder.AddComponentParameter(29, "Columns", Columns);
        builder.CloseComponent();
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, string icon, string text, ButtonStyle style, EventCallback onClick)
    {
        builder.OpenComponent<RadzenButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "Icon", icon);
        builder.AddComponentParameter(sequence + 2, "Text", text);
        builder.AddComponentParameter(sequence + 3, "ButtonStyle", style);
        // RadzenButton's Click expects a MouseEventArgs callback, so the parameterless callback is
        // wrapped in one. The event args are dropped, and the receiver is this component.
        builder.AddComponentParameter(sequence + 4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => onClick.InvokeAsync()));
        builder.AddAttribute(sequence + 5, "class", "me-2");
        builder.CloseComponent();
    }
}
