namespace SV.Client.Shared
{
    /// <summary>
    /// One step of the breadcrumb trail: the text shown and the address it goes back to.
    /// </summary>
    public record AppBreadcrumbLink(string Title, string Address);
}
