/*
 * Edits an ordered list in place. A dropdown offers those AvailableItems whose Key property value
 * is not yet in Items, and a button appends the chosen one. A table renders every item through the
 * caller's THead and TRow templates, with drag-to-reorder and optional remove buttons. Key names
 * the property used for identity, dropdown values and row keys, and Text names the display
 * property. Every change goes to ItemsChanged, and between an ondrag and the ondrop that follows
 * it the dragged row's position is held in currentIndex.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Reflection;

namespace SV.Client.Shared.GAPComponents {
    public class GAPFormList<TItem> : ComponentBase {

        /// <summary>
        /// Captured during rendering so AddSelectedItem can read the dropdown's SelectedItem when
        /// the button is clicked.
        /// </summary>
        private RadzenDropDown<TItem>? ddlItems;

        [Parameter]
        public List<TItem> AvailableItems { get; set; }

        [Parameter]
        public List<TItem> Items { get; set; }

        [Parameter]
        public EventCallback<List<TItem>> ItemsChanged { get; set; }

        [Parameter]
        public RenderFragment THead { get; set; }

        [Parameter]
        public RenderFragment<TItem> TRow { get; set; }

        [Parameter]
        public string Key { get; set; } = "";

        [Parameter]
        public string Text { get; set; } = "";

        [Parameter]
        public Boolean ShowRemoveButton { get; set; } = true;

        /// <summary>
        /// For example, available Key values {1,2,3} with Items holding 2 give {1,3}. When Key
        /// names no property or AvailableItems is empty, AvailableItems is returned unfiltered.
        /// </summary>
        private List<TItem> itemsAsignables
        {
            get
            {
                var prop = typeof(TItem).GetProperty(Key);
                if (AvailableItems != null && AvailableItems.Count() > 0 && prop != null)
                {
                    return AvailableItems.Where(i => !Items.Exists(i2 => prop.GetValue(i).Equals(prop.GetValue(i2)))).ToList();
                }
                return AvailableItems;
            }
        }

        /// <summary>
        /// Position in Items of the row last dragged; Drop reads it.
        /// </summary>
        private int currentIndex;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex mb-2 justify-content-end");
            builder.OpenComponent<RadzenDropDown<TItem>>(2);
            builder.AddAttribute(3, "Data", itemsAsignables);
            builder.AddAttribute(4, "TextProperty", Text);
            builder.AddAttribute(5, "ValueProperty", Key);
            builder.AddAttribute(6, "AllowClear", false);
            builder.AddAttribute(7, "class", "mr-2");
            builder.AddComponentReferenceCapture(8, value => ddlItems = (RadzenDropDown<TItem>)value);
            builder.CloseComponent();
            builder.OpenComponent<RadzenButton>(10);
            builder.AddAttribute(11, "Icon", "done_outline");
            builder.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddSelectedItem));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "table-responsive");
            builder.OpenElement(16, "table");
            builder.AddAttribute(17, "class", "table table-hover table-sm");
            // Cancelling dragover lets the browser accept drops on the table's rows.
            builder.AddAttribute(18, "ondragover", "event.preventDefault();");
            builder.OpenElement(19, "thead");
            builder.AddAttribute(20, "class", "thead-light");
            builder.OpenElement(21, "tr");
            // Empty header cell above the drag-handle column; the optional one below sits above
            // the remove buttons.
            builder.AddMarkupContent(22, "<th scope=\"col\"></th>");
            builder.AddContent(23, THead);
            if (ShowRemoveButton) {
                builder.AddMarkupContent(24, "<th scope=\"col\"></th>");
            }
            builder.CloseElement(); // tr
            builder.CloseElement(); // thead
            builder.OpenElement(26, "tbody");
            if (Items != null) {
                foreach (var item in Items) {
                    if (item != null) {
                        builder.OpenElement(27, "tr");
                        builder.AddAttribute(28, "draggable", "true");
                        builder.AddAttribute(29, "tabindex", "1");
                        // Each row's callbacks capture that row's item, so a drop knows its target
                        // and a drag knows its source.
                        builder.AddAttribute(30, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => Drop(item)));
                        builder.AddAttribute(31, "ondrag", EventCallback.Factory.Create<DragEventArgs>(this, () => StartDrag(item)));
                        // Keys rows by their Key value so reordering moves existing row elements;
                        // the values must be non-null and unique within Items.
                        builder.SetKey(typeof(TItem).GetProperty(Key).GetValue(item));
                        builder.OpenElement(32, "td");
                        builder.AddAttribute(33, "scope", "row");
                        builder.OpenComponent<RadzenIcon>(34);
                        builder.AddAttribute(35, "Icon", "more_vert");
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.AddContent(37, TRow(item));
                        if (ShowRemoveButton) {
                            builder.OpenElement(38, "td");
                            builder.AddAttribute(39, "class", "text-right");
                            builder.OpenComponent<RadzenButton>(40);
                            builder.AddAttribute(41, "ButtonStyle", ButtonStyle.Light);
                            builder.AddAttribute(42, "Icon", "close");
                            builder.AddAttribute(43, "Size", ButtonSize.Small);
                            builder.AddAttribute(44, "Class", "m-1");
                            builder.AddAttribute(45, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => Remove(item)));
                            // Keeps the remove click from reaching handlers on the row or table.
                            builder.AddEventStopPropagationAttribute(46, "onclick", true);
                            builder.CloseComponent();
                            builder.CloseElement();
                        }
                        builder.CloseElement(); // tr
                    }
                }
            }
            builder.CloseElement(); // tbody
            builder.CloseElement(); // table
            builder.CloseElement(); // div
        }

        private void AddSelectedItem(MouseEventArgs args) {
            // Does nothing without a list or a selection of type TItem.
            if (Items == null || !(ddlItems?.SelectedItem is TItem selected)) {
                return;
            }
            var prop = typeof(TItem).GetProperty(Key);
            // Duplicates are detected by Key value when that property exists, and otherwise by
            // Contains, that is, by TItem's Equals.
            if (prop != null ? Items.Exists(i => i != null && Equals(prop.GetValue(i), prop.GetValue(selected))) : Items.Contains(selected)) {
                return;
            }
            Items.Add(selected);
            // The handler receives the same list instance that was just modified.
            ItemsChanged.InvokeAsync(Items);
        }

        private void StartDrag(TItem item) {
            this.currentIndex = GetIndex(item);
        }

        /// <summary>
        /// The returned position comes from IndexOf, i.e. TItem's Equals; a null item or list gives
        /// -1.
        /// </summary>
        private int GetIndex(TItem item) {
            if (item != null && Items != null) {
                var index = Items.IndexOf(item);
                var index2 = Items.FindIndex(a => typeof(TItem).GetProperty(Key).GetValue(a).Equals(typeof(TItem).GetProperty(Key).GetValue(item)));
                Console.WriteLine($"GetIndex idx: {index} index idx2: {index2}");
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Moves the dragged item into the target's position. Dragging A onto C in [A,B,C,D] gives
        /// [B,C,A,D], and dragging D onto B gives [A,D,B,C].
        /// </summary>
        private void Drop(TItem item) {
            if (item != null) {
                int droppedIndex = GetIndex(item);

                var dragged = Items[this.currentIndex];

                Items.RemoveAt(currentIndex);
                Items.Insert(droppedIndex, dragged);

                this.currentIndex = droppedIndex;

                ItemsChanged.InvokeAsync(Items);

                StateHasChanged();
            }
        }

        /// <summary>
        /// Finds the row by GetIndex and removes that position, then reports the list and
        /// re-renders.
        /// </summary>
        private void Remove(TItem item) {
            if (item != null && Items != null) {
                int droppedIndex = GetIndex(item);

                Items.RemoveAt(droppedIndex);

                ItemsChanged.InvokeAsync(Items);

                StateHasChanged();
            }
        }
    }
}
