using MiniExcelLibs.Attributes;

namespace SV.SharedMain.DTO.Export;

/// <summary>
/// One enrolled subject as a row of the enrolments spreadsheet, with the year and plan it belongs to.
/// </summary>
public class MatriculaExportDTO
{
    [ExcelColumn(Name = "Curso", Index = 0, Width = 16)]
    public string? Curso { get; set; }
    [ExcelColumn(Name = "Plan", Index = 1, Width = 40)]
    public string? Plan { get; set; }
    [ExcelColumn(Name = "Código", Index = 2, Width = 10)]
    public string? Codigo { get; set; }
    [ExcelColumn(Name = "Asignatura", Index = 3, Width = 40)]
    public string? Asignatura { get; set; }
    [ExcelColumn(Name = "Créditos", Index = 4, Width = 10)]
    public string? Creditos { get; set; }
    [ExcelColumn(Name = "Tipo", Index = 5, Width = 20)]
    public string? Tipo { get; set; }
    [ExcelColumn(Name = "Convocatorias", Index = 6, Width = 14)]
    public string? Convocatorias { get; set; }
    [ExcelColumn(Name = "Nº matrículas", Index = 7, Width = 14)]
    public string? Matriculas { get; set; }
}
