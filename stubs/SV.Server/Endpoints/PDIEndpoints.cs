// Stand-in for the university back end's teaching-staff services, which can't be had here: grade
// reports, tutoring hours, tutees (their grades, progress and Excel), timetable and its iCal,
// virtual campus subjects and courses, surveys with their PDFs, and the virtual campus
// statistics, each answered from the store for the teacher named in the path, who must be the
// signed-in user (or an administrator).
using System.Globalization;
using System.Security.Claims;
using System.Text;
using MiniExcelLibs;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using SV.SharedMain.DTO.Models.Entidad.CampuweldaFen;
using SV.SharedMain.DTO.Models.Entidad.Encuestas;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using SV.SharedMain.DTO.Models.Entidad.Notas;
using SV.SharedMain.DTO.Models.Entidad.Progreso;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
using TALDALIO.GAP.DTO.Auth;
using CursoDTO = SV.SharedMain.DTO.Models.Entidad.Actas.CursoDTO;
using AsignaturaDTO = SV.SharedMain.DTO.Models.Entidad.Actas.AsignaturaDTO;
using ConvocatoriaDTO = SV.SharedMain.DTO.Models.Entidad.Actas.ConvocatoriaDTO;

namespace SV.Server.Endpoints;

public static class PDIEndpoints
{
    private static readonly CultureInfo es = CultureInfo.GetCultureInfo("es-ES");

