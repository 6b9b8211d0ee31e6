// Stand-in for the back end's document generator, which can't be had here: a one-page PDF of
// plain text lines, enough for the files the client downloads to open in a PDF reader.
using System.Text;

namespace SV.Server;

public static class Pdf
{
    /// <summary>One A4 page with each line in Helvetica, top to bottom; accents in WinAnsi.</summary>
    public static byte[] Texto(params string[] lineas)
    {
        var contenido = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
        foreach (var linea in lineas)
            contenido.Append('(').Append(linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
        contenido.Append("ET");
        var latin1 = Encoding.Latin1;
        var stream = latin1.GetBytes(contenido.ToString());

        string[] objetos =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
        ];
        using var pdf = new MemoryStream();
        void Escribir(string texto) => pdf.Write(latin1.GetBytes(texto));
        var posiciones = new List<long>();
        Escribir("%PDF-1.4\n");
        for (int i = 0; i < objetos.Length; i++)
        {
            posiciones.Add(pdf.Position);
            Escribir($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
        }
        posiciones.Add(pdf.Position);
        Escribir($"5 0 obj\n<< /Length {stream.Length} >>\nstream\n");
        pdf.Write(stream);
        Escribir("\nendstream\nendobj\n");
        long xref = pdf.Position;
        Escribir($"xref\n0 {posiciones.Count + 1}\n0000000000 65535 f \n");
        foreach (var p in posiciones) Escribir($"{p:D10} 00000 n \n");
        Escribir($"trailer\n<< /Size {posiciones.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return pdf.ToArray();
    }
}
