/*
 * Sends and fetches files for the client through the shared HttpClient. Uploads can come as
 * browser-picked files, as prebuilt multipart content, or as a FileUploadDTO posted through the
 * base class helper. The demo methods fetch or delete one file by URL. Every method catches
 * exceptions, logs them to the console, and reports failure as false or an empty list.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Comun;

namespace SV.Client.Services
{
    public class FilesHttpService : BaseHttpService
    {
        private NavigationManager _navigationManager;
        private readonly IHttpClientFactory clientFactory;
        private IJSRuntime _JSRuntime;

        public FilesHttpService(IHttpClientFactory clientFactory, HttpClient httpClient, NavigationManager navigationManager, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
        {
            this.clientFactory = clientFactory;
            _navigationManager = navigationManager;
            _JSRuntime = JSRuntime;
        }

        /// <summary>
        /// Only the first selected file is sent; a null or empty list returns false.
        /// </summary>
        public async Task<bool> UploadAsync(string url, IReadOnlyList<IBrowserFile>? files)
        {
            try
            {
                var file = files?.FirstOrDefault();
                if (file != null)
                {
                    // 1024 × 500 = 512,000 bytes; OpenReadStream throws for a larger file, and
                    // that exception is caught, so the method returns false.
                    long maxFileSize = 1024 * 500;

                    var stream = file.OpenReadStream(maxFileSize);
                    // The whole file is buffered in memory so it can be sent as a single byte
                    // array.
                    var ms = new MemoryStream();

                    await stream.CopyToAsync(ms);
                    stream.Close();

                    // The form field name is sent in quotes, and file.Name is used as the part's
                    // file name.
                    var content = new MultipartFormDataContent
                    {
                        // Add the file field
                        { new ByteArrayContent(ms.ToArray()), "\"file\"", file.Name }
                    };

                    var response = await _httpClient.PostAsync(url, content);

                    // Only the status code counts; the response body is ignored.
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }

        public async Task<bool> UploadAsync(string url, MultipartFormDataContent content)
        {
            try
            {
                var response = await _httpClient.PostAsync(url, content);

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }

        public async Task<bool> UploadAsync(string url, FileUploadDTO file)
        {
            try
            {
                var result = await PostAsync(url, file);
                // A null result or one with Ok false both count as a failed upload.
                return (result != null && result.Ok);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }

        #region Blazor File Upload Demo
        /// <summary>
        /// The endpoint yields a single FileDTO, which is wrapped in a list; a failed call or
        /// missing data gives an empty list, not null.
        /// </summary>
        public async Task<List<FileDTO>?> GetFilesAsyn(string url)
        {
            var files = new List<FileDTO>();
            try
            {
                var result = await GetAsync<FileDTO>(url);
                if (result != null && result.Ok && result.Data != null)
                {
                    files.Add(result.Data);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return files;

        }

        public async Task<bool> DeleteFileAsyn(string url)
        {
            try
            {
                var result = await DeleteAsync(url);
                // Only a result with Ok set is treated as a successful delete.
                if (result != null && result.Ok)
                    return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }
        #endregion
    }
}
