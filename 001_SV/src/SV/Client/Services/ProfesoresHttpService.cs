/*
 * Client-side wrapper for the teacher endpoints of the API, covering timetable, tutored students,
 * statistics, Campus Virtual courses and surveys. Each method builds a path under api/profesores
 * or api/estadisticas and sends it through a BaseHttpService helper; the timetable is the
 * exception and uses a raw SendAsync on the shared HttpClient. Results are made safe for callers
 * in one of two ways: a null payload is swapped for an empty collection or object, or exceptions
 * are caught, logged to the console and turned into a Failure result. Two downloads bypass the
 * helpers: one reloads the browser at the calendar URL, the other asks the JavaScript function
 * secureDownloadFromUrl to fetch the Excel path.
 */
using SV.Client;
using Microsoft.AspNetCore.Components;
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using Microsoft.JSInterop;
using Radzen;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using SV.SharedMain.DTO.Models.Entidad.Notas;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
using SV.SharedMain.DTO.Models.Entidad.CampuweldaFen;
using SV.SharedMain.DTO.Models.Entidad.Encuestas;

namespace SV.Client.Services
{
    /// <summary>
    /// Keeps only the navigation manager and JS runtime on top of the HttpClient and session
    /// storage passed to BaseHttpService, and holds no per-call state between requests.
    /// </summary>
    public class ProfesoresHttpService : BaseHttpService
    {

        /// <summary>
        /// Used only by DownloadHorarioICal to send the browser to the calendar URL.
        /// </summary>
        private NavigationManager _navigationManager;
        /// <summary>
        /// Used only by DownloadTutoradosExcel to call the script function that performs the file
        /// download.
        /// </summary>
        private IJSRuntime? js;

        public ProfesoresHttpService(HttpClient httpClient, NavigationManager navigationManager, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
            _navigationManager = navigationManager;
            js = JSRuntime;
        }

        /// <summary>
        /// Obtiene el horario del profesor especificado, expandiendo los periodos en slots
        /// </summary>
        public async Task<List<ProfesorHorarioSlotDTO>> GetProfesorHorarioAsync(int tipo_documento, string documento)
        {
            // Each period returned by the API is expanded into one slot per date in its range that
            // falls on the period's weekday.
            List<ProfesorHorarioSlotDTO> slots = new List<ProfesorHorarioSlotDTO>();
            try
            {
                // una llamada sola para devolver todos los periodos
                Uri uri = new Uri(baseUri, $"api/profesores/{tipo_documento}/{documento}/horario");

                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

                HttpResponseMessage response = await _httpClient.SendAsync(httpRequestMessage);
                // If lista comes back null, the foreach below throws a NullReferenceException,
                // which the catch turns into an empty list.
                List<ProfesorHorarioPeriodoDTO>? lista = await response.ReadAsync<List<ProfesorHorarioPeriodoDTO>>();
                foreach (ProfesorHorarioPeriodoDTO p in lista)
                {
                    // Only date parts are compared, so start or end values that carry a time of
                    // day still include their first and last day.
                    DateTime dt = p.fecha_inicio.Date;
                    while (dt <= p.fecha_fin.Date)
                    {
                        // DayOfWeek converts to 0 for Sunday through 6 for Saturday, so p.dia must
                        // use that numbering. Example: a two-week period starting on a Monday with
                        // dia 3 yields two slots, one on each Wednesday.
                        if (Convert.ToInt32(dt.DayOfWeek) == p.dia)
                        {
                            // Start and end are the day at midnight plus the period's hours and
                            // minutes, e.g. hora_inicio 9 and minuto_inicio 30 gives 09:30 on that
                            // date.
                            ProfesorHorarioSlotDTO slot  = new ProfesorHorarioSlotDTO() 
                            {
                                inicio = dt.Date.AddHours(p.hora_inicio).AddMinutes(p.minuto_inicio),
                                fin = dt.Date.AddHours(p.hora_fin).AddMinutes(p.minuto_fin),
                                descripcion = $"{p.des_asignatura} ({p.id_grp_actividad}) - {p.des_aula}",
                                anio_aca = p.anio_aca,
                                cod_asignatura = p.cod_asignatura,
                                des_asignatura = p.des_asignatura,
                                des_aula = p.des_aula,
                                id_grp_actividad = p.id_grp_actividad,
                            };

                            slots.Add(slot);
                        }
                        // A period whose fecha_fin is earlier than fecha_inicio never enters the
                        // loop and produces no slots.
                        dt = dt.AddDays(1);
                    }
                }
            }
            catch (Exception e)
            {
                // en el caso de haber algún error, se devuelve una lista vacia
                Console.WriteLine(e);
                // Slots added before the failure are discarded, so the caller gets either the
                // whole expansion or nothing.
                slots = new List<ProfesorHorarioSlotDTO>();
            }

            return slots;
        }

