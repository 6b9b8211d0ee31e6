// Stand-in for the university back end's academic-office (UGA) processes, which can't be had
// here: the student search, students' plans and their adaptation/replica and its undo, SET
// batches, mandate signing and receipt changes, all answered from and written to the Store.
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Server.Endpoints;

public static class UGAEndpoints
{
    public static void MapUGAEndpoints(this WebApplication app)
    {
        // Students (users with the alumno role) whose document contains the text, as OData: the
        // only filter the client sends is contains(Documento, '...'), which its GetODataUri lowercases.
        app.MapGet("apiodata/estudiantes", (HttpRequest request, Store store) =>
        {
            string? filtro = request.Query["$filter"];
            var contiene = Regex.Match(filtro ?? "", @"^contains\(Documento,\s*'((?:[^']|'')*)'\)$", RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(filtro) && !contiene.Success) return Results.BadRequest();
            string texto = contiene.Groups[1].Value.Replace("''", "'");
            int top = int.TryParse(request.Query["$top"], out var n) ? n : int.MaxValue;
            var alumnos = store.Con(s => s.Usuarios
                .Where(u => u.Roles?.Exists(r => r.Id == "alumno") == true
                    && (u.documento ?? "").Contains(texto, StringComparison.OrdinalIgnoreCase))
                .Select(u => new AlumnoDTO
                {
                    IDG_RIU = u.idg_riu,
                    Usuario = u.usuario,
                    Nombre = u.nombre,
                    Apellido1 = u.apellido1 ?? u.apellidos,
                    Apellido2 = u.apellido2,
                    Email = u.email,
                    Documento = u.documento,
                    Numero_documento = u.numero_documento,
                    id_tipo_documento = u.tipo_documento,
                }).ToList());
            return Results.Ok(new Dictionary<string, object> { ["@odata.count"] = alumnos.Count, ["value"] = alumnos.Take(top) });
        }).RequireAuthorization(p => p.RequireRole("uga"));

        var grupo = app.MapGroup("api/procesosuga").RequireAuthorization(p => p.RequireRole("uga"));

        // The plans the student has a record in: each enrolment's plan and, after a replica, the
        // plan it came from, so the replica can be undone from there; in code order.
        grupo.MapGet("{numero_documento}/planes", (string numero_documento, Store store) =>
            store.Con(s => PlanesAlumno(s, numero_documento).Select(p => Plan(s, p)).ToList()));

        grupo.MapGet("{numero_documento}/planes/{id_plan}/planesdestino", (string numero_documento, string id_plan, Store store) =>
            store.Con(s => PlanesAlumno(s, numero_documento).Contains(id_plan)
                ? Results.Ok(Trasladables(s, id_plan).Select(p => Plan(s, p)).ToList())
                : Results.NotFound()));

        // The client reads a JSON boolean back: whether the enrolment was moved.
        grupo.MapPost("{numero_documento}/adaptacionreplica/planes/{id_plan_origen}/planesdestinos/{id_plan_destino}",
            (string numero_documento, string id_plan_origen, string id_plan_destino, Store store) => store.Con(s =>
            {
                var matricula = s.MatriculasPlan.FirstOrDefault(m => m.numero_documento == numero_documento && m.id_plan == id_plan_origen);
                bool movible = matricula != null && Trasladables(s, id_plan_origen).Contains(id_plan_destino)
                    && !s.MatriculasPlan.Exists(m => m.numero_documento == numero_documento && m.id_plan == id_plan_destino);
                if (movible)
                {
                    matricula!.id_plan = id_plan_destino;
                    matricula.id_plan_origen = id_plan_origen;
                }
                return movible;
            }));

        grupo.MapDelete("{numero_documento}/adaptacionreplica/planes/{id_plan_origen}/planesdestinos/{id_plan_destino}",
            (string numero_documento, string id_plan_origen, string id_plan_destino, Store store) => store.Con(s =>
            {
                var matricula = s.MatriculasPlan.FirstOrDefault(m => m.numero_documento == numero_documento
                    && m.id_plan == id_plan_destino && m.id_plan_origen == id_plan_origen);
                if (matricula == null) return false;
                matricula.id_plan = id_plan_origen;
                matricula.id_plan_origen = null;
                return true;
            }));

        // A batch needs a positive number and a type (the page keeps the button disabled without them).
        grupo.MapPost("generarset", (LoteDTO lote, Store store) =>
        {
            var errores = Errores(lote);
            if (lote.numlote <= 0) errores.Add("El número de lote debe ser mayor que 0");
            if (errores.Count > 0) return ServiceResult<LoteDTO>.Failure(string.Join(". ", errores));
            return store.Con(s =>
            {
                var generado = new LoteDTO { numlote = lote.numlote, anyo = lote.anyo, tipolote = lote.tipolote,
                    mensaje_respuesta = $"Lote {lote.numlote}/{lote.anyo} de tipo {lote.tipolote} generado" };
                s.Lotes.Add(generado);
                return ServiceResult<LoteDTO>.Success(generado);
            });
        });

        // Loading stores the records of the SET file received for the batch.
        grupo.MapPost("cargarset", (LoteCargaDTO lote, Store store) => store.Con(s =>
        {
            var registros = s.RegistrosSET.Where(r => r.numlote == lote.numlote && r.anyo == lote.anyo).ToList();
            if (registros.Count == 0) return ServiceResult<LoteCargaDTO>.Failure($"No se ha recibido el SET del lote {lote.numlote}/{lote.anyo}");
            var pendientes = registros.Where(r => !r.cargado).ToList();
            if (pendientes.Count == 0) return ServiceResult<LoteCargaDTO>.Failure($"El SET del lote {lote.numlote}/{lote.anyo} ya está cargado");
            pendientes.ForEach(r => r.cargado = true);
            return ServiceResult<LoteCargaDTO>.Success(new LoteCargaDTO { numlote = lote.numlote, anyo = lote.anyo,
                mensaje_respuesta = $"{pendientes.Count} registros cargados" });
        }));

        // Signs every pending mandate; the client reads a JSON boolean back.
        grupo.MapGet("firmamandatos", (Store store) => store.Con(s =>
        {
            s.Mandatos.Where(m => m.fecha_firma == null).ToList().ForEach(m => m.fecha_firma = DateTime.Now);
            return true;
        }));

        // The receipt's current year, record and plan must match the _ori values; it takes the _dti ones.
        grupo.MapPut("recibos/{refreb}", (string refreb, ModificacionReciboDTO item, Store store) => store.Con(s =>
        {
            var errores = Errores(item);
            if (errores.Count > 0) return ServiceResult<ModificacionReciboDTO>.Failure(string.Join(". ", errores));
            var recibo = s.Recibos.FirstOrDefault(r => r.refreb == refreb);
            if (recibo == null) return ServiceResult<ModificacionReciboDTO>.Failure($"No existe el recibo {refreb}");
            if (recibo.anyaca != item.anyaca_ori || recibo.exp != item.exp_ori || recibo.plan != item.plan_ori)
                return ServiceResult<ModificacionReciboDTO>.Failure("Los datos originales no coinciden con los del recibo");
            recibo.anyaca = item.anyaca_dti!;
            recibo.exp = item.exp_dti!;
            recibo.plan = item.plan_dti!;
            return ServiceResult<ModificacionReciboDTO>.Success(item);
        }));

        grupo.MapPut("recibos/{refreb}/desinvalidar", (string refreb, ReciboDTO item, Store store) => store.Con(s =>
        {
            var recibo = s.Recibos.FirstOrDefault(r => r.refreb == refreb);
            if (recibo == null) return ServiceResult<ReciboDTO>.Failure($"No existe el recibo {refreb}");
            if (!recibo.invalido) return ServiceResult<ReciboDTO>.Failure($"El recibo {refreb} no está invalidado");
            recibo.invalido = false;
            return ServiceResult<ReciboDTO>.Success(item);
        }));
    }

    private static List<string> PlanesAlumno(Store s, string numero_documento) =>
        s.MatriculasPlan.Where(m => m.numero_documento == numero_documento)
            .SelectMany(m => new[] { m.id_plan, m.id_plan_origen }).OfType<string>()
            .Distinct().Order().ToList();

    private static List<string> Trasladables(Store s, string id_plan) =>
        s.PlanesUGA.FirstOrDefault(p => p.Id == id_plan)?.Trasladables ?? [];

    private static PlanDTO Plan(Store s, string id_plan) =>
        new() { Id = id_plan, Descripcion = s.PlanesUGA.FirstOrDefault(p => p.Id == id_plan)?.Descripcion };

    /// <summary>The messages of the DTO's own validation attributes.</summary>
    private static List<string> Errores(object dto)
    {
        var resultados = new List<ValidationResult>();
        Validator.TryValidateObject(dto, new ValidationContext(dto), resultados, true);
        return resultados.Select(r => r.ErrorMessage ?? "").ToList();
    }
}
