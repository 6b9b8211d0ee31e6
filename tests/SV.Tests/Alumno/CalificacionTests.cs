using Bunit;
using SV.Client.Shared;

namespace SV.Tests.Alumno;

public class CalificacionTests : BunitContext
{
    // The grade's word picks the badge colour; the text shown is Text when given.
    [Theory]
    [InlineData("MATRICULA DE HONOR", "bg-success")]
    [InlineData("NOTABLE", "bg-info")]
    [InlineData("APROBADO", "bg-info")]
    [InlineData("SUSPENSO", "bg-danger")]
    [InlineData("Aprobado", "bg-secondary")]
    public void Calificacion_colours_the_grade(string calificacion, string clase)
    {
        var cut = Render<CalificacionComponent>(p => p.Add(c => c.Value, calificacion).Add(c => c.Text, "7.5"));
        Assert.Contains(clase, cut.Find("span").ClassList);
        Assert.Equal("7.5", cut.Find("span").TextContent);
    }
}