        /// <summary>
        /// Navigates to the ICalendar download for the given teacher
        /// </summary>
        public async Task DownloadHorarioICal(int tipoDocumento, string documento)
        {
            // This reads the Authorization header already set on the shared HttpClient. With the
            // host's cookie sign-in there is none, the token is empty and the cookie goes along.
            var tokenValue = _httpClient.DefaultRequestHeaders.Authorization;
            var token = tokenValue?.Parameter;
            var path = $"api/profesores/{tipoDocumento}/{documento}/horario/ical";
            // The token travels in the query because a browser navigation does not carry the
            // HttpClient's default headers; response_type asks the endpoint for the calendar
            // format.
            Uri uri = new Uri(baseUri, path + "?response_type=text/calendar&access_token=" + token);

            // forceLoad true makes the browser request the URL itself instead of the Blazor router
            // handling it. Nothing is awaited, so the task completes at once.
            _navigationManager.NavigateTo(uri.AbsoluteUri ?? "", true);
        }

        /// <summary>
        /// Obtiene las estadisticas academicas de un profesor
        /// </summary>
        public async Task<ServiceResult<List<EstadisticaAcademicaDTO>>> GetEstadisticasAcademicasAsync(string usuario)
        {
            // Unlike the other endpoints here, this one is keyed by user name rather than by
            // document type and number.
            String path = "api/estadisticas/profesores/" + usuario + "/estadisticasacademicas";
            var datos = await GetFromAPIAsync<List<EstadisticaAcademicaDTO>>(path);
            // A null payload becomes an empty list so callers can iterate or bind without a check;
            // the rest of the result is left as the base call set it.
            if (datos.Data == null)
                datos.Data = new List<EstadisticaAcademicaDTO>();

            return datos;
        }

        /// <summary>
        /// Obtiene el listado de tutorados para el profesor que se indica
        /// </summary>
        public async Task<ServiceResult<List<PersonaBaseDTO>>> GetTutoradosAsync(int tipo_documento, string numero_documento)
        {
            string path = $"api/profesores/{tipo_documento}/{numero_documento}/tutorados";
            var datos = await GetFromAPIAsync<List<PersonaBaseDTO>>(path);
            // Same null-to-empty replacement as the statistics call.
            if (datos.Data == null)
                datos.Data = new List<PersonaBaseDTO>();

            return datos;
        }

        /// <summary>
        /// Realiza la descarga del xlsx de los tutorados para el profesor que se indica
        /// </summary>
        /// <param name="numero_documento"></param>
        /// <returns></returns>
        public async Task DownloadTutoradosExcel(int tipo_documento, string numero_documento)
        {
            // response_type selects the Excel variant of the same tutorados endpoint that
            // GetTutoradosAsync reads as JSON.
            String path = $"api/profesores/{tipo_documento}/{numero_documento}/tutorados?response_type=application/ms-excel";
            // The script receives the relative path and the file name listado.xlsx; the download
            // happens in the browser, not through this service's HttpClient.
            await js.InvokeVoidAsync("secureDownloadFromUrl", new { path, filename = "listado.xlsx" });
        }

