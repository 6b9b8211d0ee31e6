/*
 * Renders an application's legal clauses course by course as collapsed panels, with a count of
 * obligatory clauses still unaccepted beside the title. Until the parent supplies Aplicacion, only
 * a loading component is shown. Each panel header holds a switch bound to the clause's aceptada
 * flag, plus badges for irrevocable and obligatory clauses; the body shows the clause text.
 * Flipping a switch writes the flag into the shared DTO and calls ToggleAceptada. That method
 * tells the parent through AplicacionChanged, saves the choice with the HTTP service and, if
 * saving fails, restores the flag and tells the parent again.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.Client.Shared;
using SV.Client.Shared.TALDALIOComponents;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;

namespace SV.Client.Pages.ClausulasLegales;

public class MisClausulasComponent : ComponentBase
{
    [Inject] private NotificationService notificationService { get; set; } = null!;
    [Inject] private MisAplicacionesHttpService service { get; set; } = null!;
    [Inject] TooltipService tooltipService { get; set; } = null!;
    [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

    [Parameter] public string? Title { get; set; }
    [Parameter] public MiAplicacionDTO Aplicacion { get; set; } = null!;
    [Parameter] public EventCallback<MiAplicacionDTO> AplicacionChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Aplicacion is null)
        {
            builder.OpenComponent<LoadingComponent>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "h3");
        builder.AddContent(2, Title ?? (string)Loc["Cláusulas legales"]);
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "badge rounded-pill bg-info ml-2");
        // Sum over nullable counts skips nulls, so a course whose Clausulas is null adds nothing;
        // courses with 2 and 1 pending obligatory clauses show 3. If Cursos is null, the whole
        // value is null and the badge shows only the word.
        builder.AddContent(5, Aplicacion.Cursos?.Sum(c => c.Clausulas?.Count(cl => cl.obligatoria && !cl.aceptada)));
        builder.AddMarkupContent(6, " ");
        builder.AddContent(7, (string)Loc["pendientes"]);
        builder.CloseElement();
        builder.CloseElement();

        if (Aplicacion.Cursos is null)
            return;

        foreach (var curso in Aplicacion.Cursos)
        {
            // The course name is shown as a heading only when there are several courses; a single
            // course needs no separation.
            if (Aplicacion.Cursos.Count > 1)
            {
                builder.OpenElement(8, "h3");
                builder.AddAttribute(9, "class", "mt-3 p-2 text-right");
                builder.AddContent(10, curso.des1_curso);
                builder.CloseElement();
            }

            // A course with null Clausulas lists no clauses, as in the counter above.
            if (curso.Clausulas is null)
                continue;

            foreach (var clausula in curso.Clausulas)
            {
                builder.OpenComponent<RadzenPanel>(11);
                builder.AddAttribute(12, "AllowCollapse", true);
                builder.AddAttribute(13, "Collapsed", true);
                builder.AddAttribute(14, "class", "p-0 mt-3");
                builder.AddAttribute(15, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenElement(16, "div");
                    header.AddAttribute(17, "class", "d-flex flex-row");

                    header.OpenComponent<RadzenSwitch>(18);
                    header.AddAttribute(19, "Style", "display:block;");
                    // Once an irrevocable clause is accepted, the switch is locked so it cannot be
                    // revoked; before acceptance it stays usable.
                    header.AddAttribute(20, "Disabled", clausula.aceptada && clausula.irevocable);
                    // Each foreach iteration captures its own curso and clausula, so every
                    // switch's callback saves the clause it belongs to.
                    header.AddAttribute(21, "Change", EventCallback.Factory.Create<bool>(this, args => ToggleAceptada(args, Aplicacion.cod_aplicacion, curso.cod_curso, clausula)));
                    header.AddAttribute(22, "Value", clausula.aceptada);
                    // Writes the switch's new value straight into the DTO shared with the parent;
                    // ToggleAceptada undoes this write if the server rejects it.
                    header.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => clausula.aceptada = value));
                    header.AddAttribute(24, "ValueExpression", (Expression<Func<bool>>)(() => clausula.aceptada));
                    header.CloseComponent();

                    header.OpenElement(25, "p");
                    header.AddAttribute(26, "class", "ml-2 mr-2");
                    header.AddContent(27, clausula.des1_clausula);
                    header.CloseElement();

                    header.OpenElement(28, "div");
                    header.OpenComponent<TALDALIOTooltip>(29);
                    header.AddAttribute(30, "Text", (string)Loc["Esta cláusula no es revocable. Una vez que se pulse sobre el botón para aceptarla no se podrá revocar."]);
                    header.AddAttribute(31, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<RadzenBadge>(32);
                        tooltip.AddAttribute(33, "BadgeStyle", BadgeStyle.Info);
                        // The tooltip explaining that acceptance is final is attached to a badge
                        // that appears only for irrevocable clauses.
                        tooltip.AddAttribute(34, "Visible", clausula.irevocable);
                        tooltip.AddAttribute(35, "Style", "padding: 7px;background-color:#078e26;");
                        tooltip.AddAttribute(36, "Text", (string)Loc["No revocable"]);
                        tooltip.CloseComponent();
                    }));
                    header.CloseComponent();
                    header.AddMarkupContent(37, " ");
                    header.OpenComponent<RadzenBadge>(38);
                    header.AddAttribute(39, "BadgeStyle", BadgeStyle.Danger);
                    header.AddAttribute(40, "Visible", clausula.obligatoria);
                    header.AddAttribute(41, "Style", "padding: 7px;background-color:#b30033;");
                    header.AddAttribute(42, "Text", (string)Loc["Obligatoria"]);
                    header.CloseComponent();
                    header.CloseElement();

                    header.CloseElement();
                }));
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenElement(44, "div");
                    body.AddAttribute(45, "style", "white-space:normal");
                    // Casting to MarkupString renders cuerpo as raw HTML instead of HTML-encoded
                    // text.
                    body.AddContent(46, (MarkupString)clausula.cuerpo);
                    body.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
    }

    private void RowRender(RowRenderEventArgs<MiClausulaDTO> args)
    {
        args.Attributes.Add("style", "font-weight: " + (args.Data.aceptada ? "bold" : "normal") + ";");
    }

    /// <summary>
    /// The parent is notified before the server call, so it reflects the user's choice at once. On
    /// failure the flag is set back to !value and the parent is notified a second time to show the
    /// restored state. Both outcomes show a three-second notification naming the clause and the
    /// action.
    /// </summary>
    private async Task ToggleAceptada(bool value, int cod_aplicacion, int cod_curso, MiClausulaDTO clausula)
    {
        await AplicacionChanged.InvokeAsync(Aplicacion);
        var result = await service.ToggleClausulaAceptadaAsync(cod_aplicacion, cod_curso, clausula.cod_clausula, value);
        // The label follows the requested value, so a failed accept reads "ERROR: <clause>
        // ACEPTADA".
        var accion = (string)(value ? Loc["ACEPTADA"] : Loc["REVOCADA"]);
        if (!result.Ok)
        {
            notificationService.Notify(NotificationSeverity.Error, "ERROR: " + clausula.des1_clausula + " " + accion, duration: 3000);
            clausula.aceptada = !value;
            await AplicacionChanged.InvokeAsync(Aplicacion);
        }
        else
        {
            notificationService.Notify(NotificationSeverity.Success, clausula.des1_clausula + " " + accion, duration: 3000);
        }
    }
}
