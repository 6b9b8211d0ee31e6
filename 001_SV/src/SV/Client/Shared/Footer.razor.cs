using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SV.Client.Services;
namespace SV.Client.Shared
{
    public class Footer : ComponentBase
    {
        /// <summary>
        /// Plain HTML built from concatenated literals, including the line breaks and indentation
        /// whitespace inside it. The icons use fa class names, so they only appear if a stylesheet
        /// defining those classes is loaded. All other footer styling likewise depends on classes
        /// defined outside this component.
        /// </summary>
        private const string Contenido =
            "<footer class=\"footer\"><div class=\"footer-links container-fluid\"><div class=\"row\"><div class=\"col-12 col-md-6 text-white\"><ul class=\"list-unstyled\">" +
            "<li><span class=\"footer-title\">Universidad de Ejemplo</span></li>\r\n\r\n" +
            "                    <li><span class=\"footer-subapartado\">C/ Mayor, 1</span></li>\r\n" +
            "                    <li><span class=\"footer-subapartado\">00000 Ciudad Ejemplo</span></li>\r\n" +
            "                    <li><span class=\"footer-subapartado\">Tfno. 900 00 00 00</span></li>\r\n" +
            "                    <li><span class=\"footer-subapartado\">Fax: 900 00 00 01</span></li></ul></div>\r\n" +
            "            <div class=\"col-12 col-md-6 text-right text-white\"><div class=\"footer-social-wrapper\"><p><small>Conecta con la universidad</small></p>" +
            "<a href=\"https://www.instagram.com/universidad_ejemplo/\" aria-label=\"Instagram\"><span class=\"fa fa-instagram\" title=\"Instagram\"></span></a>" +
            "<a href=\"http://twitter.com/#!/universidad_ejemplo\" aria-label=\"Twitter\"><span class=\"fa fa-twitter\" title=\"Twitter\"></span></a>" +
            "<a href=\"http://www.facebook.com/universidad.ejemplo\" aria-label=\"Facebook\"><span class=\"fa fa-facebook\" title=\"Facebook\"></span></a>" +
            "<a href=\"https://www.linkedin.com/company/universidad-ejemplo\" aria-label=\"Linkedin\"><span class=\"fa fa-linkedin\" title=\"Linkedin\"></span></a>" +
            "<a href=\"https://www.youtube.com/user/UniversidadEjemploVideos\" aria-label=\"Youtube\"><span class=\"fa fa-youtube\" title=\"Youtube\"></span></a>" +
            "<a href=\"https://www.flickr.com/photos/universidad_ejemplo\" aria-label=\"Flickr\"><span class=\"fa fa-flickr\" title=\"Flickr\"></span></a>" +
            "</div></div></div></div>\r\n\r\n" +
            "    <div class=\"footer-copyrigth container-fluid\"><div class=\"text-dark\"><div class=\"pull-left sub-footer-copyright\"><p>\r\n" +
            "                    © Universidad de Ejemplo.<br><a href=\"/legal/informacion-legal/aviso-legal\">Aviso legal</a> | <a href=\"/legal/informacion-legal/detalle-politica-cookies\">Cookies</a> | <a href=\"/legal/informacion-legal/proteccion-datos\">Datos personales</a>.<br>\r\n" +
            "                    <a href=\"https://www.universidad-ejemplo.example/legal/accesibilidad\">Declaración de accesibilidad</a> y <a href=\"https://www.universidad-ejemplo.example/es/legal/accesibilidad/mapaweb\"> Mapa web</a></p></div></div></div></footer>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AddMarkupContent inserts the string as raw markup without HTML-encoding it, so any
            // edit to the constant must remain well-formed HTML. Because the content never
            // changes, every render produces the same single frame at sequence 0.
            builder.AddMarkupContent(0, Contenido);
        }
    }
}