        /// <summary>
        /// Obtiene un listado de cursos del alumno sobre los que consultar las notas
        /// </summary>
        public async Task<ServiceResult<IEnumerable<CursoDTO>>> GetTutoradoNotasCursosAsync(int tipoDocumento, string documento, int alumnoTipoDocumento, string alumnoDocumento)
        {
            // Unlike the other tutored-student reads, this one also catches exceptions and returns
            // a Failure with no data.
            try
            {
                string path = $"api/profesores/{tipoDocumento}/{documento}/tutorados/{alumnoTipoDocumento}/{alumnoDocumento}/cursos";
                var datos = await GetFromAPIAsync<IEnumerable<CursoDTO>>(path);
                // Enumerable.Empty is used because the result type is IEnumerable rather than
                // List.
                if (datos.Data == null)
                    datos.Data = Enumerable.Empty<CursoDTO>();

                return datos;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return ServiceResult<IEnumerable<CursoDTO>>.Failure();
            }
        }

        /// <summary>
        /// Obitene las notas del alumno en el curso seleccionado
        /// </summary>
        public async Task<ServiceResult<NotasCursoDTO>> GetTutoradoNotasAsync(int tipoDocumento, string documento, int alumnoTipoDocumento, string alumnoDocumento, string idCurso)
        {
            string path = $"api/profesores/{tipoDocumento}/{documento}/tutorados/{alumnoTipoDocumento}/{alumnoDocumento}/cursos/{idCurso}/notas";
            var datos = await GetFromAPIAsync<NotasCursoDTO>(path);
            // A missing result becomes a default NotasCursoDTO, so callers never receive null
            // data.
            if (datos.Data == null)
                datos.Data = new NotasCursoDTO();
            return datos;
        }