    public static void MapPDIEndpoints(this WebApplication app)
    {
        var profesores = app.MapGroup("api/profesores").RequireAuthorization();
        var estadisticas = app.MapGroup("api/estadisticas/profesores/{usuario}").RequireAuthorization();

        // Paths by document: the teacher's document type and number.
        var porDocumento = profesores.MapGroup("{tipo_documento:int}/{documento}")
            .AddEndpointFilter(async (ctx, next) =>
                Permitido(ctx.HttpContext, u => u.tipo_documento.ToString() == (string?)ctx.HttpContext.GetRouteValue("tipo_documento")
                    && u.documento == (string?)ctx.HttpContext.GetRouteValue("documento")) ? await next(ctx) : Results.Forbid());
        // Paths by idg_riu.
        var porIdg = profesores.MapGroup("{idg_riu:long}")
            .AddEndpointFilter(async (ctx, next) =>
                Permitido(ctx.HttpContext, u => u.idg_riu.ToString() == (string?)ctx.HttpContext.GetRouteValue("idg_riu")) ? await next(ctx) : Results.Forbid());
        estadisticas.AddEndpointFilter(async (ctx, next) =>
            Permitido(ctx.HttpContext, u => u.usuario == (string?)ctx.HttpContext.GetRouteValue("usuario")) ? await next(ctx) : Results.Forbid());

        #region Actas
        porDocumento.MapGet("actas/cursos", (string documento, Store store) => store.Con(s =>
            Actas(s, documento).Select(a => a.Curso).DistinctBy(c => c.Id)
                .Select(c => new CursoDTO { Id = c.Id, Descripcion = c.Descripcion }).ToList()));

        porDocumento.MapGet("actas/cursos/{curso}/asignaturas", (string documento, string curso, Store store) => store.Con(s =>
            Actas(s, documento).Where(a => a.Curso.Id == curso).GroupBy(a => a.Asignatura.Id)
                .Select(g => new AsignaturaDTO
                {
                    Id = g.Key,
                    Descripcion = g.First().Asignatura.Descripcion,
                    curso = curso,
                    Grupos = g.Select(a => a.Grupo).DistinctBy(gr => gr.Id).Select(gr => new GrupoDTO { Id = gr.Id, Descripcion = gr.Descripcion }).ToList(),
                }).ToList()));

        porDocumento.MapGet("actas/cursos/{curso}/convocatorias", (string documento, string curso, Store store) => store.Con(s =>
            Actas(s, documento).Where(a => a.Curso.Id == curso).Select(a => a.Convocatoria).DistinctBy(c => c.Id)
                .Select(c => new ConvocatoriaDTO { Id = c.Id, Descripcion = c.Descripcion }).ToList()));

        porDocumento.MapGet("actas/cursos/{curso}/convocatorias/{convocatoria}/asignaturas/{asignatura}/grupos/{grupo}",
            (string documento, string curso, string convocatoria, string asignatura, string grupo, Store store) => store.Con(s =>
                Actas(s, documento).Where(a => a.Curso.Id == curso && a.Convocatoria.Id == convocatoria
                    && a.Asignatura.Id == asignatura && a.Grupo.Id == grupo).ToList()));
        #endregion

        #region Horario
        porDocumento.MapGet("horario", (string documento, Store store) => store.Con(s => Periodos(s, documento)));

        porDocumento.MapGet("horario/ical", (string documento, Store store) =>
            Results.File(Encoding.UTF8.GetBytes(ICal(store.Con(s => Periodos(s, documento)))), "text/calendar; charset=utf-8", "horario.ics"));
        #endregion

        #region Tutorados
        // The list, or with response_type=application/ms-excel the same rows as a spreadsheet.
        porDocumento.MapGet("tutorados", (string documento, string? response_type, Store store) =>
        {
            var tutorados = store.Con(s => s.Tutelas.Where(t => t.documento == documento).Select(t => t.alumno)
                .Select(a => Copia(a, s.Foto(a.tipo_documento, a.documento))).ToList());
            if (response_type != "application/ms-excel") return Results.Ok(tutorados);
            var excel = new MemoryStream();
            excel.SaveAs(tutorados.Select(a => new Dictionary<string, object?>
            {
                ["Nombre"] = a.nombre, ["Apellido"] = a.apellido1, ["2º Apellido"] = a.apellido2,
                ["Documento"] = a.documento, ["e-Mail"] = a.email,
            }));
            return Results.File(excel.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "listado.xlsx");
        });

        var tutorado = porDocumento.MapGroup("tutorados/{alumno_tipo_documento:int}/{alumno_documento}")
            .AddEndpointFilter(async (ctx, next) =>
            {
                var rutas = ctx.HttpContext.Request.RouteValues;
                bool tutela = ctx.HttpContext.RequestServices.GetRequiredService<Store>().Con(s => s.Tutelas.Any(t =>
                    t.documento == (string?)rutas["documento"] && t.alumno.documento == (string?)rutas["alumno_documento"]
                    && t.alumno.tipo_documento.ToString() == (string?)rutas["alumno_tipo_documento"]));
                return tutela ? await next(ctx) : Results.NotFound();
            });

        // A tutee with a record in the store (Store.Alumno) is read from it, as the student sees
        // it; any other tutee's years and grades come from the lines of every grade report.
        tutorado.MapGet("cursos", (int alumno_tipo_documento, string alumno_documento, Store store) => store.Con(s =>
            s.Expediente(alumno_tipo_documento, alumno_documento) is { } expediente
                ? expediente.Notas.Select(c => new SV.SharedMain.DTO.Models.Entidad.WeldaFen.CursoDTO { Id = c.Id, Descripcion = c.Descripcion, activo = c.activo, f_inicio = c.f_inicio, f_fin = c.f_fin }).ToList()
                : LineasAlumno(s, alumno_documento).Select(l => l.acta.Curso).DistinctBy(c => c.Id)
                    .Select(c => new SV.SharedMain.DTO.Models.Entidad.WeldaFen.CursoDTO { Id = c.Id, Descripcion = c.Descripcion }).ToList()));

        tutorado.MapGet("cursos/{id_curso}/notas", (int alumno_tipo_documento, string alumno_documento, string id_curso, Store store) => store.Con(s =>
        {
            if (s.Expediente(alumno_tipo_documento, alumno_documento) is { } expediente)
                return expediente.Notas.FirstOrDefault(c => c.Id == id_curso) is { } curso ? Results.Ok(curso) : Results.NotFound();
            var lineas = LineasAlumno(s, alumno_documento).Where(l => l.acta.Curso.Id == id_curso).ToList();
            if (lineas.Count == 0) return Results.NotFound();
            return Results.Ok(new NotasCursoDTO
            {
                Id = id_curso,
                Descripcion = lineas[0].acta.Curso.Descripcion,
                CursoActivo = s.CursosAcademicos.Any(c => c.Id == id_curso && c.activo == true),
                Planes = lineas.GroupBy(l => l.linea.Plan).Select(plan => new NotasPlanDTO
                {
                    Id = plan.Key,
                    Descripcion = plan.Key,
                    Convocatorias = plan.GroupBy(l => l.acta.Convocatoria.Id).Select(conv => new NotasConvocatoriaDTO
                    {
                        Id = conv.Key,
                        Descripcion = conv.First().acta.Convocatoria.Descripcion,
                        Asignaturas = conv.Select(l => new NotasAsignaturaDTO
                        {
                            Id = l.acta.Asignatura.Id,
                            Descripcion = l.acta.Asignatura.Descripcion,
                            Nota = l.linea.Nota.ToString("0.0", es),
                            Calificacion = l.linea.Calificacion,
                            Definitiva = l.acta.CERRADADEFI,
                        }).ToList(),
                    }).ToList(),
                }).ToList(),
            });
        }));

        tutorado.MapGet("progresoresumen", (int alumno_tipo_documento, string alumno_documento, Store store) => store.Con(s =>
            s.Expediente(alumno_tipo_documento, alumno_documento) is { } expediente
                ? expediente.Progreso.Select(AlumnoEndpoints.Resumen).ToList()
                : s.ProgresosAlumnos.Where(p => p.documento == alumno_documento).Select(p => p.plan).ToList()));
        #endregion

        #region Tutorías
        porIdg.MapGet("tutorias", (long idg_riu, Store store) => store.Con(s =>
            s.Tutorias.Where(t => t.idg_riu == idg_riu).Select(t => ConUbicacion(s, t)).ToList()));

        porIdg.MapPost("tutorias", (long idg_riu, HorarioTutoriaDTO tutoria, ClaimsPrincipal user, Store store) => store.Con(s =>
        {
            if (Errores(tutoria) is { } errores) return errores;
            var profesor = s.Usuarios.FirstOrDefault(u => u.idg_riu == idg_riu);
            tutoria.cod_horario_tutoria = s.Tutorias.Select(t => t.cod_horario_tutoria).DefaultIfEmpty(0).Max() + 1;
            tutoria.idg_riu = idg_riu;
            tutoria.tipo_documento = profesor?.tipo_documento ?? 0;
            tutoria.numero_documento = profesor?.numero_documento ?? "";
            s.Tutorias.Add(tutoria);
            return Results.Ok(ConUbicacion(s, tutoria));
        }));

        porIdg.MapPut("tutorias/{cod_horario_tutoria:long}", (long idg_riu, long cod_horario_tutoria, HorarioTutoriaDTO tutoria, Store store) => store.Con(s =>
        {
            int idx = s.Tutorias.FindIndex(t => t.idg_riu == idg_riu && t.cod_horario_tutoria == cod_horario_tutoria);
            if (idx < 0) return Results.NotFound();
            if (Errores(tutoria) is { } errores) return errores;
            tutoria.cod_horario_tutoria = cod_horario_tutoria;
            tutoria.idg_riu = idg_riu;
            s.Tutorias[idx] = tutoria;
            return Results.Ok(ConUbicacion(s, tutoria));
        }));

        porIdg.MapPut("tutorias/{cod_horario_tutoria:long}/activa/{activa:bool}", (long idg_riu, long cod_horario_tutoria, bool activa, Store store) => store.Con(s =>
        {
            var tutoria = s.Tutorias.FirstOrDefault(t => t.idg_riu == idg_riu && t.cod_horario_tutoria == cod_horario_tutoria);
            if (tutoria == null) return Results.NotFound();
            tutoria.activa = activa;
            return Results.Ok();
        }));

        porIdg.MapDelete("tutorias/{cod_horario_tutoria:long}", (long idg_riu, long cod_horario_tutoria, Store store) => store.Con(s =>
            s.Tutorias.RemoveAll(t => t.idg_riu == idg_riu && t.cod_horario_tutoria == cod_horario_tutoria) > 0 ? Results.Ok() : Results.NotFound()));
        #endregion

        #region Datos personales
        profesores.MapGet("{usuario}/datospersonales", (string usuario, HttpContext ctx, Store store) =>
            !Permitido(ctx, u => u.usuario == usuario) ? Results.Forbid()
            : store.Con(s => s.Profesores.FirstOrDefault(p => p.usuario == usuario)) is { } profesor ? Results.Ok(profesor) : Results.NotFound());
        #endregion

        #region Campus Virtual
        // The body of these calls is itself a ServiceResult, as the client reads it.
        profesores.MapGet("cvcursoactivo", (Store store) => ServiceResult<string>.Success(store.Con(s => s.CVCursoActivo)));

        porIdg.MapGet("cursos/{curso}/cvasignaturascursos", (long idg_riu, string curso, Store store) => store.Con(s =>
            ServiceResult<List<CVAsignaturaDTO>>.Success(CVAsignaturas(s, idg_riu, curso).ToList())));

        porIdg.MapGet("cursos/{curso}/cvasignaturas/{codigo}", (long idg_riu, string curso, string codigo, Store store) => store.Con(s =>
            CVAsignaturas(s, idg_riu, curso).FirstOrDefault(a => a.codigoAsignatura == codigo) is { } asignatura
                ? ServiceResult<CVAsignaturaDTO>.Success(asignatura) : ServiceResult<CVAsignaturaDTO>.Failure("Asignatura no encontrada")));

        // Groups of the subject still to virtualise and those already in a course.
        porIdg.MapGet("cursos/{curso}/cvasignaturas/{codigo}/grupos/{grupo}/responsables", (long idg_riu, string curso, string codigo, string grupo, Store store) => store.Con(s =>
            CVAsignaturas(s, idg_riu, curso).Where(a => a.codigoAsignatura == codigo)
                .SelectMany(a => a.Grupos.Concat(a.Cursos.SelectMany(c => c.Grupos ?? [])))
                .FirstOrDefault(g => g.codigoGrupoActividad == grupo) is { } encontrado
                ? ServiceResult<List<ProfesorDTO>>.Success(encontrado.Responsables ?? [])
                : ServiceResult<List<ProfesorDTO>>.Failure("Grupo no encontrado")));

        // Creates the course with the chosen groups, which stop being pending.
        porIdg.MapPost("cursos/{curso}/cvcursos", (long idg_riu, string curso, CVNuevoCursoDTO nuevo, Store store) => store.Con(s =>
        {
            var asignatura = CVAsignaturas(s, idg_riu, curso).FirstOrDefault(a => a.codigoAsignatura == nuevo.codigoasignatura);
            var codigos = nuevo.listagruposavirtualizar ?? [];
            if (asignatura == null || codigos.Count == 0 || string.IsNullOrWhiteSpace(nuevo.nombrecurso)
                || !codigos.All(c => asignatura.Grupos.Any(g => g.codigoGrupoActividad == c)))
                return ServiceResult<CVCursoDTO>.Failure("Datos del curso no válidos");

            int id = s.CVAsignaturas.SelectMany(a => a.asignatura.Cursos).Select(c => int.TryParse(c.idCursoMoodle, out int n) ? n : 0).DefaultIfEmpty(5000).Max() + 1;
            var nuevoCurso = new CVCursoDTO
            {
                idCursoMoodle = id.ToString(),
                usuario = nuevo.usuario,
                cursoAcademico = curso,
                nombreCursoMoodle = nuevo.nombrecurso,
                idNumberMoodle = $"{curso}-{id}",
                codigoAsignatura = asignatura.codigoAsignatura,
                teams = "N",
                url = $"https://campusvirtual.universidad.example/course/view.php?id={id}",
                Grupos = asignatura.Grupos.Where(g => codigos.Contains(g.codigoGrupoActividad)).ToList(),
            };
            foreach (var grupo in nuevoCurso.Grupos)
            {
                grupo.idCursoMoodle = nuevoCurso.idCursoMoodle;
                grupo.idNumberMoodle = nuevoCurso.idNumberMoodle;
                grupo.nombreCursoMoodle = nuevoCurso.nombreCursoMoodle;
                grupo.urlCursoMoodle = nuevoCurso.url;
                grupo.virtualizado = true;
            }
            asignatura.Grupos.RemoveAll(g => codigos.Contains(g.codigoGrupoActividad));
            asignatura.Cursos.Add(nuevoCurso);
            return ServiceResult<CVCursoDTO>.Success(nuevoCurso);
        }));

        // Requests the Teams space of a course; web courses (centre CW) have none.
        porIdg.MapPut("cursos/{curso}/cvcursos/{idcurso}", (long idg_riu, string curso, string idcurso, CVNuevoCursoTeamsDTO solicitud, Store store) => store.Con(s =>
        {
            var asignatura = CVAsignaturas(s, idg_riu, curso).FirstOrDefault(a => a.Cursos.Any(c => c.idCursoMoodle == idcurso));
            if (asignatura == null || asignatura.codigoCentro == "CW")
                return ServiceResult<CVNuevoCursoTeamsDTO>.Failure("Curso no encontrado");
            asignatura.Cursos.First(c => c.idCursoMoodle == idcurso).teams = "S";
            return ServiceResult<CVNuevoCursoTeamsDTO>.Success(solicitud);
        }));
        #endregion

        #region Encuestas
        porIdg.MapGet("cursos/{curso}/encuestas", (long idg_riu, string curso, Store store) => store.Con(s =>
        {
            var encuestas = EncuestasProfesor(s, idg_riu).Where(e => e.curso_academico == curso).ToList();
            var profesor = s.Usuarios.FirstOrDefault(u => u.idg_riu == idg_riu);
            return ServiceResult<EncuestasResultadoDTO>.Success(new EncuestasResultadoDTO
            {
                curso_academico = curso,
                tipo_documento = profesor?.tipo_documento.ToString(),
                numero_documento = profesor?.documento,
                profesor = encuestas.FirstOrDefault()?.profesor ?? $"{profesor?.nombre} {profesor?.apellidos}",
                departamento = encuestas.FirstOrDefault()?.departamento,
                area = encuestas.FirstOrDefault()?.area,
                encuestas = encuestas.Cast<EncuestaDTO>().ToList(),
            });
        }));

        // The PDF of the stored survey the body names.
        porIdg.MapPost("encuestas/pdfasignatura", (long idg_riu, ProfesorEncuestaDTO pedida, Store store) =>
        {
            var encuesta = store.Con(s => EncuestasProfesor(s, idg_riu).FirstOrDefault(e => e.id_cabecera == pedida.id_cabecera));
            if (encuesta == null) return Results.NotFound();
            var lineas = new List<string>
            {
                "Valoración de actividad docente", "",
                $"Profesor/a: {encuesta.profesor}", $"Departamento: {encuesta.departamento}",
                $"Curso académico: {encuesta.curso_academico}", $"Centro: {encuesta.des_centro}", $"Plan: {encuesta.des_plan}",
                $"Asignatura: {encuesta.des_asignatura}", $"Modelo: {encuesta.tipo_encuesta}",
                $"Encuestas contestadas: {encuesta.encuestas_contestadas}", $"Media del profesor/a: {encuesta.media_profesor}", "",
            };
            lineas.AddRange(encuesta.preguntas.Select(p => $"{p.des_pregunta}: {p.media.ToString(es)} ({p.respuestas} respuestas)"));
            return Results.File(Pdf.Texto([.. lineas]), "application/pdf", "encuesta.pdf");
        });

        // The certificate of every survey of the teacher, as base64 PDF in Data.
        porIdg.MapGet("encuestas/certificado", (long idg_riu, Store store) =>
        {
            var encuestas = store.Con(s => EncuestasProfesor(s, idg_riu).OrderBy(e => e.curso_academico).ThenBy(e => e.des_asignatura).ToList());
            if (encuestas.Count == 0) return ServiceResult<string>.Failure("No hay encuestas");
            var lineas = new List<string> { "Certificado de valoración de la actividad docente", "", $"Profesor/a: {encuestas[0].profesor}", $"Departamento: {encuestas[0].departamento}", "" };
            lineas.AddRange(encuestas.Select(e => $"{e.curso_academico}  {e.des_asignatura} ({e.des_plan}): media {e.media_profesor}, {e.encuestas_contestadas} encuestas"));
            return ServiceResult<string>.Success(Convert.ToBase64String(Pdf.Texto([.. lineas])));
        });
        #endregion

        #region Estadísticas
        estadisticas.MapGet("estadisticasacademicas", (string usuario, Store store) => store.Con(s =>
            s.EstadisticasAcademicas.Where(e => e.numero_documento == s.Usuario(usuario)?.documento).ToList()));

        // Years, their subjects and each subject's courses (one entry per course and period).
        estadisticas.MapGet("cursosacademicos", (string usuario, Store store) => store.Con(s =>
            CursosEstadisticas(s, usuario).GroupBy(c => c.idCursoAcademico).Select(anio => new EstadisticasCursoAcademicoDTO
            {
                IdCursoAcademico = anio.Key,
                DesCursoAcademico = anio.First().cursoAcademico,
                Asignaturas = anio.GroupBy(c => c.codigoAsignatura).Select(asig => new EstadisticasAsignaturaDTO
                {
                    IdAsignatura = asig.Key,
                    DesAsignatura = asig.First().nombreAsignatura,
                    Cursos = asig.ToList(),
                }).ToList(),
            }).ToList()));

        estadisticas.MapGet("cursos/{idnumber}", (string usuario, string idnumber, string? duracion, Store store) => store.Con(s =>
            CursosEstadisticas(s, usuario).FirstOrDefault(c => c.idnumber == idnumber && (string.IsNullOrEmpty(duracion) || c.duracion == duracion)) is { } curso
                ? Results.Ok(curso) : Results.NotFound()));

        // Month by month over all the teacher's courses: students' shares averaged, accesses added.
        estadisticas.MapGet("resumencursos", (string usuario, Store store) => store.Con(s =>
            CursosEstadisticas(s, usuario).SelectMany(c => c.CertificadoUso ?? []).GroupBy(m => (m.anio, m.mes)).OrderBy(g => g.Key)
                .Select(g => new EstadisticasResumenCursosDTO
                {
                    anio = g.Key.anio.ToString(),
                    mes = g.Key.mes.ToString(),
                    porcentajeAlumnosAcceso = Math.Round(g.Average(m => m.porcentajeAlumnosAccesoMes), 2),
                    alumnosDia = Math.Round(g.Sum(m => m.nAlumnosDiaMes), 2),
                    accesosTotalesProfesor = g.Sum(m => m.nAccesoTotalesProfesorMes),
                    diasDistAcceoProfesor = g.Max(m => m.nDiasDistintosAccesoProfesorMes),
                }).ToList()));

        // A certificate is definitive once its ccd has been computed (not 0).
        estadisticas.MapGet("certificadoscursos", (string usuario, Store store) => store.Con(s =>
            CursosEstadisticas(s, usuario).Select(c => new EstadisticasCertificadosCursosDTO
            {
                idnumber = c.idnumber,
                shortname = c.shortname,
                certificadoN0 = c.CU_certificadoUsoCCD,
                certificadoN1 = c.CN1_certificadoNivel1CCD,
                certificadoN2 = c.CN2_certificadoNivel2CCD,
                certificadoN0Definitivo = c.CU_ccd != 0,
                certificadoN1Definitivo = c.CN1_ccd != 0,
                certificadoN2Definitivo = c.CN2_ccd != 0,
            }).ToList()));
        #endregion
    }

