/*
 * Shows users in a paged, sortable, filterable Radzen grid inside a dialog. Rows are fetched on
 * demand from the users OData service. The grid calls LoadData with its filter, paging and sort
 * state, and LoadData stores the returned page and the total count that the next render hands back
 * to the grid. Selecting a row closes the dialog with a ResultadoAccion that holds ok = true and
 * the chosen user, and the dialog service returns it to the code that opened the dialog.
 */
#pragma warning disable 1591

namespace SV.Client.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using TALDALIO.GAP.DTO.Auth;
    using TALDALIO.GAP.Client.Helpers;

    public class UsuariosBuscador : ComponentBase
    {
        [Inject]
        SV.Client.Services.UsersOdataService service { get; set; } = null;
        [Inject]
        DialogService dialogService { get; set; } = null;

        [Parameter]
        public string selected { get; set; }


        /// <summary>
        /// Grid state that is read on every render and replaced by LoadData.
        /// </summary>
        bool isLoading;
        int count;
        IEnumerable<UsuarioDTO> datos;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenContent>(0);
            builder.AddAttribute(1, "Container", "main");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<RadzenDataGrid<UsuarioDTO>>(3);
                contentBuilder.AddAttribute(4, "IsLoading", isLoading);
                contentBuilder.AddAttribute(5, "Count", count);
                // Because LoadData is set, Data only holds the current page and Count is the total
                // across pages, which the pager uses. For example, Count 45 with PageSize 10 gives
                // 5 pages.
                contentBuilder.AddAttribute(6, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
                contentBuilder.AddAttribute(7, "Data", datos);
                contentBuilder.AddAttribute(8, "AllowFiltering", true);
                contentBuilder.AddAttribute(9, "AllowColumnResize", true);
                contentBuilder.AddAttribute(10, "FilterMode", FilterMode.Advanced);
                contentBuilder.AddAttribute(11, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                contentBuilder.AddAttribute(12, "PageSize", 10);
                contentBuilder.AddAttribute(13, "AllowPaging", true);
                contentBuilder.AddAttribute(14, "AllowSorting", true);
                contentBuilder.AddAttribute(15, "LogicalFilterOperator", LogicalFilterOperator.And);
                contentBuilder.AddAttribute(16, "EmptyText", "No existen datos");
                contentBuilder.AddAttribute(17, "FilterText", "Filtro");
                // Single selection: each row click raises RowSelect with that row's user.
                contentBuilder.AddAttribute(18, "SelectionMode", DataGridSelectionMode.Single);
                contentBuilder.AddAttribute(19, "RowSelect", EventCallback.Factory.Create<UsuarioDTO>(this, RowSelect));
                contentBuilder.AddAttribute(20, "Columns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(21);
                    // Each Property string names a UsuarioDTO property, which the grid uses to
                    // display, sort and filter that column.
                    columnsBuilder.AddAttribute(22, "Property", "colectivo");
                    columnsBuilder.AddAttribute(23, "Title", "Colectivo");
                    columnsBuilder.AddAttribute(24, "Width", "10%");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(26);
                    columnsBuilder.AddAttribute(27, "Property", "documento");
                    columnsBuilder.AddAttribute(28, "Title", "Nº Documento");
                    columnsBuilder.AddAttribute(29, "Width", "20%");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(31);
                    columnsBuilder.AddAttribute(32, "Property", "nombre");
                    columnsBuilder.AddAttribute(33, "Title", "Nombre");
                    columnsBuilder.AddAttribute(34, "Width", "10%");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(36);
                    columnsBuilder.AddAttribute(37, "Property", "apellidos");
                    columnsBuilder.AddAttribute(38, "Title", "Apellidos");
                    columnsBuilder.AddAttribute(39, "Width", "30%");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(41);
                    columnsBuilder.AddAttribute(42, "Property", "usuario");
                    columnsBuilder.AddAttribute(43, "Title", "UID");
                    columnsBuilder.AddAttribute(44, "Width", "20%");
                    columnsBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Skip and Top come from the grid, so page 3 with PageSize 10 asks for skip 20, top 10.
        /// count: true requests the total as well. Because the handler runs as an EventCallback on
        /// this component, a render happens while the request is awaited (showing the loading
        /// state) and again after it completes.
        /// </summary>
        async System.Threading.Tasks.Task LoadData(LoadDataArgs args)
        {
            isLoading = true;
            var result = await service.GetUsersAsync(filter: args.Filter, top: args.Top, skip: args.Skip, orderby: args.OrderBy, expand: null, select: null, count: true);
            datos = result.Value.AsODataEnumerable();
            count = result.Count;
            isLoading = false;
        }

        /// <summary>
        /// Closes the dialog with ok = false so the opener can tell a cancel from a selection.
        /// </summary>
        private async void ClickCancelar()
        {
            ResultadoAccion respuesta = new ResultadoAccion() { ok = false };
            dialogService.Close(respuesta);
        }

        /// <summary>
        /// A null selection leaves the dialog open; only a real row closes it, with ok = true and
        /// the user in datos.
        /// </summary>
        private async void RowSelect(UsuarioDTO selectedItem)
        {
            ResultadoAccion respuesta = new ResultadoAccion();
            if (selectedItem != null)
            {
                respuesta.ok = true;
                respuesta.datos = selectedItem;
                dialogService.Close(respuesta);
            }
        }
    }
}
#pragma warning restore 1591
