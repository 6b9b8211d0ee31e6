using SV.Client.Shared.GAPComponents;

namespace SV.Client.Shared.TALDALIOComponents;

/// <summary>
/// The TALDALIO name of GAPForm: the same edit form, parameters and buttons (Model, Mode/ModeChanged,
/// ButtonsPosition, ShowEditButton, ShowWrapper, OnValidSubmitClick, ChildContent, ...), all
/// inherited.
/// </summary>
public class TALDALIOForm<TItem> : GAPForm<TItem>
{
}