    /// <summary>The signed-in user is an administrator or the one the path names.</summary>
    private static bool Permitido(HttpContext ctx, Func<UsuarioDTO, bool> mismo) =>
        ctx.User.IsInRole("admin") || (ctx.RequestServices.GetRequiredService<Store>().Con(s => s.Usuario(ctx.User)) is { } u && mismo(u));

    /// <summary>A 400 with the messages of the failed DataAnnotations, or null when valid.</summary>
    private static IResult? Errores(object modelo)
    {
        var errores = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
        return System.ComponentModel.DataAnnotations.Validator.TryValidateObject(modelo, new(modelo), errores, true)
            ? null : Results.BadRequest(errores.Select(e => new ErrorDTO { Message = e.ErrorMessage }).ToList());
    }

    private static IEnumerable<ActaDTO> Actas(Store s, string documento) =>
        s.ActasProfesores.Where(a => a.documento == documento).Select(a => a.acta);

    private static IEnumerable<(ActaDTO acta, ActaLineaDTO linea)> LineasAlumno(Store s, string documento) =>
        s.ActasProfesores.SelectMany(a => a.acta.Lineas.Where(l => l.Documento == documento).Select(l => (a.acta, l)));

    private static List<ProfesorHorarioPeriodoDTO> Periodos(Store s, string documento) =>
        s.HorariosProfesores.Where(h => h.documento == documento).Select(h => h.periodo).ToList();

