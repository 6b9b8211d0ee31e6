/*
 * Runs custom validation attributes through the standard DataAnnotations validator, using small
 * nested models. Each theory row builds one model and passes it to Check, which expects either no
 * result or exactly one with the given message. The rows fix the exact message texts the
 * attributes produce.
 */
using System.ComponentModel.DataAnnotations;
using TALDALIO.DataAnnotation;

namespace SV.Tests.SharedMain;

public class DataAnnotationTests
{
    /// <summary>
    /// Only numero carries the attribute, but the result depends on id_tipo_documento: the same
    /// invalid NIF fails under type 1 and passes under type 2.
    /// </summary>
    class Doc { public int id_tipo_documento { get; set; } [DocumentoId] public string? numero { get; set; } }
    class Nuss { [NUSS] public string? nuss { get; set; } }
    class Rango
    {
        /// <summary>
        /// The expected messages name both properties, so the attribute reads the named sibling.
        /// Min equal to Max fails, while AllowEquality lets Inicio equal Fin.
        /// </summary>
        [LessThan(nameof(Max))] public int Min { get; set; }
        public int Max { get; set; }
        [LessThan(nameof(Fin), AllowEquality = true)] public DateTime Inicio { get; set; }
        public DateTime Fin { get; set; }
    }
    /// <summary>
    /// {0} and {1} become the property name and the minimum 2, giving "Items: al menos 2". A null
    /// list passes.
    /// </summary>
    class Lista { [HasValues(2, ErrorMessage = "{0}: al menos {1}")] public List<string>? Items { get; set; } }
    class Cond
    {
        public int Tipo { get; set; }
        /// <summary>
        /// A is required only when Tipo is 2, and a whitespace string counts as missing. B is
        /// required unless Tipo is 1 or 2, so the int default 0 fails and 5 passes.
        /// </summary>
        [RequiredConditional(PropertyName = nameof(Tipo), InValues = new object[] { 2 }, ErrorMessage = "A")]
        public string? A { get; set; }
        [RequiredConditional(PropertyName = nameof(Tipo), NotInValues = new object[] { 1, 2 }, ErrorMessage = "B")]
        public int B { get; set; }
    }

    // Validates as the forms do; expects no error, or exactly one with this message (and member).
    static void Check(object model, string? error, string? member = null)
    {
        var results = new List<ValidationResult>();
        // Passing true makes the validator run every attribute; otherwise only [Required] is
        // checked and these attributes would never run.
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        if (error == null) { Assert.Empty(results); return; }
        var r = Assert.Single(results);
        Assert.Equal(error, r.ErrorMessage);
        // The single member name must be the decorated property.
        if (member != null) Assert.Equal(member, Assert.Single(r.MemberNames));
    }

    // NIF letter: 12345678 % 23 = 14 -> Z. NIE: X=0, Z=2 prefix: 1234567 % 23 -> L, 21234567 % 23 -> R.
    // CIF B1234567: odd positions doubled (digit sums) + even = 26 -> control 4; 2818015 -> 6 = F;
    // 1234569 -> 0 = J.
    [Theory]
    [InlineData(1, "12345678Z", null)]
    [InlineData(1, "12345678A", "NIF incorrecto (Formato 8 digitos y una leta)")]
    [InlineData(5, "X1234567L", null)]
    [InlineData(5, "Z1234567R", null)]
    [InlineData(5, "X1234567A", "NIE incorrecto")]
    [InlineData(10, "B12345674", null)]
    [InlineData(10, "Q2818015F", null)]
    [InlineData(10, "Q1234569J", null)]
    [InlineData(10, "B12345675", "CIF incorrecto")]
    [InlineData(10, "B1234567", "CIF incorrecto")]
    [InlineData(2, "12345678A", null)]
    public void DocumentoId_ChecksNumberByDocumentType(int tipo, string numero, string? error)
        => Check(new Doc { id_tipo_documento = tipo, numero = numero }, error, nameof(Doc.numero));

    // 2812345678 % 97 = 40; user number below 10000000: (28 * 10000000 + 1234567) % 97 = 42.
    [Theory]
    [InlineData("281234567840", null)]
    [InlineData("280123456742", null)]
    [InlineData("", null)]
    [InlineData("281234567841", "NUSS incorrecto")]
    [InlineData("28123456784", "Formato incorrecto (ppddddddddcc), deben ser 12 dígitos")]
    public void NUSS_ChecksFormatAndControlDigits(string nuss, string? error)
        => Check(new Nuss { nuss = nuss }, error, nameof(Nuss.nuss));

    [Theory]
    [InlineData(1, 2, 0, null)]
    [InlineData(2, 2, 0, "Min must be less than Max.")]
    [InlineData(1, 2, 1, "Inicio must be less than or equal to Fin.")]
    public void LessThan_ComparesNumbersAndDates(int min, int max, int diasInicioTrasFin, string? error)
    {
        // A fixed end date keeps the rows repeatable, and a day offset of 0 tests the equality
        // case.
        var fin = new DateTime(2024, 6, 30);
        Check(new Rango { Min = min, Max = max, Fin = fin, Inicio = fin.AddDays(diasInicioTrasFin) }, error);
    }

    [Theory]
    [InlineData(2, null)]
    [InlineData(1, "Items: al menos 2")]
    [InlineData(null, null)]
    public void HasValues_RequiresMinimumCount(int? count, string? error)
        => Check(new Lista { Items = count is int n ? Enumerable.Repeat("x", n).ToList() : null }, error, nameof(Lista.Items));

    [Theory]
    [InlineData(2, "x", 0, null, null)]
    [InlineData(2, " ", 0, "A", "A")]
    [InlineData(3, null, 5, null, null)]
    [InlineData(3, null, 0, "B", "B")]
    public void RequiredConditional_RequiresByInAndNotInValues(int tipo, string? a, int b, string? error, string? member)
        => Check(new Cond { Tipo = tipo, A = a, B = b }, error, member);
}
