/*
 * Reads the user's applications from api/misaplicaciones through the base class helpers, either
 * all of them or one by id. It records whether a legal clause is accepted: accepting sends a POST
 * and withdrawing sends a DELETE on the same route, and both results come back as a ServiceResult
 * of bool.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ClausulasLegales;
using System.Net.Http.Json;

namespace SV.Client.Services
{
    public class MisAplicacionesHttpService : BaseHttpService
    {
        private readonly string baseApi = "api/misaplicaciones";

        public MisAplicacionesHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage) { }

        public async Task<ServiceResult<List<MiAplicacionDTO>>> GetAllAsync()
        {
            string path = baseApi ?? "";
            var datos = await GetFromAPIAsync<List<MiAplicacionDTO>>(path);
            return datos;
        }

        /// <summary>
        /// The id is appended to the route as given, without encoding.
        /// </summary>
        public async Task<ServiceResult<MiAplicacionDTO>> GetAsync(string id)
        {
            string path = baseApi + "/" + id;
            var datos = await GetFromAPIAsync<MiAplicacionDTO>(path);
            return datos;
        }

        public async Task<ServiceResult<bool>> ToggleClausulaAceptadaAsync(int cod_aplicacion, int cod_curso, int cod_clausula, bool newvalue)
        {
            ServiceResult<bool> r = new ServiceResult<bool>();
            if (newvalue)
            {
                string path = $"{baseApi}/clausulas/{cod_aplicacion}/{cod_curso}/{cod_clausula}";
                // The body is newvalue, which is always true in this branch.
                r = await PostToAPIAsync<bool>(path, newvalue);
            }
            else
            {
                string path = $"{baseApi}/clausulas/{cod_aplicacion}/{cod_curso}/{cod_clausula}";
                var r2 = await DeleteToAPIAsync(path);
                // The delete result carries no data, so its Ok flag fills both Ok and Data; a
                // successful withdrawal therefore returns Data true, not the new value false.
                r = new ServiceResult<bool> { Ok = r2.Ok, Data = r2.Ok };
            }

            return r;
        }
    }
}
