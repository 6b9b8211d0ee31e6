namespace TALDALIO.GAP.Client.Helpers
{
    /// <summary>
    /// State of a form. Insert, New and Create are one mode under the names the forms use.
    /// </summary>
    public enum FormMode
    {
        ReadOnly,
        Edit,
        Insert,
        New = Insert,
        Create = Insert,
        Busy
    }

    /// <summary>
    /// Where a form draws its buttons.
    /// </summary>
    public enum FormPosition
    {
        None,
        Top,
        Bottom,
        Both
    }
}
