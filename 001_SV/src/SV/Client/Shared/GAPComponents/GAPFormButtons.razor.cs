/*
 * Renders a form's action bar with two groups. The left group holds a submit button, optional edit
 * and cancel buttons and any extra content from ButtonsPanel; the right group holds optional
 * delete and close buttons. The form mode and a disabled flag arrive as cascading values, so the
 * enclosing form controls busy display and whether any button can be pressed. On initialization
 * the component subscribes to the cascaded EditContext's field-change event, and each change
 * re-checks the whole form to enable or disable saving. Every button except save is rendered only
 * when its callback has a handler bound.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using TALDALIO.GAP.Client.Helpers;

namespace SV.Client.Shared.GAPComponents;

public class GAPFormButtons : ComponentBase
{
    /// <summary>
    /// Supplied by an enclosing edit form; when it is null no subscription is made and save is
    /// never disabled by validation.
    /// </summary>
    [CascadingParameter]
    private Microsoft.AspNetCore.Components.Forms.EditContext CascadedEditContext { get; set; }

    [Parameter]
    public string EditButtonText { get; set; } = "Editar";

    [Parameter]
    public string SaveButtonText { get; set; } = "Guardar";

    [Parameter]
    public string CancelButtonText { get; set; } = "Cancelar";

    [Parameter]
    public string CloseButtonText { get; set; } = "Cerrar";

    [Parameter]
    public string DeleteButtonText { get; set; } = "Eliminar";

    /// <summary>
    /// Busy puts the save button into its busy state, and Edit is required before the cancel button
    /// is rendered.
    /// </summary>
    [CascadingParameter]
    private FormMode CurrentMode { get; set; }

    /// <summary>
    /// Disables every button at once; save is also disabled by formInvalid.
    /// </summary>
    [CascadingParameter]
    private bool Disabled { get; set; }

    [Parameter]
    public EventCallback OnEditClick { get; set; }

    [Parameter]
    public EventCallback OnDeleteClick { get; set; }

    [Parameter]
    public EventCallback OnCancelClick { get; set; }

    [Parameter]
    public EventCallback OnCloseClick { get; set; }

    [Parameter]
    public RenderFragment ButtonsPanel { get; set; }

    [Parameter]
    public string Class { get; set; }

    /// <summary>
    /// When false, nothing at all is rendered, including ButtonsPanel.
    /// </summary>
    [Parameter]
    public bool Visible { get; set; } = true;

    [Parameter]
    public bool ShowEditButton { get; set; } = true;

    [Parameter]
    public bool ShowSaveButton { get; set; } = true;

    [Parameter]
    public bool ShowCancelButton { get; set; } = true;

    /// <summary>
    /// Defaults to false, so binding OnDeleteClick alone does not show the delete button.
    /// </summary>
    [Parameter]
    public bool ShowDeleteButton { get; set; } = false;

    /// <summary>
    /// Starts false so save is enabled until the first field change; only HandleFieldChanged
    /// updates it.
    /// </summary>
    private bool formInvalid = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible)
        {
            return;
        }

        builder.OpenElement(0, "div");
        // Class is appended after the fixed layout classes, and a null Class concatenates as an
        // empty string.
        builder.AddAttribute(1, "class", "d-flex justify-content-between pb-2 pt-2 " + Class);

        builder.OpenElement(2, "div");

        builder.OpenComponent<RadzenButton>(3);
        // A submit type with no Click callback means saving runs through the enclosing form's
        // submit handling.
        builder.AddComponentParameter(4, "ButtonType", ButtonType.Submit);
        builder.AddComponentParameter(5, "Icon", "save");
        builder.AddComponentParameter(6, "Text", SaveButtonText);
        // Example: with Disabled false and formInvalid true, the button is disabled.
        builder.AddComponentParameter(7, "Disabled", Disabled || formInvalid);
        builder.AddComponentParameter(8, "Visible", ShowSaveButton);
        builder.AddComponentParameter(9, "IsBusy", CurrentMode == FormMode.Busy);
        builder.AddComponentParameter(10, "BusyText", "procesando...");
        builder.CloseComponent();

        if (OnEditClick.HasDelegate)
        {
            builder.OpenComponent<RadzenButton>(11);
            // Wraps the parameterless callback so it fits Radzen's Click, which takes
            // MouseEventArgs.
            builder.AddComponentParameter(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
            builder.AddComponentParameter(13, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(14, "Icon", "edit");
            builder.AddComponentParameter(15, "Text", EditButtonText);
            builder.AddComponentParameter(16, "Disabled", Disabled);
            builder.AddComponentParameter(17, "Visible", ShowEditButton);
            builder.CloseComponent();
        }

        // Cancel needs both a bound handler and Edit mode; in any other mode it is left out
        // entirely.
        if (OnCancelClick.HasDelegate && CurrentMode == FormMode.Edit)
        {
            builder.OpenComponent<RadzenButton>(18);
            builder.AddComponentParameter(19, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
            builder.AddComponentParameter(20, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(21, "Icon", "cancel");
            builder.AddComponentParameter(22, "Text", CancelButtonText);
            builder.AddComponentParameter(23, "Disabled", Disabled);
            builder.AddComponentParameter(24, "Visible", ShowCancelButton);
            builder.CloseComponent();
        }

        // Extra buttons from the parent go after cancel, inside the left group.
        if (ButtonsPanel != null)
        {
            builder.AddContent(25, ButtonsPanel);
        }

        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n        \r\n        ");

        // Right group, pushed to the far side by justify-content-between.
        builder.OpenElement(27, "div");

        if (OnDeleteClick.HasDelegate)
        {
            builder.OpenComponent<RadzenButton>(28);
            builder.AddComponentParameter(29, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClick));
            builder.AddComponentParameter(30, "ButtonStyle", ButtonStyle.Danger);
            builder.AddComponentParameter(31, "Icon", "delete");
            builder.AddComponentParameter(32, "Text", DeleteButtonText);
            builder.AddComponentParameter(33, "Disabled", Disabled);
            builder.AddComponentParameter(34, "Visible", ShowDeleteButton);
            builder.CloseComponent();
        }

        // Close has no Show flag, so it is visible whenever a handler is bound.
        if (OnCloseClick.HasDelegate)
        {
            builder.OpenComponent<RadzenButton>(35);
            builder.AddComponentParameter(36, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClick));
            builder.AddComponentParameter(37, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(38, "Icon", "close");
            builder.AddComponentParameter(39, "Text", CloseButtonText);
            builder.AddComponentParameter(40, "Disabled", Disabled);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        if (CascadedEditContext != null)
        {
            CascadedEditContext.OnFieldChanged += HandleFieldChanged;
        }
    }

    /// <summary>
    /// Validate runs every validator on the model and refreshes messages, while IsModified is true
    /// once any field has changed. A valid but untouched form therefore still counts as invalid.
    /// </summary>
    private void HandleFieldChanged(object sender, Microsoft.AspNetCore.Components.Forms.FieldChangedEventArgs e)
    {
        if (CascadedEditContext != null)
        {
            // Estos 2 comandos me comprueban que todo sea válido para poder habilitar el botón de guardar
            formInvalid = !CascadedEditContext.Validate() || !CascadedEditContext.IsModified();
            // Needed because the event comes from the EditContext rather than from a UI event on
            // this component, so no re-render would follow on its own.
            StateHasChanged();
        }
    }
}
