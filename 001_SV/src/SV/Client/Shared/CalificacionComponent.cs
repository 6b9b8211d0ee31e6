/*
 * Turns a grade string into a coloured Bootstrap badge inside an h5. The sobresaliente group is
 * green, notable/bien and aprobado share the info colour, suspenso is red and anything else is
 * grey. The label shown is Text when it is non-null, otherwise Value itself.
 */
using Humanizer.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;


namespace SV.Client.Shared
{
    public partial class CalificacionComponent : ComponentBase
    {
        [Parameter]
        public string Value { get; set; }
        [Parameter]
        public string Text { get; set; }

        /// <summary>
        /// Matching uses Enumerable.Contains with the default string equality, which is exact and
        /// case-sensitive. "APROBADO" matches, but "Aprobado" or "APROBADO " falls through to the
        /// grey badge. Each accepted spelling therefore needs its own entry, as in sobresalientes.
        /// </summary>
        string[] aprobados = new string[] { "APROBADO" };
        string[] notables = new string[] { "NOTABLE", "BIEN" };
        string[] sobresalientes = new string[] { "SOBRESALIENTE", "MAT. HONOR", "MATRICULA HONOR", "MATRÍCULA HONOR", "MATRICULA DE HONOR" };
        string[] suspensos = new string[] { "SUSPENSO" };

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // A null Value matches no list and ends in the grey branch, where Text ?? Value shows
            // nothing if Text is also null. Example: Value "MATRÍCULA HONOR" with Text null gives
            // a green badge reading "MATRÍCULA HONOR". Value "BIEN" with Text "7.5" gives an info
            // badge reading "7.5".
            if (sobresalientes.Contains(Value))
            {
                __builder.OpenElement(0, "h5");
                __builder.AddAttribute(1, "class", "m-0");
                __builder.OpenElement(2, "span");
                __builder.AddAttribute(3, "class", "badge bg-success text-white p-2");
                __builder.AddContent(4, Text ?? Value);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (notables.Contains(Value))
            {
                __builder.OpenElement(5, "h5");
                __builder.AddAttribute(6, "class", "m-0");
                __builder.OpenElement(7, "span");
                __builder.AddAttribute(8, "class", "badge bg-info text-white p-2");
                __builder.AddContent(9, Text ?? Value);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (aprobados.Contains(Value))
            {
                __builder.OpenElement(10, "h5");
                __builder.AddAttribute(11, "class", "m-0");
                __builder.OpenElement(12, "span");
                __builder.AddAttribute(13, "class", "badge bg-info text-white p-2");
                __builder.AddContent(14, Text ?? Value);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (suspensos.Contains(Value))
            {
                __builder.OpenElement(15, "h5");
                __builder.AddAttribute(16, "class", "m-0");
                __builder.OpenElement(17, "span");
                __builder.AddAttribute(18, "class", "badge bg-danger text-white p-2");
                __builder.AddContent(19, Text ?? Value);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(20, "h5");
                __builder.AddAttribute(21, "class", "m-0");
                __builder.OpenElement(22, "span");
                __builder.AddAttribute(23, "class", "badge bg-secondary text-white p-2");
                __builder.AddContent(24, Text ?? Value);
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

    }
}
