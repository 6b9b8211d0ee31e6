/*
 * Wraps the student endpoints of the server API for the Blazor client. Each method builds a route
 * from the student's document type and number, sends it through the shared HttpClient or the base
 * class helpers, and returns DTOs. Calls made through GetFromAPIAsync return a ServiceResult. Most
 * calls that send requests directly log any exception and fall back to an empty list or false, so
 * callers cannot tell a failure from an empty answer. The schedule call expands weekly periods
 * into dated slots on the client, and the two download methods hand the work to a browser script
 * or to a full page navigation.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Notas;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Net.Http.Headers;

namespace SV.Client.Services
{
    public class EstudiantesHttpService : BaseHttpService
    {
        /// <summary>
        /// Used only by DownloadHorarioICal, to send the browser to the calendar URL.
        /// </summary>
        private NavigationManager _navigationManager;
        /// <summary>
        /// Used only by DownloadProfesoresExcel, to call the browser download script.
        /// </summary>
        private IJSRuntime _JSRuntime;

        public EstudiantesHttpService(HttpClient httpClient, NavigationManager navigationManager, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
            _navigationManager = navigationManager;
            _JSRuntime = JSRuntime;
        }

        #region consultas antiguas
        public async Task<ODataServiceResult<AlumnoDTO>> GetEstudiantesAsync(string? filter = null, int? top = null, int? skip = null, string? orderby = null, string? expand = null, string? select = null, bool? count = null)
        {
            // GetODataUri adds the given OData query options to the route; exceptions from this
            // call are not caught and reach the caller.
            var uri = new Uri(baseUri, "apiodata/estudiantes").GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            var response = await _httpClient.SendAsync(httpRequestMessage);
            return await response.ReadAsync<ODataServiceResult<AlumnoDTO>>();
        }
        #endregion

        public async Task<ServiceResult<IEnumerable<CursoDTO>>> GetEstudianteCursosAsync(int tipo_documento, string documento)
        {
            try
            {
                string path = $"api/estudiantes/{tipo_documento}/{documento}/cursos";

                var datos = await GetFromAPIAsync<IEnumerable<CursoDTO>>(path);
                // A null payload becomes an empty sequence so callers can enumerate it safely; Ok
                // and Message are left as the server sent them.
                if (datos.Data == null) datos.Data = Enumerable.Empty<CursoDTO>();
                return datos;
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, and the method then returns a Failure result.
                Console.WriteLine(ex);
            }

            return ServiceResult<IEnumerable<CursoDTO>>.Failure();
        }

        public async Task<ServiceResult<NotasCursoDTO>> GetEstudianteNotasAsync(int tipoDocumento, string documento, string idCurso)
        {
            string path = $"api/estudiantes/{tipoDocumento}/{documento}/cursos/{idCurso}/notas";

            var datos = await GetFromAPIAsync<NotasCursoDTO>(path);
            // A null payload becomes an empty NotasCursoDTO; there is no try block, so exceptions
            // propagate to the caller.
            if (datos.Data == null) datos.Data = new NotasCursoDTO();
            return datos;
        }

        public async Task<List<EstudioDTO>> GetEstudianteEstudiosAsync(string documento)
        {
            List<EstudioDTO>? lista;
            try
            {
                // This route has no document type segment, unlike the other student routes.
                var uri = new Uri(baseUri, "api/estudiantes/" + documento + "/estudios");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                lista = await response.ReadAsync<List<EstudioDTO>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // On any exception the caller gets an empty list.
                lista = new List<EstudioDTO>();
            }
            return lista;
        }

        public async Task<bool> PutEstudianteEstudioAnulaAsync(string documento, string cod_plan)
        {
            // Starts as false so any failure reports that the study was not cancelled.
            bool anulada = false;
            try
            {
                var uri = new Uri(baseUri, $"api/estudiantes/{documento}/estudios/{cod_plan}/anula");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                // The PUT has no body; the bool the server returns is the result.
                anulada = await response.ReadAsync<bool>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                anulada = false;
            }
            return anulada;
        }

        public async Task<List<EstudianteProfesorDTO>> GetEstudianteProfesoresAsync(int tipo_documento, string documento)
        {
            List<EstudianteProfesorDTO>? lista;
            try
            {
                var uri = new Uri(baseUri, $"api/estudiantes/{tipo_documento}/{documento}/profesores");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                lista = await response.ReadAsync<List<EstudianteProfesorDTO>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                lista = new List<EstudianteProfesorDTO>();
            }
            return lista;
        }

        public async Task<List<EstudianteProfesorDTO>> GetEstudianteProfesoresByAsignaturaAsync(int tipo_documento, string documento, string curso, int cod_asignatura)
        {
            List<EstudianteProfesorDTO>? lista;
            try
            {
                // Narrows the teacher list to one course and one subject of the student.
                var uri = new Uri(baseUri, $"api/estudiantes/{tipo_documento}/{documento}/cursos/{curso}/asignaturas/{cod_asignatura}/profesores");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                lista = await response.ReadAsync<List<EstudianteProfesorDTO>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                lista = new List<EstudianteProfesorDTO>();
            }
            return lista;
        }

        /// <summary>
        /// Fetches the teachers' list with the signed-in user's cookie, asking the server with
        /// response_type for a spreadsheet instead of JSON, and saves it as profesores.xlsx.
        /// </summary>
        public async Task DownloadProfesoresExcel(int tipoDocumento, string documento)
        {
            // response_type asks the same teachers route for a spreadsheet instead of JSON.
            string path = $"api/estudiantes/{tipoDocumento}/{documento}/profesores?response_type=application/ms-excel";
            // The script receives an anonymous object holding the relative path and the file name
            // to save as.
            await _JSRuntime.InvokeVoidAsync("secureDownloadFromUrl", new { path, filename = "profesores.xlsx" });
        }

        #region MI PLAN, MI HORARIO

        public async Task<List<PlanDTO>>? GetEstudiantePlanesActivosAsync(int tipo_documento, string documento)
        {
            // Created before the try block so an exception leaves the caller with an empty list.
            var lista = new List<PlanDTO>();
            try
            {
                var uri = new Uri(baseUri, $"api/estudiantes/{tipo_documento}/{documento}/planesactivos");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                lista = await response.ReadAsync<List<PlanDTO>>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return lista;
        }

        public async Task<List<EstudianteHorarioSlotDTO>> GetEstudianteHorarioAsync(int tipo_documento, string documento)
        {
            var slots = new List<EstudianteHorarioSlotDTO>();

            try
            {
                var uri = new Uri(baseUri, $"api/estudiantes/{tipo_documento}/{documento}/horario");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(httpRequestMessage);
                var lista = await response.ReadAsync<List<EstudianteHorarioPeriodoDTO>>();

                // Each period carries a date range, a weekday and the start and end times; it is
                // turned into one slot for every matching day in the range.
                foreach (var p in lista)
                {
                    // Only the date part is used, so the time of day in fecha_inicio does not
                    // shift the loop.
                    var dt = p.fecha_inicio.Date;
                    // The end date is inclusive.
                    while (dt <= p.fecha_fin.Date)
                    {
                        // DayOfWeek converts to 0 for Sunday through 6 for Saturday, so dia must
                        // use the same numbering. For example, a two-week range with dia 1 yields
                        // two Monday slots, and hora_inicio 9 with minuto_inicio 30 makes each
                        // slot start at 09:30.
                        if (Convert.ToInt32(dt.DayOfWeek) == p.dia)
                        {
                            var slot = new EstudianteHorarioSlotDTO
                            {
                                inicio = dt.Date.AddHours(p.hora_inicio).AddMinutes(p.minuto_inicio),
                                fin = dt.Date.AddHours(p.hora_fin).AddMinutes(p.minuto_fin),
                                descripcion = $"{p.des_asignatura} ({p.id_grp_actividad}) - {p.des_aula}",
                                anio_aca = p.anio_aca,
                                cod_plan = p.cod_plan,
                                cod_asignatura = p.cod_asignatura,
                                des_asignatura = p.des_asignatura,
                                des_aula = p.des_aula,
                                id_grp_actividad = p.id_grp_actividad,
                            };
                            slots.Add(slot);
                        }

                        // Steps one day at a time, so the cost grows with the length of the date
                        // range.
                        dt = dt.AddDays(1);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Slots added before the exception are discarded, and the caller gets an empty
                // list.
                slots = new List<EstudianteHorarioSlotDTO>();
            }
            return slots;
        }

        public async Task DownloadHorarioICal(int tipoDocumento, string documento)
        {
            // Reads the bearer token that the shared client already attaches to its requests.
            var tokenValue = _httpClient.DefaultRequestHeaders.Authorization;
            string token = tokenValue.Parameter;

            string path = $"api/estudiantes/{tipoDocumento}/{documento}/horario/ical";
            // A full page navigation cannot add custom headers, so the token travels as the
            // access_token query parameter, with response_type selecting the calendar format.
            var uri = new Uri(baseUri, path + "?response_type=text/calendar&access_token=" + token);

            // forceLoad set to true makes the browser request the URL itself instead of routing
            // inside the app, so the server response reaches the browser directly.
            _navigationManager.NavigateTo(uri.AbsoluteUri ?? "", true);
        }

        #endregion
    }
}
