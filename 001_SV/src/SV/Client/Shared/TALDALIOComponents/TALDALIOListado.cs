/*
 * Renders a titled Radzen data grid and passes the caller's parameters straight through to it,
 * adding fixed settings: text filters ignore case and an empty list shows a fixed message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// Titled data grid over Data with the caller's Columns; Template, when given, is the detail
/// drawn under an expanded row. While Data is null the grid shows as loading.
/// </summary>
public class TALDALIOListado<TItem> : ComponentBase
{
    [Parameter] public string Id { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public IEnumerable<TItem> Data { get; set; }
    [Parameter] public bool AllowFiltering { get; set; } = true;
    [Parameter] public bool AllowSorting { get; set; } = true;
    [Parameter] public bool AllowColumnResize { get; set; } = true;
    [Parameter] public bool AllowColumnPicking { get; set; }
    [Parameter] public RenderFragment<TItem> Template { get; set; }
    [Parameter] public RenderFragment Columns { get; set; }

    /// <summary>
    /// Each element keeps a fixed sequence number, including inside the conditional title block, so
    /// showing or hiding the title does not renumber the grid and Blazor's diff still matches it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        // A null or empty Title leaves out the h3 entirely rather than drawing an empty heading.
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(2, "h3");
            builder.AddContent(3, Title);
            builder.CloseElement();
        }
        builder.OpenComponent<RadzenDataGrid<TItem>>(4);
        builder.AddComponentParameter(5, "Data", Data);
        // A null Data means still loading; an empty list is loaded data and shows EmptyText
        // instead.
        builder.AddComponentParameter(6, "IsLoading", Data == null);
        builder.AddComponentParameter(7, "AllowFiltering", AllowFiltering);
        builder.AddComponentParameter(8, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
        builder.AddComponentParameter(9, "AllowSorting", AllowSorting);
        builder.AddComponentParameter(10, "AllowColumnResize", AllowColumnResize);
        builder.AddComponentParameter(11, "AllowColumnPicking", AllowColumnPicking);
        builder.AddComponentParameter(12, "EmptyText", "No hay datos para mostrar.");
        // Template is only set when given, so otherwise the grid keeps its own default for this
        // parameter.
        if (Template != null) builder.AddComponentParameter(13, "Template", Template);
        builder.AddComponentParameter(14, "Columns", Columns);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
