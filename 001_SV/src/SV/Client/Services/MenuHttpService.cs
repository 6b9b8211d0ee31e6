/*
 * Loads the menu items from api/menu through the base class GetFromAPIAsync and replaces a null
 * payload with an empty sequence, so the menu can always be enumerated.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using System.Net.Http.Json;

namespace SV.Client.Services
{
    public class MenuHttpService : BaseHttpService
    {
        private readonly string baseApi = "api/menu";

        public MenuHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage) { }

        public async Task<ServiceResult<IEnumerable<MenuItemDTO>>> GetAllAsync()
        {
            string path = baseApi ?? "";
            var datos = await GetFromAPIAsync<IEnumerable<MenuItemDTO>>(path);
            if (datos.Data == null) datos.Data = Enumerable.Empty<MenuItemDTO>();
            return datos;
        }
    }
}
