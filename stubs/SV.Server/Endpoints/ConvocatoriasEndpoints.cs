// Stand-in for the university back end's extraordinary-calls service, which can't be had here:
// calls, certificate and e-mail templates and the students' requests, from the store. Students work
// on their own requests (api/convocatoriasextraordinarias/mis...); the vice-rectorate (role vicest)
// keeps the calls and templates and resolves the sent requests (api/solicitudesconvocatoriaextraordinaria).
// The signature tray is stood in as well: resolving a request puts it on the tray pending signature,
// and the tray signs it the first time its entry is asked for. Resolutions are PDFs of the
// template filled with the request (Pdf.Texto).
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.BandejaFirma;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Server.Endpoints;

public static class ConvocatoriasEndpoints
{
    private const int BORRADOR = 1, ENVIADA = 2, RESUELTA = 3;
    private const int FIRMA_PENDIENTE = 1, FIRMA_FIRMADA = 2;

    private static readonly AuthorizeAttribute Vicest = new() { Roles = "vicest" };

    public static void MapConvocatoriasEndpoints(this WebApplication app)
    {
        var g = app.MapGroup("api/convocatoriasextraordinarias").RequireAuthorization();

        g.MapGet("estados", (Store store) => store.Con(s => Exito(s.ConvocatoriaEstados)));
        g.MapGet("tipos", (Store store) => store.Con(s => Exito(s.ConvocatoriaTipos)));
        g.MapGet("motivos", (Store store) => store.Con(s => Exito(s.ConvocatoriaMotivos)));

        // Calls
        g.MapGet("", (Store store) => store.Con(s => Exito(s.Convocatorias))).RequireAuthorization(Vicest);
        g.MapGet("activas", (Store store) => store.Con(s => Exito(s.Convocatorias.Where(c => c.activo).ToList())));
        g.MapGet("{id:int}", (int id, Store store) => store.Con(s => Uno(s.Convocatorias.FirstOrDefault(c => c.id == id)))).RequireAuthorization(Vicest);
        g.MapPost("", (ConvocatoriaExtraordinariaDTO item, Store store) => store.Con(s =>
        {
            if (Errores(item) is { } error) return Fallo<ConvocatoriaExtraordinariaDTO>(error);
            item.id = s.Convocatorias.Select(c => c.id).DefaultIfEmpty().Max() + 1;
            s.Convocatorias.Add(Completar(s, item));
            return Exito(item);
        })).RequireAuthorization(Vicest);
        g.MapPut("{id:int}", (int id, ConvocatoriaExtraordinariaDTO item, Store store) => store.Con(s =>
        {
            int i = s.Convocatorias.FindIndex(c => c.id == id);
            if (i < 0) return Fallo<ConvocatoriaExtraordinariaDTO>("No existe la convocatoria");
            if (Errores(item) is { } error) return Fallo<ConvocatoriaExtraordinariaDTO>(error);
            item.id = id;
            s.Convocatorias[i] = Completar(s, item);
            return Exito(item);
        })).RequireAuthorization(Vicest);
        g.MapDelete("{id:int}", (int id, Store store) => store.Con(s =>
        {
            if (s.SolicitudesConvocatoria.Any(x => x.id_convocatoria == id))
                return Results.Ok(ServiceResult.Failure("La convocatoria tiene solicitudes"));
            return Results.Ok(s.Convocatorias.RemoveAll(c => c.id == id) > 0 ? ServiceResult.Success() : ServiceResult.Failure("No existe la convocatoria"));
        })).RequireAuthorization(Vicest);

        // Exhausted subjects and plans: of any user for the vice-rectorate, of the caller for "mis".
        g.MapGet("{usuario}/asignaturasagotadas", (string usuario, Store store) =>
            store.Con(s => Exito(Asignaturas(s, usuario)))).RequireAuthorization(Vicest);
        g.MapGet("{usuario}/planagotado", (string usuario, Store store) =>
            store.Con(s => Exito(Planes(s, usuario)))).RequireAuthorization(Vicest);
        g.MapGet("asignaturasagotadas", (ClaimsPrincipal user, Store store) => store.Con(s => Exito(Asignaturas(s, Uid(user)))));
        g.MapGet("planagotado", (ClaimsPrincipal user, Store store) => store.Con(s => Exito(Planes(s, Uid(user)))));

        MapPlantillas(g.MapGroup("").RequireAuthorization(Vicest));
        MapMisSolicitudes(g.MapGroup("missolicitudes"));
        MapSolicitudesEnviadas(app.MapGroup("api/solicitudesconvocatoriaextraordinaria").RequireAuthorization(Vicest));

    }