    private static IEnumerable<CVAsignaturaDTO> CVAsignaturas(Store s, long idg_riu, string curso) =>
        s.CVAsignaturas.Where(a => a.idg_riu == idg_riu && a.curso == curso).Select(a => a.asignatura);

    private static IEnumerable<ProfesorEncuestaDTO> EncuestasProfesor(Store s, long idg_riu) =>
        s.Encuestas.Where(e => e.numero_documento == s.Usuarios.FirstOrDefault(u => u.idg_riu == idg_riu)?.documento);

    private static IEnumerable<EstadisticasCursoDTO> CursosEstadisticas(Store s, string usuario) =>
        s.EstadisticasCursos.Where(c => c.username == usuario);


    /// <summary>The person with the photo of the store, as the tutee list shows it.</summary>
    private static PersonaBaseDTO Copia(PersonaBaseDTO a, string? foto) => new()
    {
        idg_riu = a.idg_riu, nombre = a.nombre, apellido1 = a.apellido1, apellido2 = a.apellido2, email = a.email,
        documento = a.documento, numero_documento = a.numero_documento, tipo_documento = a.tipo_documento, foto = foto,
    };

    /// <summary>Fills the slot's campus, building and room from their codes.</summary>
    private static HorarioTutoriaDTO ConUbicacion(Store s, HorarioTutoriaDTO t)
    {
        var campus = s.Campus.FirstOrDefault(c => c.id_campus == t.id_campus);
        var edificio = campus?.Edificios.FirstOrDefault(e => e.cod_edificio == t.cod_edificio);
        var ubicacion = edificio?.Ubicaciones.FirstOrDefault(u => u.cod_ubicacion == t.cod_ubicacion);
        t.Campus = campus == null ? null! : new CampusDTO { id_campus = campus.id_campus, des_campus = campus.des_campus };
        t.des_campus = campus?.des_campus!;
        t.Edificio = edificio == null ? null! : new EdificioDTO { cod_edificio = edificio.cod_edificio, des_edificio = edificio.des_edificio };
        t.des_edificio = edificio?.des_edificio!;
        t.Ubicacion = ubicacion!;
        t.des_ubicacion = ubicacion?.des_ubicacion!;
        return t;
    }

