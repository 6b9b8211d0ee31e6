/*
 * Client-side HTTP base for the app's services: it wraps one shared HttpClient and the browser
 * session storage, and turns failures into ServiceResult values (or null, false or default) that
 * are returned instead of thrown. Reads can go through session storage keyed by the request path,
 * falling back to the API and caching only successful data. The low-level helpers GetJSONAsync,
 * GetBytesAsync and PostBytesAsync change the client's default Accept header for one request and
 * reset it to application/json in finally, so that header is state shared by every call on the
 * client. Most methods fall into two families: those whose server reply is already a ServiceResult
 * envelope and is deserialized as is, and the *ToAPI ones, whose reply is the bare payload that
 * gets wrapped here.
 */
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace SV.Client.Services
{
    /// <summary>
    /// Base for per-resource services, which pass paths relative to the client's BaseAddress.
    /// </summary>
    public class BaseHttpService
    {
        protected HttpClient _httpClient;
        private readonly IHttpClientFactory clientFactory;
        protected Uri baseUri;
        protected ISessionStorageService _sessionStorage;
        public BaseHttpService(HttpClient client, ISessionStorageService sessionStorage)
        {
            _httpClient = client;
            this.clientFactory = clientFactory;
            // The injected client must have BaseAddress set; reading AbsoluteUri on a null
            // BaseAddress throws here, during construction.
            this.baseUri = new Uri(client.BaseAddress.AbsoluteUri);
            _sessionStorage = sessionStorage;
        }

        /// <summary>
        /// Cache-first read of a bare payload: the session-storage key is the request path itself,
        /// so two services using the same path share one entry.
        /// </summary>
        public async Task<ServiceResult<T>> GetFromStorageOrAPIAsync<T>(string path, bool refresh = false)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                T datos = default(T);
                // With refresh true the cached value is not read, but a successful fetch below
                // still overwrites it, so refresh also renews the cache.
                if(!refresh)
                    datos = await _sessionStorage.GetItemAsync<T>(path);
                // A null here means nothing was cached or the read was skipped.
                if (datos == null)
                {
                    result = await GetFromAPIAsync<T>(path);
                    // Only a successful fetch is stored, so after a failure the next call tries
                    // the API again instead of serving a cached failure.
                    if (result.Ok)
                        await _sessionStorage.SetItemAsync<T>(path, result.Data);
                }
                else
                {
                    // A cache hit builds the result locally, so Message stays unset.
                    result.Data = datos;
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                // Storage and network errors both end up here or below: HttpRequestException keeps
                // its own text, anything else gets the fixed Spanish message, and both are logged
                // to the console.
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// Same cache-first flow, but for endpoints that reply with a ServiceResult&lt;T&gt;
        /// envelope; only the envelope's Data is cached, so a later hit returns Ok true without the
        /// server's Message.
        /// </summary>
        public async Task<ServiceResult<T>> GetFromStorageOrAPIWrappedAsync<T>(string path, bool refresh = false)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                T datos = default(T);
                if (!refresh)
                    datos = await _sessionStorage.GetItemAsync<T>(path);
                if (datos == null)
                {
                    // GetJSONAsync returns null on any failure, which is replaced by a Failure
                    // result so the Ok check below cannot dereference null.
                    result = await GetJSONAsync<ServiceResult<T>>(path) ?? ServiceResult<T>.Failure();
                    if (result.Ok)
                        await _sessionStorage.SetItemAsync<T>(path, result.Data);
                }
                else
                {
                    result.Data = datos;
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// Deserializes a GET reply as T. Example: contentType "text/csv" sends Accept: text/csv
        /// for this request only, while null or empty sends application/json. Every exception,
        /// including the one GetFromJsonAsync raises for a non-success status, is logged and turned
        /// into default(T), so callers get null or default rather than an exception.
        /// </summary>
        protected async Task<T> GetJSONAsync<T>(string path, string contentType = null)
        {
            try
            {
                _httpClient.DefaultRequestHeaders.Accept.Clear();

                if (!String.IsNullOrEmpty(contentType))
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
                }
                else
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }

                T datos = await _httpClient.GetFromJsonAsync<T>(path);
                

                return datos;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return default(T);
            }
            finally
            {
                // Reset the shared Accept header whatever happened, so the next request on this
                // client goes out with application/json.
                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }
        /// <summary>
        /// Raw GET of the body, using the same Accept handling as GetJSONAsync; any failure gives
        /// null, which is distinct from the empty array an empty successful body gives.
        /// </summary>
        protected async Task<byte[]> GetBytesAsync(string path, string contentType = null)
        {
            try
            {
                _httpClient.DefaultRequestHeaders.Accept.Clear();

                if (!String.IsNullOrEmpty(contentType))
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
                }
                else
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var dataAsByteArray = await _httpClient.GetByteArrayAsync(path);
                
                return dataAsByteArray;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            finally
            {
                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }
        /// <summary>
        /// POSTs model as JSON and returns the raw reply bytes; a non-success status throws at
        /// EnsureSuccessStatusCode and comes back as null.
        /// </summary>
        protected async Task<byte[]> PostBytesAsync<T>(string path, T model, string contentType = null)
        {
            try
            {
                _httpClient.DefaultRequestHeaders.Accept.Clear();

                if (!String.IsNullOrEmpty(contentType))
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
                }
                else
                {
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                
                var response = await _httpClient.PostAsJsonAsync(path, model);
                response.EnsureSuccessStatusCode();

                var dataAsByteArray = await response.Content.ReadAsByteArrayAsync();
                
                return dataAsByteArray;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            finally
            {
                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }

        /// <summary>
        /// Base64 of the GET body, or null when the download failed; an empty body gives an empty
        /// string.
        /// </summary>
        protected async Task<string> GetBase64Async(string path, string contentType = null)
        {
            var result = await GetBytesAsync(path, contentType);
            if (result == null)
                return null;
            // Example: the 3 bytes 1, 2, 3 encode to the 4 characters AQID.
            var base64 = Convert.ToBase64String(result);
            return base64;
        }
        /// <summary>
        /// Unlike GetBase64Async, an empty reply body is treated like a failure and gives null.
        /// </summary>
        protected async Task<string> PostBase64Async<T>(string path, T model, string contentType = null)
        {
            var result = await PostBytesAsync<T>(path, model, contentType);
            if(result!=null && result.Length>0)
            return Convert.ToBase64String(result);
            return null;
        }
        /// <summary>
        /// For endpoints that reply with a ServiceResult&lt;T&gt; envelope; any failure or null
        /// body becomes a Failure result.
        /// </summary>
        protected async Task<ServiceResult<T>> GetAsync<T>(string path)
        {
            try
            {
                var datos = await GetJSONAsync<ServiceResult<T>>(path);
                return datos ?? ServiceResult<T>.Failure();
            }
            catch (Exception)
            {
                return ServiceResult<T>.Failure();
            }
        }
        /// <summary>
        /// For endpoints that reply with the bare payload, which is wrapped here with Ok true. A
        /// failed request comes back from GetJSONAsync as null rather than as an exception, so the
        /// result is then returned as constructed, with no Message.
        /// </summary>
        public async Task<ServiceResult<T>> GetFromAPIAsync<T>(string path)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                var response = await GetJSONAsync<T>(path);
                if (response != null)
                {
                    result.Ok = true;
                    result.Data = response;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// Envelope-style POST: the server's own ServiceResult&lt;T&gt; is returned. Any other 2xx
        /// status returns the newly constructed result untouched, while a non-2xx status throws at
        /// EnsureSuccessStatusCode and is handled by the catches.
        /// </summary>
        protected async Task<ServiceResult<T>> PostAsync<T>(string path, T data)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                var response = await _httpClient.PostAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = await response.Content.ReadFromJsonAsync<ServiceResult<T>>();
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }

            return result;
          
        }
        /// <summary>
        /// Envelope-style POST with separate request and response types; every path that does not
        /// read a 200 body ends in Failure().
        /// </summary>
        public async Task<ServiceResult<TResponse>> PostAsync<TRequest, TResponse>(string path, TRequest data)
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadFromJsonAsync<ServiceResult<TResponse>>();
                    return result;
                }
            }
            catch (HttpRequestException rex)
            {
                Console.WriteLine(rex);
                return ServiceResult<TResponse>.Failure();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return ServiceResult<TResponse>.Failure();
            }
            return ServiceResult<TResponse>.Failure();
        }
        /// <summary>
        /// Bare-payload POST: the reply body is read as T and wrapped with Ok true, but only for
        /// status 200.
        /// </summary>
        public async Task<ServiceResult<T>> PostToAPIAsync<T>(string path, T data)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                var response = await _httpClient.PostAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = await response.Content.ReadFromJsonAsync<T>();
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }

            return result;

        }
        /// <summary>
        /// As above, with the reply read as TResponse instead of the request type.
        /// </summary>
        public async Task<ServiceResult<TResponse>> PostToAPIAsync<TRequest, TResponse>(string path, TRequest data)
        {
            ServiceResult<TResponse> result = new ServiceResult<TResponse>();
            try
            {
                var response = await _httpClient.PostAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = await response.Content.ReadFromJsonAsync<TResponse>();
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(TResponse);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(TResponse);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;

        }
        /// <summary>
        /// PUT with no body, for endpoints that reply with a non-generic ServiceResult; errors
        /// become ServiceResult.Failure carrying the exception text or the fixed message.
        /// </summary>
        protected async Task<ServiceResult> PutAsync(string path)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                var response = await _httpClient.PutAsync(path, null);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = await response.Content.ReadFromJsonAsync<ServiceResult>();
                }
            }
            catch (HttpRequestException rex)
            {
                result = ServiceResult.Failure(rex.Message);
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result = ServiceResult.Failure("Error al cargar los datos");
                Console.WriteLine(ex);
            }

            return result;
        }
        /// <summary>
        /// Envelope-style PUT of data as JSON; it handles statuses and errors the same way
        /// PostAsync does.
        /// </summary>
        protected async Task<ServiceResult<T>> PutAsync<T>(string path, T data)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                var response = await _httpClient.PutAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = await response.Content.ReadFromJsonAsync<ServiceResult<T>>();
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// Bare-payload PUT: a 200 body is read as T and wrapped with Ok true.
        /// </summary>
        public async Task<ServiceResult<T>> PutToAPIAsync<T>(string path, T data)
        {
            ServiceResult<T> result = new ServiceResult<T>();
            try
            {
                var response = await _httpClient.PutAsJsonAsync(path, data);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = await response.Content.ReadFromJsonAsync<T>();
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(T);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }

        /// <summary>
        /// Sends a bodiless PUT and reports only whether the status was exactly 200; other 2xx
        /// statuses, error statuses and exceptions all give false.
        /// </summary>
        public async Task<bool> SetValueToAPIAsync(string path)
        {
            try
            {
                var message = new HttpRequestMessage(HttpMethod.Put, path);

                var httpResponse = await _httpClient.SendAsync(message);
                httpResponse.EnsureSuccessStatusCode();

                return httpResponse.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return false;

        }
        /// <summary>
        /// Envelope-style DELETE; on failure only Ok is set to false, and Message is left unset.
        /// </summary>
        protected async Task<ServiceResult> DeleteAsync(string path)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                var response = await _httpClient.DeleteAsync(path);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = await response.Content.ReadFromJsonAsync<ServiceResult>();
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// A 200 only sets Ok, leaving Data null. Any other 2xx status reads the body as an
        /// ErrorDTO list and joins the items' string forms with ", " into Message, without setting
        /// Ok.
        /// </summary>
        public async Task<ServiceResult<List<ErrorDTO>>> DeleteToAPIAsync(string path)
        {
            ServiceResult<List<ErrorDTO>> result = new ServiceResult<List<ErrorDTO>>();
            try
            {
                var response = await _httpClient.DeleteAsync(path);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.Ok = true;
                }
                else
                {
                    result.Data = await response.Content.ReadFromJsonAsync<List<ErrorDTO>>();
                    result.Message = string.Join(", ", result.Data);
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = null;
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = null;
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }

        /// <summary>
        /// Sends a DELETE with no request body; a 200 body is read as TResponse and wrapped with Ok
        /// true.
        /// </summary>
        public async Task<ServiceResult<TResponse>> DeleteToAPIAsync<TRequest, TResponse>(string path, TRequest data)
        {
            ServiceResult<TResponse> result = new ServiceResult<TResponse>();
            try
            {
                var response = await _httpClient.DeleteAsync(path);
                response.EnsureSuccessStatusCode();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = await response.Content.ReadFromJsonAsync<TResponse>();
                    result.Ok = true;
                }
            }
            catch (HttpRequestException rex)
            {
                result.Ok = false;
                result.Data = default(TResponse);
                result.Message = rex.Message;
                Console.WriteLine(rex);
            }
            catch (Exception ex)
            {
                result.Ok = false;
                result.Data = default(TResponse);
                result.Message = "Error al cargar los datos";
                Console.WriteLine(ex);
            }
            return result;
        }
        /// <summary>
        /// Sends patchDoc serialized with Newtonsoft.Json under the JSON Patch media type. There is
        /// no EnsureSuccessStatusCode here, so a non-200 status does not throw and ends in the
        /// final Failure().
        /// </summary>
        public async Task<ServiceResult> PatchAsync<TPatch, T>(string path, TPatch patchDoc)
        {
            try
            {

                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(patchDoc), System.Text.Encoding.UTF8, "application/json-patch+json");
                var httpResponse = await _httpClient.PatchAsync(path, content);
                var actual = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    var result = await httpResponse.Content.ReadFromJsonAsync<ServiceResult>();
                    return result;
                }
            }
            catch (HttpRequestException rex)
            {
                Console.WriteLine(rex);
                return ServiceResult<T>.Failure();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return ServiceResult.Failure();
            }
            return ServiceResult.Failure();
        }

    }
}