    private static void MapPlantillas(RouteGroupBuilder g)
    {
        g.MapGet("plantillascertificados", (Store store) => store.Con(s => Exito(s.PlantillasCertificados)));
        g.MapGet("plantillascertificados/activas", (Store store) => store.Con(s => Exito(s.PlantillasCertificados.Where(p => p.activo).ToList())));
        g.MapGet("plantillascertificados/{id:int}", (int id, Store store) => store.Con(s => Uno(s.PlantillasCertificados.FirstOrDefault(p => p.id == id))));
        // The template filled with its own sample data.
        g.MapGet("plantillascertificados/{id:int}/pdf", (int id, Store store) => store.Con(s =>
        {
            var p = s.PlantillasCertificados.FirstOrDefault(x => x.id == id);
            if (p == null) return Results.NotFound();
            var ejemplo = p.DeserializeSampleData<SolicitudConvocatoriaExtraordinariaDTO>();
            return Results.File(Certificado(p, ejemplo, false), "application/pdf");
        }));
        g.MapPost("plantillascertificados", (PlantillaCertificadoDTO item, Store store) => store.Con(s =>
        {
            if (Errores(item) is { } error) return Fallo<PlantillaCertificadoDTO>(error);
            item.id = s.PlantillasCertificados.Select(p => p.id).DefaultIfEmpty().Max() + 1;
            s.PlantillasCertificados.Add(Completar(s, item));
            return Exito(item);
        }));
        g.MapPut("plantillascertificados/{id:int}", (int id, PlantillaCertificadoDTO item, Store store) => store.Con(s =>
        {
            int i = s.PlantillasCertificados.FindIndex(p => p.id == id);
            if (i < 0) return Fallo<PlantillaCertificadoDTO>("No existe la plantilla");
            if (Errores(item) is { } error) return Fallo<PlantillaCertificadoDTO>(error);
            item.id = id;
            s.PlantillasCertificados[i] = Completar(s, item);
            return Exito(item);
        }));
        g.MapDelete("plantillascertificados/{id:int}", (int id, Store store) => store.Con(s =>
            Results.Ok(s.PlantillasCertificados.RemoveAll(p => p.id == id) > 0 ? ServiceResult.Success() : ServiceResult.Failure("No existe la plantilla"))));

        g.MapGet("plantillasemails", (Store store) => store.Con(s => Exito(s.PlantillasEmails)));
        g.MapGet("plantillasemails/{id:int}", (int id, Store store) => store.Con(s => Uno(s.PlantillasEmails.FirstOrDefault(p => p.id == id))));
        g.MapPost("plantillasemails", (PlantillaEmailDTO item, Store store) => store.Con(s =>
        {
            if (Errores(item) is { } error) return Fallo<PlantillaEmailDTO>(error);
            item.id = s.PlantillasEmails.Select(p => p.id).DefaultIfEmpty().Max() + 1;
            s.PlantillasEmails.Add(Completar(s, item));
            return Exito(item);
        }));
        g.MapPut("plantillasemails/{id:int}", (int id, PlantillaEmailDTO item, Store store) => store.Con(s =>
        {
            int i = s.PlantillasEmails.FindIndex(p => p.id == id);
            if (i < 0) return Fallo<PlantillaEmailDTO>("No existe la plantilla");
            if (Errores(item) is { } error) return Fallo<PlantillaEmailDTO>(error);
            item.id = id;
            s.PlantillasEmails[i] = Completar(s, item);
            return Exito(item);
        }));
        g.MapDelete("plantillasemails/{id:int}", (int id, Store store) => store.Con(s =>
            Results.Ok(s.PlantillasEmails.RemoveAll(p => p.id == id) > 0 ? ServiceResult.Success() : ServiceResult.Failure("No existe la plantilla"))));
    }

