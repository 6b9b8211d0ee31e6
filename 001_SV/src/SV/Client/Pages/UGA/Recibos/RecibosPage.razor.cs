/*
 * Routable page at /uga/recibos, open only to users in the uga role.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace SV.Client.Pages.UGA.Recibos
{
    [Authorize(Roles = "uga")]
    [Route("/uga/recibos")]
    public partial class RecibosPage
    {
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null;
    }
}
