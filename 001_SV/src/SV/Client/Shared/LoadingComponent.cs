/*
 * Shows a Radzen progress bar in indeterminate mode, with its value fixed at 100 and the number
 * hidden, so it signals ongoing work without a percentage.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace SV.Client.Shared;

public class LoadingComponent : ComponentBase
{
	[Parameter]
	public LoadingStyleEnum LoadingStyle { get; set; } = LoadingStyleEnum.Default;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<RadzenProgressBar>(0);
		builder.AddAttribute(1, "Value", 100d);
		builder.AddAttribute(2, "ShowValue", false);
		// Indeterminate mode animates continuously, so the value of 100 only keeps the bar full
		// rather than reporting progress.
		builder.AddAttribute(3, "Mode", ProgressBarMode.Indeterminate);
		builder.CloseComponent();
	}

	public enum LoadingStyleEnum
	{
		Default = 0,
		ProgressBar = 1,
	}

}