    /// <summary>The signed-in student's own requests; only drafts can be changed, sent or given a file.</summary>
    private static void MapMisSolicitudes(RouteGroupBuilder g)
    {
        g.MapGet("", (ClaimsPrincipal user, Store store) => store.Con(s =>
            Exito(s.SolicitudesConvocatoria.Where(x => x.idg_riu == Idg(s, user)).ToList())));
        g.MapGet("{id:int}", (int id, ClaimsPrincipal user, Store store) => store.Con(s => Uno(Mia(s, user, id))));

        g.MapPost("", (SolicitudConvocatoriaExtraordinariaDTO item, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            var usuario = s.Usuario(user);
            if (usuario == null) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>("Usuario desconocido");
            var nueva = new SolicitudConvocatoriaExtraordinariaDTO { fecha = DateTime.Now, created_at = DateTime.Now };
            if (CopiarDatosAlumno(s, nueva, item) is { } error) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>(error);
            nueva.id = s.SolicitudesConvocatoria.Select(x => x.id).DefaultIfEmpty().Max() + 1;
            nueva.idg_riu = usuario.idg_riu;
            nueva.nombre = usuario.nombre ?? "";
            nueva.apellido1 = usuario.apellido1 ?? "";
            nueva.apellido2 = usuario.apellido2;
            nueva.documento = usuario.documento ?? "";
            nueva.numero_documento = usuario.numero_documento;
            nueva.id_tipo_documento = usuario.tipo_documento;
            nueva.tipo_documento = usuario.id_tipo_documento == "E" ? "NIE" : "NIF";
            nueva.email = usuario.email ?? "";
            Estado(s, nueva, BORRADOR);
            s.SolicitudesConvocatoria.Add(nueva);
            return Exito(nueva);
        }));
        g.MapPut("{id:int}", (int id, SolicitudConvocatoriaExtraordinariaDTO item, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            var sol = Mia(s, user, id);
            if (sol?.id_estado != BORRADOR) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>("La solicitud no es un borrador");
            if (CopiarDatosAlumno(s, sol, item) is { } error) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>(error);
            sol.updated_at = DateTime.Now;
            return Exito(sol);
        }));
        // Sending checks the request as it will be sent (with its stored file) and moves it to the
        // state the vice-rectorate lists.
        g.MapPut("{id:int}/enviar", (int id, SolicitudConvocatoriaExtraordinariaDTO item, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            var sol = Mia(s, user, id);
            if (sol?.id_estado != BORRADOR) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>("La solicitud no es un borrador");
            var enviada = Copia(sol);
            if ((CopiarDatosAlumno(s, enviada, item) ?? Errores(enviada)) is { } error) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>(error);
            CopiarDatosAlumno(s, sol, item);
            sol.fecha = sol.updated_at = DateTime.Now;
            Estado(s, sol, ENVIADA);
            return Exito(sol);
        }));
        g.MapDelete("{id:int}", (int id, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            var sol = Mia(s, user, id);
            if (sol == null || sol.id_estado > ENVIADA || sol.idg_riu_valida > 0) return Results.BadRequest();
            s.SolicitudesConvocatoria.Remove(sol);
            return Results.Ok();
        }));

        g.MapGet("{id:int}/file", (int id, ClaimsPrincipal user, Store store) => store.Con(s => Fichero(Mia(s, user, id))));
        g.MapGet("{id:int}/file/download", (int id, ClaimsPrincipal user, Store store) => store.Con(s => Descarga(Mia(s, user, id))));
        g.MapPost("{id:int}/file", async (int id, HttpRequest request, ClaimsPrincipal user, Store store) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files.GetFile("file");
            if (file == null) return Results.BadRequest();
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            var dto = new FileDTO { Name = file.FileName, ContentType = file.ContentType, ContentLength = ms.Length, Base64Content = Convert.ToBase64String(ms.ToArray()) };
            return store.Con(s =>
            {
                var sol = Mia(s, user, id);
                if (sol?.id_estado != BORRADOR) return Results.BadRequest();
                sol.Files = [dto];
                return Results.Ok(ServiceResult.Success());
            });
        });
        g.MapDelete("{id:int}/file", (int id, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            var sol = Mia(s, user, id);
            if (sol?.id_estado != BORRADOR) return Results.Ok(ServiceResult.Failure("La solicitud no es un borrador"));
            sol.Files = null;
            return Results.Ok(ServiceResult.Success());
        }));

        g.MapGet("{id:int}/justificantefirma", (int id, ClaimsPrincipal user, Store store) => store.Con(s => Justificante(s, Mia(s, user, id))));
    }

    /// <summary>The vice-rectorate's side: sent requests, their resolution and its signature.</summary>
    private static void MapSolicitudesEnviadas(RouteGroupBuilder g)
    {
        // A zero filter means any call or any sent state; drafts are never listed.
        g.MapGet("", (int id_convocatoria, int id_estado, Store store) => store.Con(s => Exito(s.SolicitudesConvocatoria
            .Where(x => x.id_estado > BORRADOR && (id_convocatoria == 0 || x.id_convocatoria == id_convocatoria) && (id_estado == 0 || x.id_estado == id_estado))
            .ToList())));
        g.MapGet("{id:int}", (int id, Store store) => store.Con(s => Uno(Enviada(s, id))));
        // Until it is resolved, the evaluation choices of a request can be corrected.
        g.MapPut("{id:int}", (int id, SolicitudConvocatoriaExtraordinariaDTO item, Store store) => store.Con(s =>
        {
            var sol = Enviada(s, id);
            if (sol?.id_estado != ENVIADA || sol.idg_riu_valida > 0) return Fallo<SolicitudConvocatoriaExtraordinariaDTO>("La solicitud no se puede modificar");
            sol.tribunal = item.tribunal;
            sol.evalua_convocatoria = item.evalua_convocatoria;
            sol.updated_at = DateTime.Now;
            return Exito(sol);
        }));
        // The resolution as the chosen template makes it from the request (and the reason typed so far), as base64.
        g.MapGet("{id:int}/certificados/{id_plantilla:int}", (int id, int id_plantilla, string? texto_rechazo, Store store) => store.Con(s =>
        {
            var sol = Enviada(s, id);
            var p = s.PlantillasCertificados.FirstOrDefault(x => x.id == id_plantilla);
            if (sol == null || p == null) return Fallo<string>("No existe la solicitud o la plantilla");
            var borrador = Copia(sol);
            borrador.texto_rechazo = texto_rechazo;
            return Exito(Convert.ToBase64String(Certificado(p, borrador, false)));
        }));
        g.MapPut("{id:int}/aceptar", (int id, EstimarSolicitudConvocatoriaExtraordinariaDTO item, ClaimsPrincipal user, Store store) => store.Con(s =>
            Resolver(s, user, id, item.id_plantilla, true, null) is { } error ? Fallo<EstimarSolicitudConvocatoriaExtraordinariaDTO>(error) : Exito(item)));
        g.MapPut("{id:int}/denegar", (int id, DenegarSolicitudConvocatoriaExtraordinariaDTO item, ClaimsPrincipal user, Store store) => store.Con(s =>
            (Errores(item) ?? Resolver(s, user, id, item.id_plantilla, false, item.texto_rechazo)) is { } error ? Fallo<DenegarSolicitudConvocatoriaExtraordinariaDTO>(error) : Exito(item)));
        // Withdraws a resolution still waiting for its signature: the request is pending review again.
        g.MapPut("{id:int}/cancelar", (int id, Store store) => store.Con(s =>
        {
            var sol = Enviada(s, id);
            if (sol?.id_estado != ENVIADA || sol.firma_id_estado != FIRMA_PENDIENTE) return Results.Ok(ServiceResult.Failure("La solicitud no está pendiente de firma"));
            sol.aceptada = false;
            sol.texto_rechazo = sol.valida_nombre_completo = sol.valida_documento = sol.firma_id_peticion_trabaja = sol.firma_des_estado = null;
            sol.idg_riu_valida = sol.valida_tipo_documento = 0;
            sol.id_plantilla_certificado = sol.firma_id_estado = 0;
            sol.fecha_validada = default;
            return Results.Ok(ServiceResult.Success());
        }));
        g.MapGet("{id:int}/firmas/{id_peticion}", (int id, string id_peticion, Store store) => store.Con(s =>
        {
            var sol = Enviada(s, id);
            if (sol == null || sol.firma_id_peticion_trabaja != id_peticion) return Fallo<BandejaFirmaSolicitud>("No existe la petición de firma");
            if (sol.firma_id_estado == FIRMA_PENDIENTE)
            {
                sol.firma_id_estado = FIRMA_FIRMADA;
                sol.firma_des_estado = "Firmada";
                Estado(s, sol, RESUELTA);
            }
            return Exito(new BandejaFirmaSolicitud
            {
                id_peticion_trabaja = sol.firma_id_peticion_trabaja,
                des_peticion_trabaja = $"Resolución de la solicitud {sol.id}",
                id_estado = sol.firma_id_estado,
                des_estado = sol.firma_des_estado,
                referencia = sol.id.ToString(),
                interesado_documento = sol.documento,
                interesado_tipo_documento = sol.id_tipo_documento,
                interesado_nombre_completo = $"{sol.nombre} {sol.apellido1} {sol.apellido2}".Trim(),
                motivo_rechazo = sol.firma_motivo_rechazo,
                created_at = sol.fecha_validada,
                updated_at = DateTime.Now,
            });
        }));
        g.MapGet("{id:int}/justificantefirma", (int id, Store store) => store.Con(s => Justificante(s, Enviada(s, id))));
        g.MapGet("{id:int}/file", (int id, Store store) => store.Con(s => Fichero(Enviada(s, id))));
        g.MapGet("{id:int}/file/download", (int id, Store store) => store.Con(s => Descarga(Enviada(s, id))));
    }

    /// <summary>Estimates or denies a sent request with a template of its type: it goes to the signature tray.</summary>
    private static string? Resolver(Store s, ClaimsPrincipal user, int id, int id_plantilla, bool aceptada, string? texto_rechazo)
    {
        var sol = Enviada(s, id);
        if (sol?.id_estado != ENVIADA || sol.firma_id_estado is FIRMA_PENDIENTE or FIRMA_FIRMADA) return "La solicitud no se puede resolver";
        var p = s.PlantillasCertificados.FirstOrDefault(x => x.id == id_plantilla && x.activo);
        if (p == null || p.id_tipo != sol.id_tipo || p.aceptado != aceptada) return "La plantilla no corresponde a la resolución";
        var valida = s.Usuario(user);
        sol.aceptada = aceptada;
        sol.texto_rechazo = texto_rechazo;
        sol.id_plantilla_certificado = p.id;
        sol.idg_riu_valida = valida?.idg_riu ?? 0;
        sol.valida_nombre_completo = $"{valida?.nombre} {valida?.apellidos}".Trim();
        sol.valida_documento = valida?.documento;
        sol.valida_tipo_documento = valida?.tipo_documento ?? 0;
        sol.fecha_validada = DateTime.Now;
        sol.firma_id_peticion_trabaja = $"PT{sol.id:D6}{DateTime.Now:HHmmss}";
        sol.firma_id_estado = FIRMA_PENDIENTE;
        sol.firma_des_estado = "Pendiente de firma";
        sol.firma_motivo_rechazo = null;
        return null;
    }

    /// <summary>The signed resolution: only once the request is resolved and its signature done.</summary>
    private static IResult Justificante(Store s, SolicitudConvocatoriaExtraordinariaDTO? sol)
    {
        var p = s.PlantillasCertificados.FirstOrDefault(x => x.id == sol?.id_plantilla_certificado);
        if (sol?.id_estado != RESUELTA || sol.firma_id_estado != FIRMA_FIRMADA || p == null) return Results.NotFound();
        return Results.File(Certificado(p, sol, true), "application/pdf", "justificante_firma.pdf");
    }

    private static byte[] Certificado(PlantillaCertificadoDTO p, SolicitudConvocatoriaExtraordinariaDTO sol, bool firmado)
    {
        var lineas = new List<string> { p.descripcion ?? "", "" };
        lineas.AddRange(LineasDeHtml(sol.ToString(p.texto)));
        if (firmado)
            lineas.AddRange(["", $"Firmado por {p.nombre_destinatario_firma} {p.apellido1_destinatario_firma} {p.apellido2_destinatario_firma} ({p.documento_destinatario_firma})",
                $"Petición de firma {sol.firma_id_peticion_trabaja}"]);
        return Pdf.Texto(lineas.Take(55).ToArray());
    }

    /// <summary>The text of a template's HTML as lines: block ends break lines, tags go, entities are decoded.</summary>
    private static IEnumerable<string> LineasDeHtml(string? html)
    {
        var texto = Regex.Replace(html ?? "", @"<br\s*/?>|</(p|div|h\d|li|tr)>", "\n", RegexOptions.IgnoreCase);
        texto = WebUtility.HtmlDecode(Regex.Replace(texto, "<[^>]*>", ""));
        return texto.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).SelectMany(l => l.Chunk(90).Select(c => new string(c)));
    }

    /// <summary>
    /// Copies what a student may choose onto a draft: the call (and so its type), subject or plan,
    /// reason and evaluation. Returns the error when the call is not open.
    /// </summary>
    private static string? CopiarDatosAlumno(Store s, SolicitudConvocatoriaExtraordinariaDTO sol, SolicitudConvocatoriaExtraordinariaDTO item)
    {
        var conv = s.Convocatorias.FirstOrDefault(c => c.id == item.id_convocatoria && c.activo);
        if (conv == null) return "La convocatoria no está abierta";
        sol.id_convocatoria = conv.id;
        sol.des_convocatoria = conv.descripcion;
        sol.id_tipo = conv.id_tipo;
        sol.cod_tipo = conv.cod_tipo;
        sol.id_asignatura = item.id_asignatura;
        sol.des_asignatura = item.des_asignatura;
        sol.cod_plan = item.cod_plan;
        sol.des_plan = item.des_plan;
        sol.id_campus = item.id_campus;
        sol.des_campus = item.des_campus;
        sol.id_centro = item.id_centro;
        sol.des_centro = item.des_centro;
        sol.num_convocatorias_agotadas = item.num_convocatorias_agotadas;
        sol.num_matriculas = item.num_matriculas;
        sol.curso = item.curso;
        sol.id_motivo = item.id_motivo;
        sol.des_motivo = item.des_motivo;
        sol.tribunal = item.tribunal;
        sol.evalua_convocatoria = item.evalua_convocatoria;
        return null;
    }

    private static void Estado(Store s, SolicitudConvocatoriaExtraordinariaDTO sol, int id_estado)
    {
        sol.id_estado = id_estado;
        sol.des_estado = s.ConvocatoriaEstados.FirstOrDefault(e => e.id == id_estado)?.descripcion;
    }

    private static ConvocatoriaExtraordinariaDTO Completar(Store s, ConvocatoriaExtraordinariaDTO c)
    {
        var tipo = s.ConvocatoriaTipos.FirstOrDefault(t => t.id == c.id_tipo);
        c.cod_tipo = tipo?.codigo ?? "";
        c.des_tipo = tipo?.descripcion ?? "";
        // A call is open while today falls within its dates.
        c.activo = c.fecha_inicio.Date <= DateTime.Today && DateTime.Today <= c.fecha_fin.Date;
        return c;
    }

    private static PlantillaCertificadoDTO Completar(Store s, PlantillaCertificadoDTO p)
    {
        var tipo = s.ConvocatoriaTipos.FirstOrDefault(t => t.id == p.id_tipo);
        p.cod_tipo = tipo?.codigo ?? "";
        p.des_tipo = tipo?.descripcion ?? "";
        var firma = s.Usuarios.FirstOrDefault(u => u.idg_riu == p.idg_riu_destinatario_firma);
        if (firma != null)
        {
            p.nombre_destinatario_firma = firma.nombre ?? "";
            p.apellido1_destinatario_firma = firma.apellido1 ?? "";
            p.apellido2_destinatario_firma = firma.apellido2 ?? "";
            p.documento_destinatario_firma = firma.documento ?? "";
            p.numero_documento_destinatario_firma = firma.numero_documento ?? "";
            p.id_tipo_documento_destinatario_firma = firma.tipo_documento;
        }
        return p;
    }

    private static PlantillaEmailDTO Completar(Store s, PlantillaEmailDTO p)
    {
        var tipo = s.ConvocatoriaTipos.FirstOrDefault(t => t.id == p.id_tipo);
        var estado = s.ConvocatoriaEstados.FirstOrDefault(e => e.id == p.id_estado);
        p.cod_tipo = tipo?.codigo ?? "";
        p.des_tipo = tipo?.descripcion ?? "";
        p.cod_estado = estado?.codigo ?? "";
        p.des_estado = estado?.descripcion ?? "";
        p.updated_at = DateTime.Now;
        return p;
    }

    private static List<AsignaturaAgotadaDTO> Asignaturas(Store s, string usuario) =>
        s.AsignaturasAgotadas.Where(a => string.Equals(a.usuario, usuario, StringComparison.OrdinalIgnoreCase)).Select(Copia<AsignaturaAgotadaDTO>).ToList();

    private static List<PlanAgotadoDTO> Planes(Store s, string usuario) =>
        s.PlanesAgotados.Where(p => string.Equals(p.usuario, usuario, StringComparison.OrdinalIgnoreCase)).Select(Copia<PlanAgotadoDTO>).ToList();

    private static SolicitudConvocatoriaExtraordinariaDTO? Mia(Store s, ClaimsPrincipal user, int id) =>
        s.SolicitudesConvocatoria.FirstOrDefault(x => x.id == id && x.idg_riu == Idg(s, user));

    private static SolicitudConvocatoriaExtraordinariaDTO? Enviada(Store s, int id) =>
        s.SolicitudesConvocatoria.FirstOrDefault(x => x.id == id && x.id_estado > BORRADOR);

    private static IResult Fichero(SolicitudConvocatoriaExtraordinariaDTO? sol) =>
        sol?.Files?.FirstOrDefault() is { } f ? Exito(f) : Fallo<FileDTO>("La solicitud no tiene documento");

    private static IResult Descarga(SolicitudConvocatoriaExtraordinariaDTO? sol) =>
        sol?.Files?.FirstOrDefault() is { } f ? Results.File(Convert.FromBase64String(f.Base64Content), f.ContentType, f.Name) : Results.NotFound();

    private static string Uid(ClaimsPrincipal user) => user.FindFirst("uid")?.Value ?? "";

    private static long Idg(Store s, ClaimsPrincipal user) => s.Usuario(user)?.idg_riu ?? -1;

    /// <summary>The messages of the failed data-annotation and IValidatableObject checks, or null.</summary>
    private static string? Errores(object item)
    {
        var errores = new List<ValidationResult>();
        return Validator.TryValidateObject(item, new ValidationContext(item), errores, true) ? null : string.Join(" ", errores.Select(e => e.ErrorMessage));
    }

    /// <summary>A detached copy, so the answer is written outside the store's lock from data no one changes.</summary>
    private static T Copia<T>(T item) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(item))!;

    private static IResult Exito<T>(T data) => Results.Ok(ServiceResult<T>.Success(Copia(data)));

    private static IResult Fallo<T>(string mensaje) => Results.Ok(ServiceResult<T>.Failure(mensaje));

    private static IResult Uno<T>(T? item) where T : class => item != null ? Exito(item) : Fallo<T>("No existe");
}
