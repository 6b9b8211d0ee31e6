#pragma warning disable 1591

namespace __Blazor.SV.Client.Pages.ClausulasLegales.MisClausulasPage
{
    /// <summary>
    /// Lets MisClausulasPage place GAPListado without naming its element type: TElement is
    /// inferred from the list passed in.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// The list, the refresh callback, the title and its heading size, and the content drawn
        /// once the list has items, each with its own sequence number.
        /// </summary>
        public static void CreateGAPListado_0<TElement>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TElement> __arg0, int __seq1, global::Microsoft.AspNetCore.Components.EventCallback __arg1, int __seq2, global::System.String __arg2, int __seq3, global::System.String __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4)
        {
        __builder.OpenComponent<global::SV.Client.Shared.GAPComponents.GAPListado<TElement>>(seq);
        __builder.AddAttribute(__seq0, "Items", __arg0);
        __builder.AddAttribute(__seq1, "OnRefreshClick", __arg1);
        __builder.AddAttribute(__seq2, "Title", __arg2);
        __builder.AddAttribute(__seq3, "TitleSize", __arg3);
        __builder.AddAttribute(__seq4, "ContentTemplate", __arg4);
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