        /// <summary>
        /// Obtiene el progreso de un alumno del profesor
        /// </summary>
        public async Task<ServiceResult<List<ProgresoResumenPlanDTO>>> GetTutoradoProgresoResumenAsync(int tipoDocumento, string documento, int alumnoTipoDocumento, string alumnoDocumento)
        {
            string path = $"api/profesores/{tipoDocumento}/{documento}/tutorados/{alumnoTipoDocumento}/{alumnoDocumento}/progresoresumen";
            // Only this method in the class reads through GetFromStorageOrAPIAsync, passing false
            // as its second argument.
            var datos = await GetFromStorageOrAPIAsync<List<ProgresoResumenPlanDTO>>(path, false);
            if (datos.Data == null)
                datos.Data = new List<ProgresoResumenPlanDTO>();
            return datos;
        }
        #region Campus Virtual
        /// <summary>
        /// The endpoint sends a ServiceResult itself, so GetJSONAsync decodes that wrapper and it
        /// is returned as received; a null decode or an exception falls through to Failure.
        /// </summary>
        public async Task<ServiceResult<string>> GetCVCursoActivoAsync()
        {
            try
            {
                string path = "api/profesores/cvcursoactivo";

                var datos = await GetJSONAsync<ServiceResult<string>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<string>.Failure();
        }

        public async Task<ServiceResult<List<CVAsignaturaDTO>>> GetCVAsignaturasCursosAsync(string cursoActivo, long idg_riu)
        {
            try
            {
                // Paths in this region put idg_riu before the course, the reverse of the parameter
                // order.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvasignaturascursos";

                // Same unwrap-or-Failure pattern as GetCVCursoActivoAsync.
                var datos = await GetJSONAsync<ServiceResult<List<CVAsignaturaDTO>>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<List<CVAsignaturaDTO>>.Failure();
        }

        public async Task<ServiceResult<List<CVAsignaturaDTO>>> GetCVAsignaturasAsync(string cursoActivo, long idg_riu)
        {
            try
            {
                // Differs from GetCVAsignaturasCursosAsync only in the final segment,
                // cvasignaturas.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvasignaturas";

                var datos = await GetJSONAsync<ServiceResult<List<CVAsignaturaDTO>>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<List<CVAsignaturaDTO>>.Failure();
        }

        public async Task<ServiceResult<CVAsignaturaDTO>> GetCVAsignaturaAsync(string cursoActivo, long idg_riu, string codigoAsignatura)
        {
            try
            {
                // codigoAsignatura is inserted into the path as given.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvasignaturas/{codigoAsignatura}";

                var datos = await GetJSONAsync<ServiceResult<CVAsignaturaDTO>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<CVAsignaturaDTO>.Failure();
        }

        public async Task<ServiceResult<List<CVCursoDTO>>> GetCVCursosAsync(string cursoActivo, long idg_riu)
        {
            try
            {
                // This is the same collection PostCursoCVAsync posts new courses to.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvcursos";

                var datos = await GetJSONAsync<ServiceResult<List<CVCursoDTO>>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<List<CVCursoDTO>>.Failure();
        }

        public async Task<ServiceResult<List<CVGrupoDTO>>> GetCVAsignaturaGruposAsync(string cursoActivo, long idg_riu, string codAsignatura)
        {
            try
            {
                // Groups are nested under the subject code, and responsables below a group code.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvasignaturas/{codAsignatura}/grupos";

                var datos = await GetJSONAsync<ServiceResult<List<CVGrupoDTO>>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<List<CVGrupoDTO>>.Failure();
        }

        public async Task<ServiceResult<List<ProfesorDTO>>> GetCVAsignaturaGrupoResponsablesAsync(string cursoActivo, long idg_riu, string codAsignatura, string codGrupo)
        {
            try
            {
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvasignaturas/{codAsignatura}/grupos/{codGrupo}/responsables";

                var datos = await GetJSONAsync<ServiceResult<List<ProfesorDTO>>>(path);

                if (datos != null)
                    return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<List<ProfesorDTO>>.Failure();
        }

        public async Task<ServiceResult<CVCursoDTO>> PostCursoCVAsync(string cursoActivo, CVNuevoCursoDTO curso, long idg_riu)
        {
            try
            {
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvcursos";

                // Whatever PostAsync returns, including its own failure, is passed straight back;
                // only an exception reaches the Failure below.
                var datos = await PostAsync<CVNuevoCursoDTO, CVCursoDTO>(path, curso);

                return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return ServiceResult<CVCursoDTO>.Failure();
        }

        public async Task<ServiceResult> PutCursoTeamsCVAsync(string cursoActivo, CVNuevoCursoTeamsDTO curso, long idg_riu)
        {
            try
            {
                // curso.idcurso selects the target course in the path, so it must be set; a null
                // curso throws here and ends in Failure.
                string path = $"api/profesores/{idg_riu}/cursos/{cursoActivo}/cvcursos/{curso.idcurso}";

                var datos = await PutAsync(path, curso);

                return datos;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return ServiceResult.Failure();
        }
        #endregion
        #region Encuestas
        /// <summary>
        /// Devuelve las encuestas pertinentes en el caso de que exitan para el usuario profesor
        /// </summary> 
        /// <param name="idg_riu"></param>
        /// <returns></returns>
        public async Task<ServiceResult<EncuestasResultadoDTO>> GetEncuestasAsync(string curso, long idg_riu)
        {
            try
            {
                string path = $"api/profesores/{idg_riu}/cursos/{curso}/encuestas";
                // Unwrapped the same way as the Campus Virtual reads.
                ServiceResult<EncuestasResultadoDTO>? result = await GetJSONAsync<ServiceResult<EncuestasResultadoDTO>>(path);
                if (result != null)
                    return result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ServiceResult<EncuestasResultadoDTO>.Failure();
        }

        /// <summary>
        /// Obtenga el PDF correspondiente a la encuesta seleccionada
        /// </summary>
        public async Task<string?> GetEncuestaPDFAsync(long idg_riu, ProfesorEncuestaDTO encuesta)
        {
            try
            {
                string path = $"api/profesores/{idg_riu}/encuestas/pdfasignatura";
                // The survey is posted as the body with application/pdf as the requested type;
                // null or an exception yields null instead of a ServiceResult.
                string? base64 = await PostBase64Async<ProfesorEncuestaDTO>(path, encuesta, "application/pdf");
                if (base64 != null)
                    return base64;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Obtenga el documento html del certificado de docencia
        /// </summary>
        public async Task<ServiceResult<string>> GetEncuestasCertificadoAsync(long idg_riu)
        {
            try
            {
                string path = $"api/profesores/{idg_riu}/encuestas/certificado";
                // Uses GetAsync<string> instead of decoding a server-sent ServiceResult with
                // GetJSONAsync.
                ServiceResult<string>? result = await GetAsync<string>(path);

                if (result != null)
                    return result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // The only failure in this class that carries a message, returned both for a null
            // result and for an exception.
            return ServiceResult<string>.Failure("Error de comunicación con el servidor");
        }

        #endregion
    }
}
