// Stand-in for the data the university back end shares across areas, which can't be had here:
// academic years, campus with their buildings and rooms, and people's photos, read from seed.json.
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Server;

public sealed partial class Store
{
    public List<CursoDTO> CursosAcademicos { get; set; } = [];
    public List<CampusDTO> Campus { get; set; } = [];
    public List<Foto> Fotos { get; set; } = [];

    /// <summary>
    /// The person's photo as base64 PNG, or null when there is none. The header asks with the
    /// document number alone (numero_documento), the pages with the whole document.
    /// </summary>
    public string? Foto(int tipo_documento, string? documento)
    {
        var completo = Usuarios.FirstOrDefault(u => u.tipo_documento == tipo_documento && u.numero_documento == documento)?.documento ?? documento;
        return Fotos.FirstOrDefault(f => f.tipo_documento == tipo_documento && f.documento == completo)?.png;
    }
}

/// <summary>The photo of the person with that document, as base64 PNG.</summary>
public record Foto(int tipo_documento, string documento, string png);
