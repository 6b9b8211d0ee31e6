/*
 * Each overload opens a TALDALIOField<TValue> component and sets Label and Value. The longer
 * overloads also set Size or Visible before closing it. The caller supplies every sequence number,
 * so these should be literals that are unique within its BuildRenderTree and stable between
 * renders, for diffing to match frames.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared.TALDALIOComponents
{
    /// <summary>
    /// Adds a TALDALIOField in one call, each frame at the sequence number given before it; the last
    /// pair sets its Size or its Visible.
    /// </summary>
    public static class TALDALIOFieldExtensions
    {
        /// <summary>
        /// Neither Size nor Visible is set here, so the field keeps its own defaults for both.
        /// </summary>
        public static void CreateTALDALIOField<TValue>(this RenderTreeBuilder builder, int seq, int seqLabel, string label, int seqValue, TValue value)
        {
            builder.OpenComponent<TALDALIOField<TValue>>(seq);
            builder.AddComponentParameter(seqLabel, "Label", label);
            builder.AddComponentParameter(seqValue, "Value", value);
            builder.CloseComponent();
        }

        public static void CreateTALDALIOField<TValue>(this RenderTreeBuilder builder, int seq, int seqLabel, string label, int seqValue, TValue value, int seqSize, int size)
        {
            builder.OpenComponent<TALDALIOField<TValue>>(seq);
            builder.AddComponentParameter(seqLabel, "Label", label);
            builder.AddComponentParameter(seqValue, "Value", value);
            builder.AddComponentParameter(seqSize, "Size", size);
            builder.CloseComponent();
        }

        /// <summary>
        /// Differs from the Size overload only in the type of the last argument: a bool picks this
        /// overload, an int picks the other.
        /// </summary>
        public static void CreateTALDALIOField<TValue>(this RenderTreeBuilder builder, int seq, int seqLabel, string label, int seqValue, TValue value, int seqVisible, bool visible)
        {
            builder.OpenComponent<TALDALIOField<TValue>>(seq);
            builder.AddComponentParameter(seqLabel, "Label", label);
            builder.AddComponentParameter(seqValue, "Value", value);
            builder.AddComponentParameter(seqVisible, "Visible", visible);
            builder.CloseComponent();
        }
    }
}
