// Stand-in for the university back end's administration services, which can't be had here: the
// catalogues of legal clauses, courses and applications (api/clausulaslegales/{entity}), roles
// and users with their OData-style lists (apiodata/...), a user's roles and the Excel files of both.
// Every write changes the store; applications keep their copies of courses and clauses in step.
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.Exceptions;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using MiniExcelLibs;
using Radzen;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Server.Endpoints;

public static class AdministradorEndpoints
{
    public static void MapAdministradorEndpoints(this WebApplication app)
    {
        var admin = app.MapGroup("").RequireAuthorization(p => p.RequireRole("admin"));

        Catalogo(admin, "clausulas", s => s.Clausulas, c => c.cod_clausula, (c, id) => c.cod_clausula = id, (s, clausula, borrada) =>
        {
            // The applications' copies keep their own flags (active, mandatory, irrevocable).
            foreach (var curso in s.Aplicaciones.SelectMany(a => a.Cursos ?? []))
            {
                if (borrada) curso.Clausulas?.RemoveAll(c => c.cod_clausula == clausula.cod_clausula);
                else foreach (var copia in curso.Clausulas?.Where(c => c.cod_clausula == clausula.cod_clausula) ?? [])
                    (copia.id_clausula, copia.des1_clausula, copia.cuerpo) = (clausula.id_clausula, clausula.des1_clausula, clausula.cuerpo);
            }
        });
        Catalogo(admin, "cursos", s => s.Cursos, c => c.cod_curso, (c, id) => c.cod_curso = id, (s, curso, borrado) =>
        {
            foreach (var aplicacion in s.Aplicaciones)
            {
                if (borrado) aplicacion.Cursos?.RemoveAll(c => c.cod_curso == curso.cod_curso);
                else foreach (var copia in aplicacion.Cursos?.Where(c => c.cod_curso == curso.cod_curso) ?? [])
                    (copia.id_curso, copia.des1_curso, copia.activo) = (curso.id_curso, curso.des1_curso, curso.activo);
            }
        });
        Catalogo(admin, "aplicaciones", s => s.Aplicaciones, a => a.cod_aplicacion, (a, id) => a.cod_aplicacion = id, (s, aplicacion, borrada) => { });

        admin.MapGet("api/roles", (Store store) => store.Con(s => s.Roles.ToList()));
        admin.MapGet("apiodata/roles", (HttpRequest request, Store store) => Consultar(() => store.Con(s => ConsultaOData.Pagina(s.Roles, request.Query))));
        admin.MapGet("api/roles/excel", (HttpRequest request, Store store) => Consultar(() =>
            Excel(store.Con(s => ConsultaOData.Exportar(s.Roles, request.Query).Select(r => new { r.Id, r.Name, r.EsAsignable }).ToList()), "roles.xlsx")));
        admin.MapGet("api/roles/{id}", (string id, Store store) => store.Con(s =>
            s.Roles.Find(r => r.Id == id) is { } rol
                ? Results.Ok(new RolDTO { Id = rol.Id, Name = rol.Name, EsAsignable = rol.EsAsignable, Usuarios = s.Usuarios.Where(u => TieneRol(u, id)).ToList() })
                : Results.NotFound()));
        admin.MapPost("api/roles", (RolDTO rol, Store store) => store.Con(s =>
        {
            if (string.IsNullOrWhiteSpace(rol.Id) || s.Roles.Exists(r => r.Id == rol.Id)) return Results.BadRequest();
            s.Roles.Add(new RolDTO { Id = rol.Id, Name = rol.Name, EsAsignable = rol.EsAsignable });
            return Results.Ok(rol);
        }));
        admin.MapPut("api/roles/{id}", (string id, RolDTO rol, Store store) => store.Con(s =>
        {
            var guardado = s.Roles.Find(r => r.Id == id);
            if (guardado == null) return Results.NotFound();
            (guardado.Name, guardado.EsAsignable) = (rol.Name, rol.EsAsignable);
            foreach (var copia in s.Usuarios.SelectMany(u => u.Roles ?? []).Where(r => r.Id == id))
                (copia.Name, copia.EsAsignable) = (rol.Name, rol.EsAsignable);
            return Results.Ok(guardado);
        }));
        admin.MapDelete("api/roles/{id}", (string id, Store store) => store.Con(s =>
        {
            if (s.Roles.RemoveAll(r => r.Id == id) == 0) return Results.NotFound();
            s.Usuarios.ForEach(u => u.Roles?.RemoveAll(r => r.Id == id));
            return Results.Ok();
        }));
        // The client sends the user to take out of the role in the DELETE's body.
        admin.MapDelete("api/roles/{id}/usuarios", (string id, [FromBody] UsuarioDTO usuario, Store store) => store.Con(s =>
            s.Usuarios.Find(u => u.idg_riu == usuario.idg_riu) is { } guardado && guardado.Roles?.RemoveAll(r => r.Id == id) > 0
                ? Results.Ok()
                : Results.NotFound()));

        // Looking users up also serves the vicerrectorado's pages (certificate signer, user query).
        app.MapGet("apiodata/usuarios", (HttpRequest request, Store store) => Consultar(() => store.Con(s => ConsultaOData.Pagina(s.Usuarios, request.Query))))
            .RequireAuthorization(p => p.RequireRole("admin", "vicest"));
        admin.MapGet("api/usuarios/{id:long}", (long id, Store store) =>
            store.Con(s => s.Usuarios.Find(u => u.idg_riu == id)) is { } usuario ? Results.Ok(usuario) : Results.NotFound());
        // The roles take effect at the user's next sign-in, which reads them from the store.
        admin.MapPut("api/usuarios/{id:long}/roles", (long id, List<RolDTO> roles, Store store) => store.Con(s =>
        {
            var usuario = s.Usuarios.Find(u => u.idg_riu == id);
            if (usuario == null) return Results.NotFound();
            if (roles.Exists(r => !s.Roles.Exists(g => g.Id == r.Id))) return Results.BadRequest();
            usuario.Roles = roles.Select(r => s.Roles.Find(g => g.Id == r.Id)!)
                .Select(r => new RolDTO { Id = r.Id, Name = r.Name, EsAsignable = r.EsAsignable }).ToList();
            return Results.Ok();
        }));
        admin.MapGet("api/usuarios/excel", (HttpRequest request, Store store) => Consultar(() =>
            Excel(store.Con(s => ConsultaOData.Exportar(s.Usuarios, request.Query).ToList()), "usuarios.xlsx")));
    }

