/*
 * Shows one role, picked by the Id parameter, with a grid of its users, and lets a user be taken
 * out of that role from the grid. On init, CargarDatos either fetches the role through the OData
 * service or creates a blank RolDTO when Id is empty. The render tree is built by hand and shows a
 * loading message while model is null. Each row's button asks for confirmation, calls the service
 * and shows a notification, then reloads the role on success so the grid shows the change.
 */
using TALDALIO.GAP.DTO.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using SV.Client.Services;
using Radzen;
using Radzen.Blazor;
using SV.SharedMain.DTO.Comun;

namespace SV.Client.Pages.Administrador.Roles
{
    public class RolComponent : ComponentBase
    {
        [Inject]
        private NotificationService NotificationService { get; set; } = null!;
        [Inject]
        private RolesOdataService service { get; set; } = null!;
        [Inject]
        private DialogService dialogService { get; set; } = null!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;
        [Parameter]
        public string Id { get; set; }
        /// <summary>
        /// Null until CargarDatos completes; BuildRenderTree uses null as the signal to show the
        /// loading text.
        /// </summary>
        private RolDTO model {  get; set; }

        protected override async Task OnInitializedAsync()
        {
            await CargarDatos();
        }

        protected async Task CargarDatos()
        {
            // Clearing before the await means any render during the fetch shows the loading text,
            // not the previous role's data.
            model = null;
            // A null or empty Id gives a new blank RolDTO without calling the service.
            if (!String.IsNullOrEmpty(Id))
                model = await service.GetRolAsync(Id);
            else
                model = new RolDTO();

        }

        
        /// <summary>
        /// On success the role is reloaded from the service to refresh the grid; on failure only an
        /// error notification appears and the rows stay as they were.
        /// </summary>
        private async Task DeleteUsuario(UsuarioDTO item)
        {
            var confirmResult = await dialogService.Confirm("¿Deseas quitar el rol: " + model.Name + " al usuario: " + item.email, "Quitar rol a usuario");
            // Confirm yields a nullable bool, so comparing with true treats both a refusal and a
            // dialog closed without an answer as cancel.
            if (confirmResult == true)
            {
                var respuesta = await service.RemoveUsuarioFromRolAsync(model.Id, item);
                // A null response is handled the same as a failed one.
                if (respuesta is not null && respuesta.Ok)
                {
                    NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Correcto", Detail = "Registro eliminado" });
                    // The reload sets model to null first, so the page briefly shows the loading
                    // text before the refreshed list.
                    await CargarDatos();
                }
                else
                    NotificationService.Notify(new()
                    {
                        Severity = NotificationSeverity.Error,
                        Summary = "Correcto",
                        Detail = "Registro no eliminado"
                    });

            }
        }

        /// <summary>
        /// The sequence numbers are fixed literals tied to each call site, so the renderer can
        /// match frames between renders; they must not be computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (model is null)
            {
                builder.AddMarkupContent(0, "<p><em>Cargando...</em></p>");
                return;
            }

            builder.OpenElement(1, "h1");
            builder.AddContent(2, model.Id);
            builder.AddContent(3, " - ");
            builder.AddContent(4, model.Name);
            builder.CloseElement();

            builder.OpenComponent<RadzenDataGrid<UsuarioDTO>>(5);
            builder.AddAttribute(6, "Data", (IEnumerable<UsuarioDTO>)model.Usuarios);
            builder.AddAttribute(7, "AllowFiltering", true);
            builder.AddAttribute(8, "AllowColumnResize", true);
            builder.AddAttribute(9, "FilterMode", FilterMode.SimpleWithMenu);
            builder.AddAttribute(10, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            // With paging on, the grid shows ten users per page.
            builder.AddAttribute(11, "PageSize", 10);
            builder.AddAttribute(12, "AllowPaging", true);
            builder.AddAttribute(13, "AllowSorting", true);
            // The Columns fragment is rendered inside the grid with its own builder; each Property
            // string must match a UsuarioDTO property name exactly.
            builder.AddAttribute(14, "Columns", (RenderFragment)(columnas =>
            {
                columnas.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(15);
                columnas.AddAttribute(16, "Property", "usuario");
                // Column titles are looked up in the App localizer on each render.
                columnas.AddAttribute(17, "Title", (string)Loc["Usuario"]);
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(19);
                columnas.AddAttribute(20, "Property", "nombre");
                columnas.AddAttribute(21, "Title", (string)Loc["Nombre"]);
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(23);
                columnas.AddAttribute(24, "Property", "apellidos");
                columnas.AddAttribute(25, "Title", (string)Loc["Apellidos"]);
                columnas.CloseComponent();

                columnas.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(27);
                columnas.AddAttribute(28, "Property", "email");
                columnas.AddAttribute(29, "Title", (string)Loc["E-Mail"]);
                columnas.CloseComponent();

                // The last column has no Property and cannot be filtered or sorted; it only
                // renders a button for each row through its Template.
                columnas.OpenComponent<RadzenDataGridColumn<UsuarioDTO>>(31);
                columnas.AddAttribute(32, "Filterable", false);
                columnas.AddAttribute(33, "Sortable", false);
                columnas.AddAttribute(34, "TextAlign", TextAlign.Right);
                columnas.AddAttribute(35, "Template", (RenderFragment<UsuarioDTO>)(usuario => boton =>
                {
                    boton.OpenComponent<RadzenButton>(36);
                    boton.AddAttribute(37, "Icon", "close");
                    boton.AddAttribute(38, "Size", ButtonSize.Medium);
                    // The lambda captures the row's usuario, so each button removes its own user;
                    // creating the callback with this as receiver re-renders this component after
                    // the handler runs.
                    boton.AddAttribute(39, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteUsuario(usuario)));
                    boton.CloseComponent();
                }));
                columnas.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
