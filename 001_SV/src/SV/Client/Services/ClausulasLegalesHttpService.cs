/*
 * Typed client for the legal-clauses API: each call builds a path such as
 * api/clausulaslegales/{entity} or, for id 7, api/clausulaslegales/{entity}/7, and delegates to
 * the generic bare-payload helpers of BaseHttpService, so errors arrive as ServiceResult values
 * rather than exceptions.
 */
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;

namespace SV.Client.Services
{
    public class ClausulasLegalesHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : BaseHttpService(httpClient, sessionStorage)
    {
        private readonly string baseApi = "api/clausulaslegales";

        public async Task<ServiceResult<IEnumerable<T>>> GetAllAsync<T>(string entity)
        {
            var path = $"{baseApi}/{entity}";
            var datos = await GetFromAPIAsync<IEnumerable<T>>(path);
            // A null payload becomes an empty sequence so callers can enumerate without a null
            // check; Ok still reports whether the fetch worked.
            if (datos.Data == null)
                datos.Data = Enumerable.Empty<T>();
            return datos;
        }

        public async Task<ServiceResult<T>> CreateAsync<T>(string entity, T app)
        {
            var path = $"{baseApi}/{entity}";
            var datos = await PostToAPIAsync<T>(path, app);
            if (datos.Data == null)
                datos.Data = default(T);
           return datos;
        }

        public async Task<ServiceResult<T>> UpdateAsync<T>(string entity,int id, T app)
        {
            var path = $"{baseApi}/{entity}/{id}";
            var datos = await PutToAPIAsync<T>(path, app);
            if (datos.Data == null)
                datos.Data = default(T);
            return datos;
        }

        public async Task<ServiceResult<bool>> DeleteAsync<T>(string entity, int id, T app)
        {
            var path = $"{baseApi}/{entity}/{id}";
            var datos = await DeleteToAPIAsync<T, List<ErrorDTO>>(path, app);
            // The API's reply is not passed on and Data is always true, so callers must check Ok
            // and Message, not Data.
            var result = new ServiceResult<bool>() { Ok = datos.Ok, Data = true, Message = datos.Message };
            return result;
        }
    }
}
