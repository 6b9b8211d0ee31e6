/*
 * Shows the selected student, or a localized prompt when none is set, next to a search button that
 * lets the user pick a different one. The button opens UsuariosBuscador as a modal dialog. When
 * that dialog closes with a ResultadoAccion whose ok is true, its datos become the new Value, and
 * ValueChanged and then Changed are raised. A parent can therefore use two-way binding on Value
 * and also react to the change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;
using TALDALIO.GAP.DTO.Auth;
using Radzen;
using Microsoft.Extensions.Localization;
using SV.SharedMain.DTO.Models.Entidad;
using SV.Client.Services;

namespace SV.Client.Shared
{
    public partial class AlumnoBuscador:ComponentBase
    {
        [Inject] IStringLocalizer<App> Loc { get; set; }
        [Inject] UsersOdataService service { get; set; }
        [Inject] DialogService dialogService { get; set; }


        [Parameter]
        public UsuarioDTO Value { get; set; }
        [Parameter]
        public EventCallback<UsuarioDTO> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<UsuarioDTO> Changed { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex justify-content-start");
            if (Value != null)
            {
                // Renders as "(documento) nombre apellidos - usuario"; a null field leaves its
                // slot empty in the interpolated text.
                __builder.AddContent(2, $"({Value.documento}) {Value.nombre} {Value.apellidos} - {Value.usuario}");
            }
            else
            {
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "mr-3");
                __builder.AddContent(5, (Loc["Selecciona estudiante"]));
                __builder.CloseElement();
            }
            __builder.OpenComponent<RadzenButton>(6);
            __builder.AddComponentParameter(7, "Icon", "search");
            __builder.AddComponentParameter(8, "ButtonStyle", RuntimeHelpers.TypeCheck(ButtonStyle.Primary));
            __builder.AddComponentParameter(9, "Click", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, OpenBuscador)));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        public async Task OpenBuscador(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // A null result skips the block below, so Value and both callbacks stay untouched.
            var result = await dialogService.OpenAsync<UsuariosBuscador>("Buscar usuario", new Dictionary<string, object>(), new DialogOptions() { Width = "60%", Height = "70%", ShowClose=true });
            // OpenAsync yields a dynamic result, so this assignment is a run-time conversion: null
            // passes through, but a value of another type throws here.
            ResultadoAccion resultado = result;
            if (resultado != null && resultado.ok)
            {
                // If datos is not a UsuarioDTO, the as cast yields null, and both callbacks below
                // receive null.
                Value = resultado.datos as UsuarioDTO;
                // ValueChanged goes first so a parent's @bind-Value is up to date before any
                // Changed handler runs.
                await ValueChanged.InvokeAsync(Value);
                await Changed.InvokeAsync(Value);

            }
        }
    }
}
