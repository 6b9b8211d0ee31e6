/*
 * Places a TALDALIOAutocomplete<TItem> into a render tree for the Replica and DeshacerReplica
 * pages, taking TItem from the arguments given. A page's render method passes its
 * RenderTreeBuilder, the sequence number for the component, and then a sequence number and a value
 * for each of eight parameters. The helper opens the component, sets each parameter by name and
 * closes it. The two namespaces hold identical copies, so both classes can be named TypeInference
 * without clashing, and neither keeps any state between calls.
 */
#pragma warning disable 1591

namespace __Blazor.SV.Client.Pages.Administrador.ProcesosUGA.Replica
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
#line 13 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\Replica.razor"
using MiniExcelLibs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\Replica.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 15 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\Replica.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\Replica.razor"
using SV.Client.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\Replica.razor"
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Generic helper that lets the component's item type be inferred from the arguments passed in,
    /// so the markup needn't name TItem. It is shared by every TALDALIOAutocomplete use in this
    /// namespace, and the suffix _0 ties it to one call site.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// TItem is inferred from __arg0, __arg5, __arg6 and __arg7 together, so the data list, the
        /// selected item, its change callback and the item template must all agree. For example, a
        /// List&lt;string&gt; needs a string selected item, an EventCallback&lt;string&gt; and a
        /// RenderFragment&lt;string&gt;. Each seq value must be a constant for its call site and
        /// unique within the calling component, because the renderer pairs frames across renders by
        /// these numbers.
        /// </summary>
        public static void CreateTALDALIOAutocomplete_0<TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.List<TItem> __arg0, int __seq1, global::Microsoft.AspNetCore.Components.EventCallback<global::Radzen.LoadDataArgs> __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<Object> __arg2, int __seq3, global::System.String __arg3, int __seq4, global::System.Boolean __arg4, int __seq5, TItem __arg5, int __seq6, global::Microsoft.AspNetCore.Components.EventCallback<TItem> __arg6, int __seq7, global::Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg7)
        {
        // Opens the component frame. Every AddAttribute below must follow it directly, before
        // CloseComponent and before any child frame, or the builder throws.
        __builder.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIOAutocomplete<TItem>>(seq);
        // Parameter names are plain strings that are matched against the component's parameters
        // only at run time. Renaming a parameter on TALDALIOAutocomplete therefore needs the same
        // change here, and the compiler won't flag it.
        __builder.AddAttribute(__seq0, "Data", __arg0);
        // The page's handler receives a Radzen LoadDataArgs, whose fields, such as Filter,
        // describe the data the component is asking for.
        __builder.AddAttribute(__seq1, "LoadData", __arg1);
        // Change is typed EventCallback<object>, unlike SelectedItemChanged, so its handler gets
        // the value untyped and must cast or test it before use.
        __builder.AddAttribute(__seq2, "Change", __arg2);
        // TextProperty names a member of TItem as a string, and nothing in this helper checks that
        // name against TItem.
        __builder.AddAttribute(__seq3, "TextProperty", __arg3);
        // IsLoading is passed as a plain value, so the component sees a new flag only when the
        // page re-renders and this helper runs again.
        __builder.AddAttribute(__seq4, "IsLoading", __arg4);
        // SelectedItem and SelectedItemChanged form a two-way binding pair. The page passes the
        // current item and a callback that writes the new one back, in the same way GenerarSet's
        // fields use __value => datos.numlote = __value.
        __builder.AddAttribute(__seq5, "SelectedItem", __arg5);
        // The name is SelectedItem followed by Changed, which is the pattern binding syntax relies
        // on to pair a value with its callback.
        __builder.AddAttribute(__seq6, "SelectedItemChanged", __arg6);
        // ChildContent is a template that receives a single TItem as its context, so it can render
        // that item's own fields.
        __builder.AddAttribute(__seq7, "ChildContent", __arg7);
        // Closes the frame opened above. Without it, whatever the page renders next would be
        // nested inside the autocomplete.
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
#pragma warning disable 1591

namespace __Blazor.SV.Client.Pages.Administrador.ProcesosUGA.DeshacerReplica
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
#line 13 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\DeshacerReplica.razor"
using MiniExcelLibs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\DeshacerReplica.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 15 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\DeshacerReplica.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\DeshacerReplica.razor"
using SV.Client.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "C:\Proyectos\mibu3\master\SV\SV.Client\Pages\Administrador\ProcesosUGA\DeshacerReplica.razor"
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Copy of the helper for the DeshacerReplica page, kept in its own namespace. A change to the
    /// autocomplete's parameters has to be made in both copies to keep the two pages in step.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Takes the same arguments in the same order as the Replica copy: each value follows its
        /// own sequence number, and TItem must match across the list, selected item, callback and
        /// template.
        /// </summary>
        public static void CreateTALDALIOAutocomplete_0<TItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.List<TItem> __arg0, int __seq1, global::Microsoft.AspNetCore.Components.EventCallback<global::Radzen.LoadDataArgs> __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<Object> __arg2, int __seq3, global::System.String __arg3, int __seq4, global::System.Boolean __arg4, int __seq5, TItem __arg5, int __seq6, global::Microsoft.AspNetCore.Components.EventCallback<TItem> __arg6, int __seq7, global::Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg7)
        {
        // Must be paired with the CloseComponent at the end, because attributes are accepted only
        // between the two calls.
        __builder.OpenComponent<global::SV.Client.Shared.TALDALIOComponents.TALDALIOAutocomplete<TItem>>(seq);
        // The list goes in under the name Data. A name the component doesn't declare is caught
        // only at run time, not at build time.
        __builder.AddAttribute(__seq0, "Data", __arg0);
        __builder.AddAttribute(__seq1, "LoadData", __arg1);
        // The handler receives the value as object and must cast it, unlike the typed
        // SelectedItemChanged below.
        __builder.AddAttribute(__seq2, "Change", __arg2);
        __builder.AddAttribute(__seq3, "TextProperty", __arg3);
        // This flag reaches the component only on a re-render of the page, which calls this helper
        // again with the current value.
        __builder.AddAttribute(__seq4, "IsLoading", __arg4);
        __builder.AddAttribute(__seq5, "SelectedItem", __arg5);
        // Paired with SelectedItem above. The page's callback stores the item raised by the
        // component, and the next render passes it back in as SelectedItem.
        __builder.AddAttribute(__seq6, "SelectedItemChanged", __arg6);
        // The template receives one TItem at a time as its context.
        __builder.AddAttribute(__seq7, "ChildContent", __arg7);
        // Ends the component frame, so frames the page adds afterwards become siblings rather than
        // children.
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