    private static IResult Excel(object filas, string nombre)
    {
        var excel = new MemoryStream();
        excel.SaveAs(filas);
        return Results.File(excel.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", nombre);
    }

    /// <summary>
    /// List, create, update and delete of one catalogue under api/clausulaslegales/{entidad}.
    /// Create and update answer the stored record (PostToAPIAsync/PutToAPIAsync read it back),
    /// delete answers an empty error list (DeleteToAPIAsync reads one); despues runs after each
    /// write, with true after a delete.
    /// </summary>
    private static void Catalogo<T>(RouteGroupBuilder grupo, string entidad, Func<Store, List<T>> lista, Func<T, int> clave,
        Action<T, int> ponerClave, Action<Store, T, bool> despues) where T : class
    {
        string ruta = $"api/clausulaslegales/{entidad}";
        grupo.MapGet(ruta, (Store store) => store.Con(s => lista(s).ToList()));
        grupo.MapPost(ruta, (T item, Store store) => store.Con(s =>
        {
            if (!Valido(item)) return Results.BadRequest();
            ponerClave(item, lista(s).Select(clave).DefaultIfEmpty().Max() + 1);
            lista(s).Add(item);
            despues(s, item, false);
            return Results.Ok(item);
        }));
        grupo.MapPut($"{ruta}/{{id:int}}", (int id, T item, Store store) => store.Con(s =>
        {
            int i = lista(s).FindIndex(x => clave(x) == id);
            if (i < 0) return Results.NotFound();
            if (!Valido(item)) return Results.BadRequest();
            ponerClave(item, id);
            lista(s)[i] = item;
            despues(s, item, false);
            return Results.Ok(item);
        }));
        grupo.MapDelete($"{ruta}/{{id:int}}", (int id, Store store) => store.Con(s =>
        {
            var item = lista(s).Find(x => clave(x) == id);
            if (item == null) return Results.NotFound();
            lista(s).Remove(item);
            despues(s, item, true);
            return Results.Ok(new List<ErrorDTO>());
        }));
    }

    private static bool Valido(object item) => Validator.TryValidateObject(item, new ValidationContext(item), null, true);

    private static bool TieneRol(UsuarioDTO usuario, string rol) => usuario.Roles?.Exists(r => r.Id == rol) == true;

    /// <summary>A query the stand-in can't read is the caller's fault: 400 with the reason.</summary>
    private static IResult Consultar(Func<object> consulta)
    {
        try
        {
            var respuesta = consulta();
            return respuesta as IResult ?? Results.Ok(respuesta);
        }
        catch (FormatException ex)
        {
            return Results.BadRequest(ex.Message);
        }
    }
}

/// <summary>
/// The query options of Radzen's GetODataUri ($filter, $orderby, $top, $skip) applied to a stored
/// list. $filter reads the forms Radzen's grids write for the columns they filter: contains,
/// startswith and endswith calls, eq/ne/lt/le/gt/ge comparisons, tolower(...), not(...), and/or
/// and parentheses, over property names and 'text', number, true/false and null literals.
/// </summary>
public static class ConsultaOData
{
    public static ODataServiceResult<T> Pagina<T>(IEnumerable<T> datos, IQueryCollection query)
    {
        var todos = Aplicar(datos, query).ToList();
        IEnumerable<T> pagina = todos.Skip(int.TryParse(query["$skip"], out int skip) ? skip : 0);
        if (int.TryParse(query["$top"], out int top)) pagina = pagina.Take(top);
        return new ODataServiceResult<T> { Value = pagina.ToList(), Count = todos.Count };
    }

