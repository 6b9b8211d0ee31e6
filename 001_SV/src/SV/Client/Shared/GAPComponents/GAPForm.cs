using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents;

/// <summary>
/// Edit form over Model with data-annotation validation and the GAPFormButtons row. The mode and
/// the Disabled flag are cascaded (unnamed, by type) to GAPFormButtons, GAPFormElement and the
/// TALDALIO fields inside. The child content receives the model the form edits (_FormModel), which
/// is the caller's own object, so edits are not undone by Cancel.
/// </summary>
public class GAPForm<TItem> : ComponentBase
{
    [Parameter] public TItem Model { get; set; }
    [Parameter] public FormMode Mode { get; set; } = FormMode.Edit;
    [Parameter] public EventCallback<FormMode> ModeChanged { get; set; }
    [Parameter] public RenderFragment<TItem> ChildContent { get; set; }
    /// <summary>Extra buttons drawn after the form's own buttons, in every buttons row.</summary>
    [Parameter] public RenderFragment ExtraButtonsPanel { get; set; }
    [Parameter] public FormPosition ButtonsPosition { get; set; } = FormPosition.Both;
    [Parameter] public string ButtonsPanelTopClass { get; set; }
    [Parameter] public bool Disabled { get; set; }
    /// <summary>Draws the form inside a card; false leaves it bare (the caller usually has one).</summary>
    [Parameter] public bool ShowWrapper { get; set; } = true;
    /// <summary>Same flag as ShowWrapper under the name the solicitudes page uses.</summary>
    [Parameter] public bool FormWrapper { get => ShowWrapper; set => ShowWrapper = value; }
    [Parameter] public bool ShowEditButton { get; set; }
    [Parameter] public bool ShowSaveButton { get; set; } = true;
    [Parameter] public bool ShowCancelButton { get; set; } = true;
    [Parameter] public bool ShowDeleteButton { get; set; }
    [Parameter] public string SaveButtonText { get; set; }
    [Parameter] public string CancelButtonText { get; set; }
    [Parameter] public string DeleteButtonText { get; set; }
    [Parameter] public EventCallback<TItem> OnValidSubmitClick { get; set; }
    [Parameter] public EventCallback<TItem> OnDeleteClick { get; set; }
    [Parameter] public EventCallback OnCancelClick { get; set; }
    [Parameter] public EventCallback OnCloseClick { get; set; }

    /// <summary>
    /// Takes the type arguments some markup writes as attributes (T="...", TModel="...") so they
    /// don't fail; nothing here is rendered.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> IgnoredAttributes { get; set; }

    /// <summary>The object the fields edit: the caller's Model itself.</summary>
    public TItem _FormModel { get; private set; }

    private EditContext editContext;

    protected override void OnParametersSet()
    {
        // A new model object (for example after it loads) gets a fresh EditContext.
        if (!ReferenceEquals(Model, _FormModel) || editContext == null) RefreshContext();
    }

    /// <summary>
    /// Re-reads Model and starts a new EditContext, dropping validation messages and the
    /// modified state; the buttons and fields are rebuilt over it.
    /// </summary>
    public void RefreshModel()
    {
        RefreshContext();
        StateHasChanged();
    }

    private void RefreshContext()
    {
        _FormModel = Model;
        editContext = _FormModel == null ? null : new EditContext(_FormModel);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing to edit yet: the loading bar stands in for the form.
        if (editContext == null)
        {
            builder.OpenComponent<LoadingComponent>(0);
            builder.CloseComponent();
            return;
        }
        if (ShowWrapper)
        {
            builder.OpenComponent<RadzenCard>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildForm);
            builder.CloseComponent();
        }
        else
        {
            builder.AddContent(3, BuildForm);
        }
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<FormMode>>(0);
        builder.AddComponentParameter(1, "Value", Mode);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(modeContent =>
        {
            modeContent.OpenComponent<CascadingValue<bool>>(3);
            modeContent.AddComponentParameter(4, "Value", Disabled);
            modeContent.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(6);
                // Keyed on the context, so RefreshModel rebuilds the buttons and fields that
                // subscribed to the previous one.
                content.SetKey(editContext);
                content.AddComponentParameter(7, "EditContext", editContext);
                content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, () => OnValidSubmitClick.InvokeAsync(_FormModel)));
                content.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();
                    if (ButtonsPosition == FormPosition.Top || ButtonsPosition == FormPosition.Both)
                        form.AddContent(11, BuildButtons(ButtonsPanelTopClass));
                    if (ChildContent != null)
                        form.AddContent(12, ChildContent(_FormModel));
                    if (ButtonsPosition == FormPosition.Bottom || ButtonsPosition == FormPosition.Both)
                        form.AddContent(13, BuildButtons(null));
                }));
                content.CloseComponent();
            }));
            modeContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Save shows outside read-only mode, Edit only in read-only mode, Delete except when
    /// inserting; GAPFormButtons itself shows Cancel only in Edit mode.
    /// </summary>
    private RenderFragment BuildButtons(string cssClass) => builder =>
    {
        builder.OpenComponent<GAPFormButtons>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "ShowSaveButton", ShowSaveButton && Mode != FormMode.ReadOnly);
        builder.AddComponentParameter(3, "ShowEditButton", ShowEditButton && Mode == FormMode.ReadOnly);
        builder.AddComponentParameter(4, "ShowCancelButton", ShowCancelButton);
        builder.AddComponentParameter(5, "ShowDeleteButton", ShowDeleteButton && Mode != FormMode.Insert);
        builder.AddComponentParameter(6, "OnEditClick", EventCallback.Factory.Create(this, () => ChangeModeAsync(FormMode.Edit)));
        builder.AddComponentParameter(7, "OnCancelClick", EventCallback.Factory.Create(this, CancelAsync));
        if (OnDeleteClick.HasDelegate)
            builder.AddComponentParameter(8, "OnDeleteClick", EventCallback.Factory.Create(this, () => OnDeleteClick.InvokeAsync(_FormModel)));
        if (OnCloseClick.HasDelegate)
            builder.AddComponentParameter(9, "OnCloseClick", OnCloseClick);
        // Null texts are left out so the buttons keep their own defaults.
        if (SaveButtonText != null) builder.AddComponentParameter(10, "SaveButtonText", SaveButtonText);
        if (CancelButtonText != null) builder.AddComponentParameter(11, "CancelButtonText", CancelButtonText);
        if (DeleteButtonText != null) builder.AddComponentParameter(12, "DeleteButtonText", DeleteButtonText);
        builder.AddComponentParameter(13, "ButtonsPanel", ExtraButtonsPanel);
        builder.CloseComponent();
    };

    private async Task ChangeModeAsync(FormMode mode)
    {
        Mode = mode;
        await ModeChanged.InvokeAsync(mode);
    }

    /// <summary>Cancel goes back to read-only, then lets the caller react (close a dialog, ...).</summary>
    private async Task CancelAsync()
    {
        await ChangeModeAsync(FormMode.ReadOnly);
        await OnCancelClick.InvokeAsync();
    }
}
