using Blazored.SessionStorage;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Client.Services
{
    /// <summary>
    /// Data shared by several areas: academic years, campus and buildings, and people's photos.
    /// Lists that rarely change are cached in session storage.
    /// </summary>
    public class CommonHttpService : BaseHttpService
    {
        private readonly string baseApi = "api/common";

        public CommonHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage) { }

        /// <summary>
        /// Photo shown when a person has none: one grey pixel as base64 PNG, drawn at the photo's size.
        /// </summary>
        public string DefaultProfileImage =>
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGM4ceLEfwAIDANYH/+28wAAAABJRU5ErkJggg==";

        public async Task<List<CursoDTO>?> GetCursosAsync() =>
            (await GetFromStorageOrAPIAsync<List<CursoDTO>>($"{baseApi}/cursos")).Data;

        public async Task<List<CursoDTO>?> GetCursosWithEncuestasAsync() =>
            (await GetFromStorageOrAPIAsync<List<CursoDTO>>($"{baseApi}/cursos/encuestas")).Data;

        public async Task<List<CampusDTO>?> GetCampusAsync() =>
            (await GetFromStorageOrAPIAsync<List<CampusDTO>>($"{baseApi}/campus")).Data;

        public async Task<List<EdificioDTO>?> GetEdificiosAsync(int id_campus) =>
            (await GetFromStorageOrAPIAsync<List<EdificioDTO>>($"{baseApi}/campus/{id_campus}/edificios")).Data;

        public async Task<List<EdificioUbicacionDTO>?> GetEdificioUbicacionesAsync(int id_campus, string cod_edificio) =>
            (await GetFromStorageOrAPIAsync<List<EdificioUbicacionDTO>>($"{baseApi}/campus/{id_campus}/edificios/{cod_edificio}/ubicaciones")).Data;

        /// <summary>
        /// The person's photo as base64, or null when the back end has none.
        /// </summary>
        public Task<string> GetFotoBase64Async(int tipo_documento, string documento) =>
            GetBase64Async($"{baseApi}/fotos/{tipo_documento}/{documento}", "image/png");
    }
}
