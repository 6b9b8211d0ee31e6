// Stand-in for the back end's document generator, which can't be had here: a one-page PDF of plain
// text lines (Helvetica, WinAnsi), enough for the client's previews and downloads.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SV.Server;

public static partial class Pdf
{
    /// <summary>A PDF with one page that shows the given lines, top to bottom.</summary>
    public static byte[] Texto(IEnumerable<string> lineas)
    {
        var contenido = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
        foreach (var linea in lineas.Take(55))
            contenido.Append('(').Append(Escapar(linea)).Append(") '\n");
        contenido.Append("ET");
        var stream = Latin1(contenido.ToString());

        string[] objetos =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {stream.Length} >>\nstream\n",
        ];
        using var pdf = new MemoryStream();
        Escribir(pdf, "%PDF-1.4\n");
        var posiciones = new List<long>();
        for (int i = 0; i < objetos.Length; i++)
        {
            posiciones.Add(pdf.Position);
            Escribir(pdf, $"{i + 1} 0 obj\n{objetos[i]}");
            if (i == objetos.Length - 1)
            {
                pdf.Write(stream);
                Escribir(pdf, "\nendstream");
            }
            Escribir(pdf, "\nendobj\n");
        }
        long xref = pdf.Position;
        Escribir(pdf, $"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
        foreach (var p in posiciones) Escribir(pdf, $"{p:D10} 00000 n \n");
        Escribir(pdf, $"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return pdf.ToArray();
    }

    /// <summary>The text of an HTML fragment as lines: block ends break lines, tags go, entities are decoded.</summary>
    public static IEnumerable<string> LineasDeHtml(string? html)
    {
        var texto = SaltoHtml().Replace(html ?? "", "\n");
        texto = WebUtility.HtmlDecode(EtiquetaHtml().Replace(texto, ""));
        return texto.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)
            .SelectMany(l => l.Chunk(90).Select(c => new string(c)));
    }

    private static string Escapar(string linea) =>
        linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

    private static byte[] Latin1(string texto) => Encoding.Latin1.GetBytes(texto);

    private static void Escribir(Stream s, string texto) => s.Write(Latin1(texto));

    [GeneratedRegex(@"<br\s*/?>|</(p|div|h\d|li|tr)>", RegexOptions.IgnoreCase)]
    private static partial Regex SaltoHtml();

    [GeneratedRegex("<[^>]*>")]
    private static partial Regex EtiquetaHtml();
}
