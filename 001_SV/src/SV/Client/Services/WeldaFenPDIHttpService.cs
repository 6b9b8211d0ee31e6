using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Actas;
using SV.SharedMain.DTO.Models.Entidad.Estadisticas;

namespace SV.Client.Services
{
    /// <summary>
    /// The teaching staff's data in the academic back end: grade reports, tutoring hours,
    /// personal data and the virtual campus statistics of their courses.
    /// </summary>
    public class WeldaFenPDIHttpService : BaseHttpService
    {
        public WeldaFenPDIHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
        }

        #region Actas
        /// <summary>
        /// Courses in which the teacher has grade reports
        /// </summary>
        public async Task<ServiceResult<List<CursoDTO>>> GetActasCursosAsync(int tipo_documento, string documento)
        {
            string path = $"api/profesores/{tipo_documento}/{documento}/actas/cursos";
            return await GetFromAPIAsync<List<CursoDTO>>(path);
        }

        /// <summary>
        /// Subjects of the course with their groups
        /// </summary>
        public async Task<ServiceResult<List<AsignaturaDTO>>> GetActasAsignaturasAsync(int tipo_documento, string documento, string curso)
        {
            string path = $"api/profesores/{tipo_documento}/{documento}/actas/cursos/{curso}/asignaturas";
            return await GetFromAPIAsync<List<AsignaturaDTO>>(path);
        }

        /// <summary>
        /// Exam sessions of the course
        /// </summary>
        public async Task<ServiceResult<List<ConvocatoriaDTO>>> GetActasConvocatoriasAsync(int tipo_documento, string documento, string curso)
        {
            string path = $"api/profesores/{tipo_documento}/{documento}/actas/cursos/{curso}/convocatorias";
            return await GetFromAPIAsync<List<ConvocatoriaDTO>>(path);
        }

        /// <summary>
        /// Grade reports of one group of a subject in one exam session, with their lines
        /// </summary>
        public async Task<ServiceResult<List<ActaDTO>>> GetActasAsync(int tipo_documento, string documento, string curso, string convocatoria, string grupo, string asignatura)
        {
            string path = $"api/profesores/{tipo_documento}/{documento}/actas/cursos/{curso}/convocatorias/{convocatoria}/asignaturas/{asignatura}/grupos/{grupo}";
            return await GetFromAPIAsync<List<ActaDTO>>(path);
        }
        #endregion

        #region Tutorías
        public async Task<ServiceResult<List<HorarioTutoriaDTO>>> GetProfesorTutoriasAsync(long idg_riu)
        {
            string path = $"api/profesores/{idg_riu}/tutorias";
            return await GetFromAPIAsync<List<HorarioTutoriaDTO>>(path);
        }

        public async Task<ServiceResult<HorarioTutoriaDTO>> CreateProfesorTutoriaAsync(long idg_riu, HorarioTutoriaDTO tutoria)
        {
            string path = $"api/profesores/{idg_riu}/tutorias";
            return await PostToAPIAsync(path, tutoria);
        }

        public async Task<ServiceResult<HorarioTutoriaDTO>> UpdateProfesorTutoriaAsync(long idg_riu, long cod_horario_tutoria, HorarioTutoriaDTO tutoria)
        {
            string path = $"api/profesores/{idg_riu}/tutorias/{cod_horario_tutoria}";
            return await PutToAPIAsync(path, tutoria);
        }

        /// <summary>
        /// The DELETE carries no body: the slot is named by its key in the path.
        /// </summary>
        public async Task<ServiceResult<List<ErrorDTO>>> DeteleProfesorTutoriaAsync(long idg_riu, long cod_horario_tutoria, HorarioTutoriaDTO tutoria)
        {
            string path = $"api/profesores/{idg_riu}/tutorias/{cod_horario_tutoria}";
            return await DeleteToAPIAsync(path);
        }

        /// <summary>
        /// Stores the slot's current activa value
        /// </summary>
        public async Task<bool> ToggleActivaProfesorTutoriaAsync(long idg_riu, HorarioTutoriaDTO tutoria)
        {
            string path = $"api/profesores/{idg_riu}/tutorias/{tutoria.cod_horario_tutoria}/activa/{tutoria.activa.ToString().ToLowerInvariant()}";
            return await SetValueToAPIAsync(path);
        }
        #endregion

        #region Datos personales
        public async Task<ServiceResult<ProfesorDTO>> GetDatosPersonalesAsync(string usuario)
        {
            string path = $"api/profesores/{usuario}/datospersonales";
            return await GetFromAPIAsync<ProfesorDTO>(path);
        }
        #endregion

        #region Estadísticas
        /// <summary>
        /// Academic years with the teacher's subjects and their virtual campus courses
        /// </summary>
        public async Task<ServiceResult<List<EstadisticasCursoAcademicoDTO>>> GetEstadisticasCursosAcademicosAsync(string usuario)
        {
            string path = $"api/estadisticas/profesores/{usuario}/cursosacademicos";
            return await GetFromAPIAsync<List<EstadisticasCursoAcademicoDTO>>(path);
        }

        /// <summary>
        /// Statistics and certificates of one virtual campus course (idnumber) for one period
        /// </summary>
        public async Task<ServiceResult<EstadisticasCursoDTO>> GetEstadisticasCursoAcademicoCursoAsync(string usuario, string idnumber, string duracion)
        {
            string path = $"api/estadisticas/profesores/{usuario}/cursos/{Uri.EscapeDataString(idnumber ?? "")}?duracion={Uri.EscapeDataString(duracion ?? "")}";
            return await GetFromAPIAsync<EstadisticasCursoDTO>(path);
        }

        /// <summary>
        /// Monthly accesses over all the teacher's courses
        /// </summary>
        public async Task<ServiceResult<List<EstadisticasResumenCursosDTO>>> GetEstadisticasResumenCursosAsync(string usuario)
        {
            string path = $"api/estadisticas/profesores/{usuario}/resumencursos";
            return await GetFromAPIAsync<List<EstadisticasResumenCursosDTO>>(path);
        }

        /// <summary>
        /// Certificates reached by each of the teacher's courses
        /// </summary>
        public async Task<ServiceResult<List<EstadisticasCertificadosCursosDTO>>> GetEstadisticasCertificadosCursosAsync(string usuario)
        {
            string path = $"api/estadisticas/profesores/{usuario}/certificadoscursos";
            return await GetFromAPIAsync<List<EstadisticasCertificadosCursosDTO>>(path);
        }
        #endregion
    }
}