    /// <summary>
    /// A download of what the grid shows: its $filter is the grid's own expression (Radzen's
    /// Query.Filter, "x => ..."), read by System.Linq.Dynamic.Core once GetODataUri's single quotes
    /// are string quotes again. GetODataUri lowercases it all, so the text it is compared with is
    /// lowercased too, as the grid's list compares it; $orderby as in Aplicar.
    /// </summary>
    public static IEnumerable<T> Exportar<T>(IEnumerable<T> datos, IQueryCollection query)
    {
        string filtro = query["$filter"].ToString();
        if (!string.IsNullOrWhiteSpace(filtro))
        {
            try
            {
                var expresion = DynamicExpressionParser.ParseLambda<T, bool>(new ParsingConfig { IsCaseSensitive = false }, false,
                    Regex.Replace(filtro, "'([^']*)'", "\"$1\""));
                datos = datos.Where(((Expression<Func<T, bool>>)new Minusculas().Visit(expresion)).Compile()).ToList();
            }
            catch (ParseException ex)
            {
                throw new FormatException(ex.Message);
            }
        }
        return Aplicar(datos, new QueryCollection(query.Where(q => q.Key != "$filter").ToDictionary(q => q.Key, q => q.Value)));
    }

    /// <summary>Reads each text property of the row in lower case.</summary>
    private sealed class Minusculas : ExpressionVisitor
    {
        protected override Expression VisitMember(MemberExpression node) =>
            node.Type == typeof(string) && node.Expression is ParameterExpression
                ? Expression.Call(typeof(Minusculas).GetMethod(nameof(Bajar))!, node)
                : base.VisitMember(node);

        public static string? Bajar(string? texto) => texto?.ToLowerInvariant();
    }

