using System.Text;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using SV.SharedMain.DTO.Comun;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Services
{
    /// <summary>
    /// Users of the back end: OData-style search and paging, one user, a user's roles, and the
    /// roles of the signed-in user. Calls follow RolesOdataService.
    /// </summary>
    public class UsersOdataService : BaseHttpService
    {
        private readonly IJSRuntime js;

        public UsersOdataService(HttpClient httpClient, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
            js = JSRuntime;
        }

        public async Task<ODataServiceResult<UsuarioDTO>> GetUsersAsync(string filter = null, int? top = null, int? skip = null, string orderby = null, string expand = null, string select = null, bool? count = null)
        {
            Uri uri = new Uri(baseUri, $"apiodata/usuarios");
            uri = uri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);

            HttpResponseMessage response = await _httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, uri));

            return await response.ReadAsync<ODataServiceResult<UsuarioDTO>>();
        }

        public async Task<UsuarioDTO> GetUserAsync(long id)
        {
            Uri uri = new Uri(baseUri, $"api/usuarios/{id}");

            HttpResponseMessage response = await _httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, uri));

            return await response.ReadAsync<UsuarioDTO>();
        }

        public async Task<HttpResponseMessage> UpdateUserRolesAsync(long idg_riu, UsuarioDTO item)
        {
            Uri uri = new Uri(baseUri, $"api/usuarios/{idg_riu}/roles");

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
            httpRequestMessage.Content = new StringContent(System.Text.Json.JsonSerializer.Serialize(item.Roles), Encoding.UTF8, "application/json");

            return await _httpClient.SendAsync(httpRequestMessage);
        }

        /// <summary>
        /// Every role of the signed-in user, not only the active one.
        /// </summary>
        public Task<ServiceResult<List<RolDTO>>> GetUserRolesAsync() => GetFromAPIAsync<List<RolDTO>>("api/usuarios/misroles");

        /// <summary>
        /// Downloads the users that match the grid's filter and order as an Excel file.
        /// </summary>
        public async Task DownloadUsersExcel(string filter, string orderby)
        {
            Uri uri = new Uri(baseUri, $"api/usuarios/excel");
            uri = uri.GetODataUri(filter: filter, orderby: orderby);
            await js.InvokeVoidAsync("secureDownloadFromUrl", new { path = uri.PathAndQuery.TrimStart('/'), filename = "usuarios.xlsx" });
        }
    }
}
