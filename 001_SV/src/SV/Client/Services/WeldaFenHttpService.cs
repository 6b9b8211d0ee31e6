using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Convalidaciones;
using SV.SharedMain.DTO.Models.Entidad.CreditosReconocidos;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using SV.SharedMain.DTO.Models.Entidad.Matriculas;
using SV.SharedMain.DTO.Models.Entidad.Progreso;
using SV.SharedMain.DTO.Models.Entidad.Progreso.Resumen;
using SV.SharedMain.DTO.Models.Entidad.Recibos;
using SV.SharedMain.DTO.Models.Entidad.Traslados;

namespace SV.Client.Services
{
    /// <summary>
    /// The student's academic record in the back end: enrolments, progress, recognitions,
    /// transfers, receipts, personal data and personal tutor, each by the student's document type
    /// and number. Lists that the pages may reload on demand are cached in session storage.
    /// </summary>
    public class WeldaFenHttpService : BaseHttpService
    {
        private readonly string baseApi = "api/weldafen/estudiantes";

        public WeldaFenHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage) { }

        private string Ruta(int tipo_documento, string documento, string recurso) => $"{baseApi}/{tipo_documento}/{documento}/{recurso}";

        public Task<ServiceResult<List<MatriculasCursoDTO>>> GetMatriculasAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<List<MatriculasCursoDTO>>(Ruta(tipo_documento, documento, "matriculas"));

        public Task<ServiceResult<List<ProgresoPlanDTO>>> GetMiProgresoAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<List<ProgresoPlanDTO>>(Ruta(tipo_documento, documento, "progreso"));

        /// <summary>
        /// The credit totals per plan for the home page, kept in session storage once read.
        /// </summary>
        public Task<ServiceResult<List<ProgresoResumenPlanDTO>>> GetMiProgresoResumenAsync(int tipo_documento, string documento) =>
            GetFromStorageOrAPIAsync<List<ProgresoResumenPlanDTO>>(Ruta(tipo_documento, documento, "progresoresumen"));

        public Task<ServiceResult<List<ConvalidacionesPlanDTO>>> GetConvalidacionesAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<List<ConvalidacionesPlanDTO>>(Ruta(tipo_documento, documento, "convalidaciones"));

        /// <summary>
        /// reload=true skips the copy kept in session storage and asks the back end again.
        /// </summary>
        public Task<ServiceResult<List<CreditosReconocidosPlanDTO>>> GetCreditosReconocidosAsync(int tipo_documento, string documento, bool reload = false) =>
            GetFromStorageOrAPIAsync<List<CreditosReconocidosPlanDTO>>(Ruta(tipo_documento, documento, "creditosreconocidos"), reload);

        public Task<ServiceResult<List<TrasladosTrasladoDTO>>> GeTrasladosAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<List<TrasladosTrasladoDTO>>(Ruta(tipo_documento, documento, "traslados"));

        public Task<ServiceResult<List<RecibosCursoDTO>>> GetRecibosCursosAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<List<RecibosCursoDTO>>(Ruta(tipo_documento, documento, "recibos"));

        /// <summary>
        /// The student's personal tutor, with the tutor's photo in foto.
        /// </summary>
        public Task<ServiceResult<PersonaBaseDTO>> GetEstudianteTutorAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<PersonaBaseDTO>(Ruta(tipo_documento, documento, "tutor"));

        public Task<ServiceResult<PersonaDTO>> GetDatosPersonalesAsync(int tipo_documento, string documento) =>
            GetFromAPIAsync<PersonaDTO>(Ruta(tipo_documento, documento, "datospersonales"));

        /// <summary>
        /// The back end answers with its ServiceResult, holding the record as saved.
        /// </summary>
        public Task<ServiceResult<PersonaDTO>> UpdateDatosPersonalesAsync(int tipo_documento, string documento, PersonaDTO datos) =>
            PutAsync(Ruta(tipo_documento, documento, "datospersonales"), datos);
    }
}
