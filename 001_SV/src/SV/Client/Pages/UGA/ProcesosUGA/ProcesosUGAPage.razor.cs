/*
 * Page component that declares no members beyond those of ComponentBase.
 */
using Microsoft.AspNetCore.Components;

namespace SV.Client.Pages.UGA.ProcesosUGA;
public class ProcesosUGAPage : ComponentBase
{
    
}
