/*
 * Renders a certificate image at Height pixels. When Value is false the plain image is shown with
 * no title; otherwise the image comes from Color, with "_tmp" inserted when ValueTemporal is set,
 * and title and alt come from titulo.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SV.Client.Shared
{
    public class TALDALIOCertifica : ComponentBase
    {
        public enum CertColor { Gold, Silver, Bronce };


        [Parameter]
        public bool Value { get; set; } = false;
        [Parameter]
        public bool ValueTemporal { get; set; } = false;
        [Parameter]
        public int Height { get; set; } = 150;
        [Parameter]
        public CertColor Color { get; set; }

        [Parameter]
        public string Texto { get; set; } = "";

        /// <summary>
        /// For example, Value true, Texto "B1" and ValueTemporal true give "Obtiene B1 (Pendiente
        /// CCD)".
        /// </summary>
        private string titulo => (Value ? "Obtiene " : "NO obtiene ") + Texto + (ValueTemporal ? " (Pendiente CCD)" : "");
        /// <summary>
        /// The entries are format strings whose {0} takes the "_tmp" suffix; the Bronce entry has
        /// no placeholder, so bronze never gets a pending variant.
        /// </summary>
        private Dictionary<CertColor, string> imageColor = new Dictionary<CertColor, string>{
            {CertColor.Gold, "img/certifica_gold{0}.svg"},
            {CertColor.Silver, "img/certifica_silver{0}.svg"},
            {CertColor.Bronce, "img/certifica_bronce.svg"}
        };

        private string imgUrl
        {
            get
            {
                // Silver with ValueTemporal gives "img/certifica_silver_tmp.svg"; a Color value
                // not in the dictionary falls back to "img/certifica.svg".
                var img = string.Format(imageColor.ContainsKey(Color) ? imageColor[Color] : "img/certifica.svg", ValueTemporal ? "_tmp" : "");
                return img;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This branch ignores Color and ValueTemporal and sets no title or alt.
            if (!Value)
            {
                builder.OpenElement(0, "img");
                builder.AddAttribute(1, "src", "img/certifica.svg");
                builder.AddAttribute(2, "class", "img-fluid");
                builder.AddAttribute(3, "style", $"height: {Height}px");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(4, "img");
                builder.AddAttribute(5, "src", imgUrl);
                builder.AddAttribute(6, "class", "img-fluid");
                builder.AddAttribute(7, "style", $"height: {Height}px");
                builder.AddAttribute(8, "title", titulo);
                builder.AddAttribute(9, "alt", titulo);
                builder.CloseElement();
            }
        }
    }
}