    /// <summary>$filter and $orderby, without paging.</summary>
    public static IEnumerable<T> Aplicar<T>(IEnumerable<T> datos, IQueryCollection query)
    {
        string filtro = query["$filter"].ToString();
        if (!string.IsNullOrWhiteSpace(filtro))
        {
            var condicion = new Filtro<T>(filtro).Leer();
            datos = datos.Where(x => condicion(x!));
        }
        IOrderedEnumerable<T>? orden = null;
        foreach (var parte in query["$orderby"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var trozos = parte.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var propiedad = Filtro<T>.Propiedad(trozos[0]);
            bool desc = trozos.Length > 1 && trozos[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            Func<T, object?> clave = x => propiedad.GetValue(x);
            var comparador = Comparer<object?>.Create(Filtro<T>.Comparar);
            orden = (orden, desc) switch
            {
                (null, false) => datos.OrderBy(clave, comparador),
                (null, true) => datos.OrderByDescending(clave, comparador),
                (_, false) => orden.ThenBy(clave, comparador),
                _ => orden.ThenByDescending(clave, comparador),
            };
        }
        return orden ?? datos;
    }

    private sealed class Filtro<T>(string texto)
    {
        private readonly List<string> tokens = Regex.Matches(texto, @"'(?:[^']|'')*'|[(),]|[^\s(),']+").Select(m => m.Value).ToList();
        private int pos;

        private string? Actual => pos < tokens.Count ? tokens[pos] : null;

        public Func<object, bool> Leer()
        {
            var condicion = O();
            return Actual == null ? condicion : throw new FormatException($"$filter: no se esperaba '{Actual}'");
        }

        public static PropertyInfo Propiedad(string nombre) =>
            typeof(T).GetProperty(nombre, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
            ?? throw new FormatException($"{typeof(T).Name} no tiene la propiedad '{nombre}'");

        public static int Comparar(object? a, object? b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is not string && b is not string && a is IConvertible && b is IConvertible)
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            return string.Compare(Texto(a), Texto(b), StringComparison.InvariantCultureIgnoreCase);
        }

        private static string? Texto(object? valor) => valor == null ? null : Convert.ToString(valor, CultureInfo.InvariantCulture);

        private string Tomar() => pos < tokens.Count ? tokens[pos++] : throw new FormatException("$filter incompleto");

        private void Esperar(string token)
        {
            if (Tomar() != token) throw new FormatException($"$filter: se esperaba '{token}'");
        }

        private bool Es(string palabra)
        {
            if (!string.Equals(Actual, palabra, StringComparison.OrdinalIgnoreCase)) return false;
            pos++;
            return true;
        }

        private Func<object, bool> O()
        {
            var condicion = Y();
            while (Es("or"))
            {
                var (a, b) = (condicion, Y());
                condicion = x => a(x) || b(x);
            }
            return condicion;
        }

        private Func<object, bool> Y()
        {
            var condicion = Condicion();
            while (Es("and"))
            {
                var (a, b) = (condicion, Condicion());
                condicion = x => a(x) && b(x);
            }
            return condicion;
        }

        private Func<object, bool> Condicion()
        {
            if (Es("not"))
            {
                Esperar("(");
                var negada = O();
                Esperar(")");
                return x => !negada(x);
            }
            if (Es("("))
            {
                var agrupada = O();
                Esperar(")");
                return agrupada;
            }
            string? funcion = Actual?.ToLowerInvariant();
            if (funcion is "contains" or "startswith" or "endswith")
            {
                pos++;
                Esperar("(");
                var a = Valor();
                Esperar(",");
                var b = Valor();
                Esperar(")");
                return x => Texto(a(x)) is string s && Texto(b(x)) is string t
                    && (funcion == "contains" ? s.Contains(t, StringComparison.OrdinalIgnoreCase)
                        : funcion == "startswith" ? s.StartsWith(t, StringComparison.OrdinalIgnoreCase)
                        : s.EndsWith(t, StringComparison.OrdinalIgnoreCase));
            }
            var izquierda = Valor();
            string operador = Tomar().ToLowerInvariant();
            var derecha = Valor();
            Func<int, bool> cumple = operador switch
            {
                "eq" => c => c == 0,
                "ne" => c => c != 0,
                "lt" => c => c < 0,
                "le" => c => c <= 0,
                "gt" => c => c > 0,
                "ge" => c => c >= 0,
                _ => throw new FormatException($"$filter: operador '{operador}' desconocido"),
            };
            return x => cumple(Comparar(izquierda(x), derecha(x)));
        }

        private Func<object, object?> Valor()
        {
            string token = Tomar();
            if (token.Equals("tolower", StringComparison.OrdinalIgnoreCase) && Es("("))
            {
                var valor = Valor();
                Esperar(")");
                return x => Texto(valor(x))?.ToLowerInvariant();
            }
            if (token.StartsWith('\''))
            {
                string texto = token[1..^1].Replace("''", "'");
                return _ => texto;
            }
            if (token == "null") return _ => null;
            if (bool.TryParse(token, out bool logico)) return _ => logico;
            if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal numero)) return _ => numero;
            var propiedad = Propiedad(token);
            return x => propiedad.GetValue(x);
        }
    }
}
