/*
 * Renders a table whose rows can be reordered by drag and drop and removed with a button, editing
 * the caller's list in place. The caller supplies the header cells through THead, each row's cells
 * through TRow and the name of a key property through Key; each row gets a drag-handle cell before
 * the caller's cells and, when ShowRemoveButton is true, a button cell after them. Dragging a row
 * records its index in currentIndex, dropping on another row moves the item there, and both moves
 * and removals report the same list instance back through ItemsChanged.
 */
namespace SV.Client.Shared.GAPComponents;

using System.Collections.Generic;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Radzen;
using Radzen.Blazor;

using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

public class GAPSortableList<TItem> : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "table-responsive");
        __builder.OpenElement(2, "table");
        __builder.AddAttribute(3, "class", "table table-hover table-sm");
        // Cancelling dragover on the table is what lets the browser fire drop events on its rows.
        __builder.AddAttribute(4, "ondragover", "event.preventDefault();");
        __builder.OpenElement(5, "thead");
        __builder.AddAttribute(6, "class", "thead-light");
        __builder.OpenElement(7, "tr");
        __builder.AddMarkupContent(8, "<th scope=\"col\"></th>\r\n                ");
        __builder.AddContent(9, THead);
        // This empty header cell matches the remove-button column, so the header and the body keep
        // the same column count.
        if (ShowRemoveButton)
        {
            __builder.AddMarkupContent(10, "<th scope=\"col\"></th>");
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(11, "\r\n        ");
        __builder.OpenElement(12, "tbody");
        // Items must not be null; null entries are skipped and get no row.
        foreach (TItem item in Items)
        {
            if (item != null)
            {
                __builder.OpenElement(13, "tr");
                __builder.AddAttribute(14, "draggable", "true");
                __builder.AddAttribute(15, "tabindex", "1");
                __builder.AddAttribute(16, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => Drop(item)));
                // ondrag fires repeatedly while a row is being dragged, each time recording the
                // dragged item's position.
                __builder.AddAttribute(17, "ondrag", EventCallback.Factory.Create<DragEventArgs>(this, () => StartDrag(item)));
                // Key must name a public property of TItem, otherwise GetProperty returns null and
                // GetValue throws; its values must also differ between rows, as Blazor rejects
                // duplicate sibling keys.
                __builder.SetKey(typeof(TItem).GetProperty(Key).GetValue(item));
                __builder.OpenElement(18, "td");
                __builder.AddAttribute(19, "scope", "row");
                __builder.OpenComponent<RadzenIcon>(20);
                __builder.AddComponentParameter(21, "Icon", "more_vert");
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(22, "\r\n                        ");
                __builder.AddContent(23, TRow.Invoke(item));
                if (ShowRemoveButton)
                {
                    __builder.OpenElement(24, "td");
                    __builder.AddAttribute(25, "class", "text-right");
                    __builder.OpenComponent<RadzenButton>(26);
                    __builder.AddComponentParameter(27, "ButtonStyle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonStyle>(ButtonStyle.Light));
                    __builder.AddComponentParameter(28, "Icon", "close");
                    __builder.AddComponentParameter(29, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonSize>(ButtonSize.Small));
                    __builder.AddComponentParameter(30, "Class", "m-1");
                    __builder.AddComponentParameter(31, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, args => Remove(item))));
                    // Keeps the button click from bubbling up to the row.
                    __builder.AddEventStopPropagationAttribute(32, "onclick", true);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
    [Parameter]
    public List<TItem> Items { get; set; }
    [Parameter]
    public EventCallback<List<TItem>> ItemsChanged { get; set; }
    [Parameter]
    public string Key { get; set; }
    [Parameter]
    public string Text { get; set; }
    [Parameter]
    public RenderFragment THead { get; set; }
    [Parameter]
    public RenderFragment<TItem> TRow { get; set; }

    private int currentIndex;

    private void StartDrag(TItem item)
    {
        currentIndex = GetIndex(item);
    }

    private int GetIndex(TItem item)
    {
        var idx = Items.IndexOf(item);
        var index = Items.FindIndex(a => a != null && object.Equals(typeof(TItem).GetProperty(Key).GetValue(a), typeof(TItem).GetProperty(Key).GetValue(item)));

        Console.WriteLine($"GetIndex idx: {idx} index idx2: {index}");

        return idx;
    }

    private void Drop(TItem item)
    {
        if (item != null)
        {
            var currentDropIndex = GetIndex(item);
            var dragged = Items[currentIndex];
            // Removing first and then inserting at the target's old index puts the item after the
            // target when dragging down and before it when dragging up: in [A,B,C,D], A dropped on
            // C gives [B,C,A,D], while D dropped on B gives [A,D,B,C].
            Items.RemoveAt(currentIndex);
            Items.Insert(currentDropIndex, dragged);
            // After the insert the moved item sits at currentDropIndex, so currentIndex keeps
            // pointing at it.
            currentIndex = currentDropIndex;
            // ItemsChanged is not awaited; the list passed is the same instance that was just
            // edited in place.
            ItemsChanged.InvokeAsync(Items);
            StateHasChanged();
        }
    }

    private void Remove(TItem item)
    {
        if (item != null)
        {
            // GetIndex returns the IndexOf result, so when the list holds equal entries the first
            // of them is the one removed.
            var currentDropIndex = GetIndex(item);
            Items.RemoveAt(currentDropIndex);
            ItemsChanged.InvokeAsync(Items);
            StateHasChanged();
        }
    }

    [Parameter]
    public bool ShowRemoveButton { get; set; } = true;
}