    /// <summary>One weekly event per period, from its first day to its last.</summary>
    private static string ICal(List<ProfesorHorarioPeriodoDTO> periodos)
    {
        static string Texto(string? t) => (t ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,");
        var ical = new StringBuilder("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Universidad//SV Horario//ES\r\n");
        foreach (var p in periodos)
        {
            var dia = p.fecha_inicio.Date;
            while ((int)dia.DayOfWeek != p.dia) dia = dia.AddDays(1);
            if (dia > p.fecha_fin.Date) continue;
            ical.Append("BEGIN:VEVENT\r\n")
                .Append($"UID:{p.anio_aca}-{p.cod_asignatura}-{p.id_grp_actividad}-{p.dia}-{p.hora_inicio}@sv\r\n")
                .Append($"DTSTAMP:{DateTime.UtcNow:yyyyMMdd'T'HHmmss'Z'}\r\n")
                .Append($"DTSTART:{dia.AddHours(p.hora_inicio).AddMinutes(p.minuto_inicio):yyyyMMdd'T'HHmmss}\r\n")
                .Append($"DTEND:{dia.AddHours(p.hora_fin).AddMinutes(p.minuto_fin):yyyyMMdd'T'HHmmss}\r\n")
                .Append($"RRULE:FREQ=WEEKLY;UNTIL={p.fecha_fin.Date:yyyyMMdd}T235959\r\n")
                .Append($"SUMMARY:{Texto($"{p.des_asignatura} ({p.id_grp_actividad})")}\r\n")
                .Append($"LOCATION:{Texto(p.des_aula)}\r\n")
                .Append("END:VEVENT\r\n");
        }
        return ical.Append("END:VCALENDAR\r\n").ToString();
    }
}
