/*
 * Client for the roles administration endpoints, built on the HttpClient and baseUri from
 * BaseHttpService. Reads send a GET through SendAsync and decode the body with ReadAsync, while
 * inserts, updates and deletes return the raw HttpResponseMessage so the caller checks the status
 * itself. Query strings come from GetODataUri: the plain list uses api/roles, the paged grid uses
 * apiodata/roles with Radzen's LoadDataArgs, and the Excel export hands its path to the script
 * function secureDownloadFromUrl. Request bodies are serialised with ODataJsonSerializer.
 */
using SV.Client;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SV.Client.Services;
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Services
{
    public class RolesOdataService : BaseHttpService
    {
        NavigationManager _navigationManager;
        /// <summary>
        /// Used only by DownloadRolesExcel for the JS interop download.
        /// </summary>
        private readonly IJSRuntime js;

        public RolesOdataService(NavigationManager navigationManager, HttpClient httpClient, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
            _navigationManager = navigationManager;
            js = JSRuntime;
        }

        public async Task<List<RolDTO>> GetRolesAsync()
        {
            Uri uri = new Uri(baseUri, $"api/roles");
            uri = uri.GetODataUri();

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            HttpResponseMessage response = await _httpClient.SendAsync(httpRequestMessage);

            return await response.ReadAsync<List<RolDTO>>();
        }

        public async Task<ODataServiceResult<RolDTO>> GetRolesAsync(LoadDataArgs args)
        {
            Uri uri = new Uri(baseUri, $"apiodata/roles");
            // count true asks the server to include the total row count with the page, which the
            // grid needs to size its pager.
            uri = uri.GetODataUri(filter: args.Filter, top: args.Top, skip: args.Skip, orderby: args.OrderBy, count: true);

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            HttpResponseMessage response = await _httpClient.SendAsync(httpRequestMessage);

            return await response.ReadAsync<ODataServiceResult<RolDTO>>();
        }

        public async Task DownloadRolesExcel(string filter, string orderby)
        {
            Uri uri = new Uri(baseUri, $"api/roles/excel");
            uri = uri.GetODataUri(filter: filter, orderby: orderby);
            // PathAndQuery keeps the OData query but starts with a slash, which is trimmed so the
            // script gets a relative path like the other downloads.
            await js.InvokeVoidAsync("secureDownloadFromUrl", new { path = uri.PathAndQuery.TrimStart('/'), filename = "roles.xlsx" });
        }

        public async Task<RolDTO> GetRolAsync(string id)
        {
            Uri uri = new Uri(baseUri, $"api/roles/{id}");

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            HttpResponseMessage response = await _httpClient.SendAsync(httpRequestMessage);

            return await response.ReadAsync<RolDTO>();
        }

        public async Task<HttpResponseMessage> InsertRolAsync(RolDTO item = null)
        {
            Uri uri = new Uri(baseUri, $"api/roles");

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
            httpRequestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(item), Encoding.UTF8, "application/json");

            // The response is returned unread, so callers must check the status and read any body.
            return await _httpClient.SendAsync(httpRequestMessage);
        }

        public async Task<HttpResponseMessage> UpdateRolAsync(string id = null, RolDTO item = null)
        {
            // id picks the role in the path and item is the body; the two are not checked against
            // each other.
            Uri uri = new Uri(baseUri, $"api/roles/{id}");

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
            httpRequestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(item), Encoding.UTF8, "application/json");

            return await _httpClient.SendAsync(httpRequestMessage);
        }

        public async Task<HttpResponseMessage> DeleteRol(string id = null)
        {
            Uri uri = new Uri(baseUri, $"api/roles/{id}");

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            // Unlike the other write calls, no body is sent.
            return await _httpClient.SendAsync(httpRequestMessage);
        }

        /// <summary>
        /// Elimina el usuario indicado del role indicado
        /// </summary>
        public async Task<ServiceResult<bool>> RemoveUsuarioFromRolAsync(string role, UsuarioDTO user)
        {
            ServiceResult<bool> resultado = new ServiceResult<bool>();
            Uri uri = new Uri(baseUri, $"api/roles/{role}/usuarios");
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);
            // The role goes in the path and the user in the body of a DELETE request.
            httpRequestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(user), Encoding.UTF8, "application/json");
            HttpResponseMessage respuesta = await _httpClient.SendAsync(httpRequestMessage);
            // Ok and Data both mirror the status code; the response body is never read and no
            // error message is set.
            resultado.Ok = respuesta.IsSuccessStatusCode;
            resultado.Data = respuesta.IsSuccessStatusCode;
            return resultado;
        }
    }
}
