#pragma warning disable 1591

namespace SV.Client.Pages.Administrador.ProcesosUGA
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
#nullable restore
#line 1 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using System.Net.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using System.Net.Http.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Forms;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Routing;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Web.Virtualization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.WebAssembly.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.JSInterop;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Radzen;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Radzen.Blazor;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using System.IO;

#line default
#line hidden
#nullable disable
#nullable restore
#line 13 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 15 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

#line default
#line hidden
#nullable disable
#nullable restore
#line 16 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Blazored.SessionStorage;

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Blazored.LocalStorage;

#line default
#line hidden
#nullable disable
#nullable restore
#line 18 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 19 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using Microsoft.AspNetCore.Components.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using System.Linq.Dynamic.Core;

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using SV.Client.Extensions;

#line default
#line hidden
#nullable disable
#nullable restore
#line 22 "C:\Proyectos\mibu3\master\SV\SV.Client\_Imports.razor"
using SV.Client.Shared.TALDALIOComponents;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\GenerarSet.razor"
using MiniExcelLibs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\GenerarSet.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\GenerarSet.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\GenerarSet.razor"
using SV.Client.Models;

#line default
#line hidden
#nullable disable
    public partial class GenerarSet : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Rendering tree for the page. It shows only the loading component until datos exists, and
        /// after that a two-column layout with the form on the left and the event log on the right.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // datos is set in OnInitialized, so this branch covers just the first moment before
            // initialization.
            if (datos == null)
            {
                __builder.OpenComponent<global::SV.Client.Shared.LoadingComponent>(0);
                __builder.CloseComponent();
                return;
            }
            // Sequence numbers in this method are fixed per source position. Conditional branches
            // reuse none, and adding markup means new numbers, not shifting the old ones.
            __builder.OpenComponent<RadzenCard>(1);
            __builder.AddAttribute(2, "class", "mt-3");
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<TALDALIORow>(4);
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<TALDALIOColumn>(6);
                    __builder3.AddAttribute(7, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(6));
                    __builder3.AddAttribute(8, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<EditForm>(9);
                        // The EditForm's model is datos itself. Field edits write straight into
                        // it, and validation runs against its annotations.
                        __builder4.AddAttribute(10, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(datos));
                        // OnValidSubmit fires only when the DataAnnotationsValidator finds no
                        // errors, so generarSet never sees an invalid model.
                        __builder4.AddAttribute(11, "OnValidSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<EditContext>>(EventCallback.Factory.Create<EditContext>(this, generarSet)));
                        __builder4.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)((context) => (__builder5) => {
                            __builder5.OpenComponent<RadzenHeading>(13);
                            __builder5.AddAttribute(14, "Size", "H3");
                            __builder5.AddAttribute(15, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["Generar Set"]));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(16, "\r\n                    ");
                            __builder5.OpenElement(17, "div");
                            __builder5.AddAttribute(18, "class", "alert alert-info");
                            // The localized text is cast to MarkupString so the bold tag renders
                            // as HTML. A translation holding markup is therefore rendered as
                            // markup too.
                            __builder5.AddContent(19, (MarkupString)Loc["Selecciona los datos para generar y pulsa el botón <b>Generar Set</b>. Se solicitará confirmación antes de lanzar el proceso."].ToString());
                            __builder5.CloseElement();
                            __builder5.AddMarkupContent(20, "\r\n                    ");
                            __builder5.OpenComponent<DataAnnotationsValidator>(21);
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(22, "\r\n                    ");
                            // Two-way binding of the batch number. The lambda writes into datos,
                            // and the expression gives validation messages their field.
                            global::__Blazor.SV.Client.Pages.Administrador.ProcesosUGA.GenerarSet.TypeInference.CreateTALDALIOFormField_0<int>(__builder5, 23, 24, Loc["Número de lote"], 25, "", 26, datos.numlote, 27, EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<int>(this, __value => datos.numlote = __value, datos.numlote)), 28, () => datos.numlote);
                            __builder5.AddMarkupContent(29, "\r\n                    ");
                            global::__Blazor.SV.Client.Pages.Administrador.ProcesosUGA.GenerarSet.TypeInference.CreateTALDALIOFormField_1<int>(__builder5, 30, 31, Loc["Año"], 32, "", 33, datos.anyo, 34, EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<int>(this, __value => datos.anyo = __value, datos.anyo)), 35, () => datos.anyo);
                            __builder5.AddMarkupContent(36, "\r\n                    ");
                            // The select uses tiposLote as its options. Both type arguments are
                            // string because each item is its own value and its own text.
                            global::__Blazor.SV.Client.Pages.Administrador.ProcesosUGA.GenerarSet.TypeInference.CreateTALDALIOSelect_2<string, string>(__builder5, 37, 38, Loc["Tipo de lote"], 39, "", 40, tiposLote, 41, datos.tipolote, 42, EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => datos.tipolote = __value, datos.tipolote)), 43, () => datos.tipolote);
                            __builder5.AddMarkupContent(44, "\r\n                    \r\n                    ");
                            __builder5.OpenElement(45, "div");
                            __builder5.AddAttribute(46, "class", "d-flex justify-content-end mt-3");
                            __builder5.OpenComponent<RadzenButton>(47);
                            __builder5.AddAttribute(48, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["Generar Set"]));
                            __builder5.AddAttribute(49, "ButtonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonType>(ButtonType.Submit));
                            __builder5.AddAttribute(50, "ButtonStyle", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ButtonStyle>(ButtonStyle.Primary));
                            // The button stays disabled while the batch number is zero or negative
                            // or no type is chosen. For example, numlote 0 with type GRA still
                            // blocks submit.
                            __builder5.AddAttribute(51, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(datos.numlote <= 0 || string.IsNullOrEmpty(datos.tipolote)));
                            // While isCreating is true the button shows the busy text, which keeps
                            // a second submit from starting during the dialog or the server call.
                            __builder5.AddAttribute(52, "IsBusy", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(isCreating));
                            __builder5.AddAttribute(53, "BusyText", "creando ...");
                            __builder5.CloseComponent();
                            __builder5.CloseElement();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(54, "\r\n            ");
                    __builder3.OpenComponent<TALDALIOColumn>(55);
                    __builder3.AddAttribute(56, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(6));
                    __builder3.AddAttribute(57, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<TALDALIOEventConsole>(58);
                        // This fixed Id names this page's log. Another page using the same Id
                        // would share it, if the component keys by Id.
                        __builder4.AddAttribute(59, "Id", "procesosuga_generarset");
                        __builder4.AddAttribute(60, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["Procesado"]));
                        // The reference is only captured after the first render, so resultConsole
                        // is null until then. This is why the Log calls use ?.
                        __builder4.AddComponentReferenceCapture(61, (__value) => {
                            resultConsole = (TALDALIOEventConsole)__value;
                        });
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
