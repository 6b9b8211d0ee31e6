// Stand-in for the university back end's database, which can't be had here: the collections of
// seed.json held in memory. Each area adds its collection here and its records to seed.json.
using System.Security.Claims;
using System.Text.Json;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Server;

/// <summary>
/// In-memory store, one per app instance. Read and change it only inside <see cref="Con{T}"/>,
/// which holds the store's lock.
/// </summary>
public sealed partial class Store
{
    public List<UsuarioDTO> Usuarios { get; set; } = [];
    public List<MenuItemDTO> Menu { get; set; } = [];
    public List<AplicacionDTO> Aplicaciones { get; set; } = [];
    public List<ClausulaAceptada> ClausulasAceptadas { get; set; } = [];

    private readonly object sync = new();

    public static Store Load(string path) =>
        JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))
        ?? throw new InvalidDataException($"{path} holds no store");

    public T Con<T>(Func<Store, T> accion)
    {
        lock (sync) return accion(this);
    }

    public UsuarioDTO? Usuario(string? usuario) =>
        Usuarios.FirstOrDefault(u => string.Equals(u.usuario, usuario, StringComparison.OrdinalIgnoreCase));

    /// <summary>The stored user behind the principal's uid claim (the impersonated one while impersonating).</summary>
    public UsuarioDTO? Usuario(ClaimsPrincipal user) => Usuario(user.FindFirst("uid")?.Value);
}

/// <summary>A clause that a user accepted for one course of one application.</summary>
public record ClausulaAceptada(string usuario, int cod_aplicacion, int cod_curso, int cod_clausula);
