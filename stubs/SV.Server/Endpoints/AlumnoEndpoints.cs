// Stand-in for the university back end's student services, which can't be had here: the calls of
// EstudiantesHttpService and WeldaFenHttpService, each answered from the record of the student
// named in the path. A student reads only their own record (an admin any); cancelling a study and
// saving personal data change the store.
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using MiniExcelLibs;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using SV.SharedMain.DTO.Models.Entidad.Progreso;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Server.Endpoints;

public static class AlumnoEndpoints
{
    public static void MapAlumnoEndpoints(this WebApplication app)
    {
        var estudiantes = app.MapGroup("api/estudiantes").RequireAuthorization();

        // The years with grades, for the year picker of the grades page.
        estudiantes.MapGet("{tipo:int}/{documento}/cursos", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Notas.Select(c => new CursoDTO
            {
                Id = c.Id, Descripcion = c.Descripcion, activo = c.activo, f_inicio = c.f_inicio, f_fin = c.f_fin,
            }).ToList()));

        estudiantes.MapGet("{tipo:int}/{documento}/cursos/{idCurso}/notas", (int tipo, string documento, string idCurso, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Notas.FirstOrDefault(c => c.Id == idCurso)));

        // response_type=application/ms-excel gives the same rows as a spreadsheet.
        estudiantes.MapGet("{tipo:int}/{documento}/profesores", (int tipo, string documento, string? response_type, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => response_type == "application/ms-excel" ? Excel(e.Profesores) : (object)e.Profesores.ToList()));

        estudiantes.MapGet("{documento}/estudios", (string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, null, documento, e => e.Estudios.ToList()));

        // Cancels a study that allows it: it leaves the student's list. The client reads a JSON boolean.
        estudiantes.MapPut("{documento}/estudios/{cod_plan}/anula", (string documento, string cod_plan, ClaimsPrincipal user, Store store) =>
            Leer(store, user, null, documento, e => e.Estudios.RemoveAll(s => s.cod_plan == cod_plan && s.anulable) > 0));

        var expediente = app.MapGroup("api/weldafen/estudiantes/{tipo:int}/{documento}").RequireAuthorization();

        expediente.MapGet("matriculas", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Matriculas.ToList()));
        expediente.MapGet("progreso", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Progreso.ToList()));
        expediente.MapGet("progresoresumen", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Progreso.Select(Resumen).ToList()));
        expediente.MapGet("convalidaciones", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Convalidaciones.ToList()));
        expediente.MapGet("creditosreconocidos", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.CreditosReconocidos.ToList()));
        expediente.MapGet("traslados", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Traslados.ToList()));
        expediente.MapGet("recibos", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Recibos.ToList()));
        expediente.MapGet("tutor", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.Tutor));
        expediente.MapGet("datospersonales", (int tipo, string documento, ClaimsPrincipal user, Store store) =>
            Leer(store, user, tipo, documento, e => e.DatosPersonales));

        // Saves the record as sent once its social security number passes the same checks as the form.
        expediente.MapPut("datospersonales", (int tipo, string documento, PersonaDTO datos, ClaimsPrincipal user, Store store) =>
        {
            var errores = new List<ValidationResult>();
            if (!Validator.TryValidateProperty(datos.nuss, new ValidationContext(datos) { MemberName = nameof(PersonaDTO.nuss) }, errores))
                return Results.BadRequest(ServiceResult<PersonaDTO>.Failure(errores[0].ErrorMessage!));
            return Leer(store, user, tipo, documento, e => ServiceResult<PersonaDTO>.Success(e.DatosPersonales = datos));
        });
    }

    /// <summary>
    /// Runs leer on the student's record under the store's lock and answers what it returns (as JSON
    /// unless it is already a result): 403 when the caller is neither that student nor an admin, 404
    /// when there is no such record or leer finds nothing.
    /// </summary>
    private static IResult Leer<T>(Store store, ClaimsPrincipal user, int? tipo, string documento, Func<Expediente, T> leer)
    {
        bool propio = user.FindFirst("documento")?.Value == documento
            && (tipo == null || user.FindFirst("tipo_documento")?.Value == tipo.ToString());
        if (!propio && !user.IsInRole("admin")) return Results.Forbid();
        return store.Con(s => s.Expediente(tipo, documento) is { } e && leer(e) is { } valor ? valor as IResult ?? Results.Ok(valor) : Results.NotFound());
    }

    /// <summary>The teachers as a spreadsheet, one row each with the subjects they teach the student.</summary>
    private static IResult Excel(List<EstudianteProfesorDTO> profesores)
    {
        var filas = profesores.Select(p => new
        {
            Nombre = p.nombre,
            Apellido1 = p.apellido1,
            Apellido2 = p.apellido2,
            Email = p.email,
            Asignaturas = string.Join(", ", (p.Asignaturas ?? []).Select(a => $"{a.cod_asignatura} - {a.des_asignatura}")),
        });
        var excel = new MemoryStream();
        excel.SaveAs(filas);
        return Results.File(excel.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "profesores.xlsx");
    }

    /// <summary>
    /// The plan's credit totals per subject type, from its summary rows; the plan's own totals add up
    /// every type but the "Total" row.
    /// </summary>
    internal static ProgresoResumenPlanDTO Resumen(ProgresoPlanDTO plan)
    {
        var tipos = (plan.InformacionResumida ?? []).Select(i => new ProgresoResumenItemDTO
        {
            Descripcion = i.Tipo,
            CreditosRequeridos = Creditos(i.CreditosRequeridos),
            CreditosConseguidos = Creditos(i.CreditosConseguidos),
            CreditosPendientes = Creditos(i.CreditosPendientes),
        }).ToList();
        var sinTotal = tipos.Where(t => t.Descripcion != "Total").ToList();
        return new ProgresoResumenPlanDTO
        {
            Id = plan.Id,
            Descripcion = plan.Descripcion,
            CreditosConseguidos = sinTotal.Sum(t => t.CreditosConseguidos),
            CreditosPendientes = sinTotal.Sum(t => t.CreditosPendientes),
            Tipos = tipos,
        };
    }

    private static int Creditos(string? texto) =>
        (int)Math.Round(decimal.TryParse(texto, System.Globalization.CultureInfo.InvariantCulture, out var valor) ? valor : 0);
}
