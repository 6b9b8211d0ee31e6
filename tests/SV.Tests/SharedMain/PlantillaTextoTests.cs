/*
 * Checks how ToString(template) fills a template from an object's properties. A name in braces
 * takes the property's value, with an optional format or alignment, and a dotted path reaches
 * nested objects. @foreach repeats its section for each item of a list, and names that match no
 * property stay as written.
 */
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Tests.SharedMain;

public class PlantillaTextoTests
{
    public class Linea : BaseDTO { public string? Texto { get; set; } }
    public class CursoT : BaseDTO { public string? Nombre { get; set; } }
    public class Ficha : BaseDTO
    {
        /// <summary>
        /// The defaults are the data the templates read; Apellido stays null to show that a null
        /// value fills as empty.
        /// </summary>
        public string? Nombre { get; set; } = "Ana";
        public string? Apellido { get; set; }
        public DateTime Fecha { get; set; } = new(2024, 6, 30);
        public CursoT? Curso { get; set; } = new() { Nombre = "Mates" };
        public List<Linea>? Lineas { get; set; } = [new() { Texto = "a" }, new() { Texto = "b" }];
    }

    /// <summary>
    /// {Nombre,5} pads "Ana" on the left to five characters, giving "  Ana". A null template
    /// returns null.
    /// </summary>
    [Theory]
    [InlineData("Hola {Nombre}.", "Hola Ana.")]
    [InlineData("{Fecha:yyyy-MM-dd}|{Nombre,5}", "2024-06-30|  Ana")]
    [InlineData("[{Apellido}] {Desconocido}", "[] {Desconocido}")]
    [InlineData("{Curso.Nombre}", "Mates")]
    [InlineData("@foreach {Lineas}<{Texto}>@endforeach", "<a><b>")]
    [InlineData(null, null)]
    public void BaseDTO_ToString_FillsTemplateFromProperties(string? template, string? expected)
        => Assert.Equal(expected, new Ficha().ToString(template!));

    // The template forms preview SolicitudConvocatoriaExtraordinariaDTO, which is not a BaseDTO,
    // so they go through the ObjectExtensions.ToString(object, string) extension.
    [Fact]
    public void TemplatePreview_FillsSolicitudThroughObjectExtensions()
    {
        var s = new SolicitudConvocatoriaExtraordinariaDTO { nombre = "Ana", fecha = new(2024, 6, 30) };
        // apellido2 is unset and fills as empty, while otro matches no property and stays as
        // written.
        Assert.Equal("Ana 2024-06-30 [] {otro}", s.ToString("{nombre} {fecha:yyyy-MM-dd} [{apellido2}] {otro}"));
    }
}
