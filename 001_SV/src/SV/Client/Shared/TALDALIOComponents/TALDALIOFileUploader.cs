/*
 * Renders a Blazor panel that uploads, lists, downloads and deletes documents kept behind one URL,
 * built by hand with a RenderTreeBuilder. On initialization it fetches the file list from
 * FilesHttpService and hands it back to the parent through FilesChanged, so Files works as a
 * two-way bound parameter. Choosing or dropping a file checks its size and type, then starts the
 * upload at once. A successful upload or a confirmed delete reloads the list the same way.
 * Downloads go through JavaScript functions called by name, and Editable hides both the upload
 * area and the delete buttons.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SV.Client.Services;
using SV.SharedMain.DTO.Models.Comun;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIOFileUploader : ComponentBase
    {
        /// <summary>
        /// Base endpoint for every server call: listing, upload and delete pass it unchanged, and
        /// download appends "/download?response_type=application/pdf".
        /// </summary>
        [Parameter]
        public string URL { get; set; }

        /// <summary>
        /// Stays null until the first load completes, which renders a LoadingComponent; an empty
        /// list renders an info alert instead of the table.
        /// </summary>
        [Parameter]
        public List<FileDTO> Files { get; set; }

        /// <summary>
        /// Invoked after every reload, so a parent binding Files receives the list the server
        /// returned.
        /// </summary>
        [Parameter]
        public EventCallback<List<FileDTO>> FilesChanged { get; set; }

        /// <summary>
        /// Defaults to 5,242,880 bytes (1024 * 1024 * 5). It serves both as the size check on the
        /// selected file and as the limit passed to OpenReadStream.
        /// </summary>
        [Parameter]
        public long MaxFileSize { get; set; } = 1024 * 1024 * 5;

        /// <summary>
        /// Passed to the input's accept attribute to filter the browser picker, and also matched
        /// with string Contains against the file's content type; a null or empty value turns the
        /// type check off.
        /// </summary>
        [Parameter]
        public string Accept { get; set; } = "application/pdf";

        [Parameter]
        public bool Editable { get; set; } = true;

        /// <summary>
        /// Selects which JavaScript function OnClickDownload calls: secureDownloadFromUrl when
        /// true, downloadFromUrl when false.
        /// </summary>
        [Parameter]
        public bool SecureDownloadLink { get; set; } = true;

        [Inject] private IJSRuntime js { get; set; } = null!;
        [Inject] HttpClient httpClient { get; set; } = null!;
        [Inject] private FilesHttpService filesService { get; set; } = null!;
        [Inject] private NotificationService notificationService { get; set; } = null!;
        [Inject] private DialogService dialogService { get; set; } = null!;
        [Inject] private IStringLocalizer<App> Loc { get; set; } = null!;

        long _uploaded = 0;
        double _percentage = 0;
        int progress;

        /// <summary>
        /// Holds the chosen file while it is checked and uploaded; a non-null value shows the
        /// details table. It is cleared only by a new input change or a successful upload, so after
        /// a failed upload the file stays listed.
        /// </summary>
        IBrowserFile? fileToUpload;
        /// <summary>
        /// While true, the InputFile is disabled and a loading row appears under the file details.
        /// </summary>
        bool isUploading = false;
        bool isDownloading = false;
        /// <summary>
        /// Appended to the "dropzone" class; the drag handlers set it and an input change clears
        /// it.
        /// </summary>
        string dropClass = string.Empty;

        /// <summary>
        /// One flag drives IsBusy on the delete button of every row at once.
        /// </summary>
        bool deletingFile = false;

        /// <summary>
        /// Sequence numbers are constants tied to each call site, not counters, so the diff can
        /// match elements between renders. The foreach below emits 64–83 again for every row, which
        /// is how loops are written in hand-built render trees.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Editable)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "card mb-4");
                builder.AddMarkupContent(2, "<div class=\"card-header\">Subir documento</div>");

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "card-body ");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "dropzone " + dropClass);
                builder.AddMarkupContent(7, "<label>\r\n                    Arrastra y suelta aquí tu documento o haz clic y seleccionalo\r\n                </label>");
                // The inline style stretches the InputFile to 200px and pulls it up over the label
                // with a negative offset and margin, so the whole dropzone accepts clicks and
                // drops. The drag events on it toggle dropClass.
                builder.OpenComponent<InputFile>(8);
                builder.AddAttribute(9, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChange));
                builder.AddAttribute(10, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragEnter));
                builder.AddAttribute(11, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, HandleDragLeave));
                builder.AddAttribute(12, "accept", Accept);
                builder.AddAttribute(13, "disabled", isUploading);
                builder.AddAttribute(14, "style", "width:100%;height:200px;position:relative;top:-36px;margin-bottom:-40px;");
                builder.CloseComponent();
                builder.CloseElement();

                if (fileToUpload != null)
                {
                    builder.OpenElement(15, "table");
                    builder.AddAttribute(16, "class", "table table-bordered table-sm");
                    builder.OpenElement(17, "thead");
                    builder.AddAttribute(18, "class", "table-light");
                    builder.OpenElement(19, "tr");
                    builder.OpenElement(20, "th");
                    builder.AddAttribute(21, "width", "45%");
                    builder.AddContent(22, Loc["Documento"].Value);
                    builder.CloseElement();
                    builder.OpenElement(23, "th");
                    builder.AddAttribute(24, "width", "25%");
                    builder.AddContent(25, Loc["Tipo"].Value);
                    builder.CloseElement();
                    builder.OpenElement(26, "th");
                    builder.AddAttribute(27, "width", "20%");
                    builder.AddContent(28, Loc["Tamaño"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(29, "tbody");
                    builder.OpenElement(30, "tr");
                    builder.OpenElement(31, "td");
                    builder.AddContent(32, fileToUpload.Name);
                    builder.CloseElement();
                    builder.OpenElement(33, "td");
                    builder.AddContent(34, fileToUpload.ContentType);
                    builder.CloseElement();
                    builder.OpenElement(35, "td");
                    builder.AddAttribute(36, "style", "text-align:right");
                    builder.AddContent(37, fileToUpload.Size.ToSize());
                    builder.CloseElement();
                    builder.CloseElement();
                    // Shown only while an upload is in flight, between UploadFileAsync setting
                    // isUploading and resetting it.
                    if (isUploading)
                    {
                        builder.OpenElement(38, "tr");
                        builder.OpenElement(39, "td");
                        builder.AddAttribute(40, "colspan", "3");
                        builder.OpenComponent<LoadingComponent>(41);
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(42, "h3");
            builder.AddContent(43, Loc["Documentos"].Value);
            builder.CloseElement();

            // Three states: null means the list has not loaded yet, zero entries shows a message,
            // and anything else shows the table.
            if (Files == null)
            {
                builder.OpenComponent<LoadingComponent>(44);
                builder.CloseComponent();
            }
            else if (Files.Count == 0)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "alert alert-info");
                builder.AddContent(47, Loc["No hay archivos para mostrar"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(48, "table");
                builder.AddAttribute(49, "class", "table table-bordered");
                builder.OpenElement(50, "thead");
                builder.AddAttribute(51, "class", "table-primary");
                builder.OpenElement(52, "tr");
                builder.OpenElement(53, "th");
                builder.AddAttribute(54, "width", "45%");
                builder.AddContent(55, Loc["Documento"].Value);
                builder.CloseElement();
                builder.OpenElement(56, "th");
                builder.AddAttribute(57, "width", "25%");
                builder.AddContent(58, Loc["Tipo"].Value);
                builder.CloseElement();
                builder.OpenElement(59, "th");
                builder.AddAttribute(60, "width", "20%");
                builder.AddContent(61, Loc["Tamaño"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(62, "<th></th>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(63, "tbody");
                foreach (var file in Files)
                {
                    builder.OpenElement(64, "tr");
                    builder.OpenElement(65, "td");
                    // The first column is a fixed localized label, not a value read from the
                    // FileDTO; the null-conditional calls below leave a cell empty for a null
                    // entry.
                    builder.AddContent(66, Loc["Justificante de solicitud"].Value);
                    builder.CloseElement();
                    builder.OpenElement(67, "td");
                    builder.AddContent(68, file?.ContentType);
                    builder.CloseElement();
                    builder.OpenElement(69, "td");
                    builder.AddAttribute(70, "style", "text-align:right");
                    builder.AddContent(71, file?.ContentLength.ToSize());
                    builder.CloseElement();
                    builder.OpenElement(72, "td");
                    builder.AddAttribute(73, "align", "right");

                    // The click handler does not receive the row's file: OnClickDownload always
                    // targets URL plus "/download", so every row downloads from the same endpoint.
                    builder.OpenComponent<RadzenButton>(74);
                    builder.AddAttribute(75, "IsBusy", false);
                    builder.AddAttribute(76, "Icon", "download");
                    builder.AddAttribute(77, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickDownload));
                    builder.AddAttribute(78, "ButtonStyle", ButtonStyle.Primary);
                    builder.CloseComponent();

                    if (Editable)
                    {
                        // RemovePDF likewise deletes by URL alone, with no reference to this row.
                        builder.OpenComponent<RadzenButton>(79);
                        builder.AddAttribute(80, "IsBusy", deletingFile);
                        builder.AddAttribute(81, "Icon", "delete");
                        builder.AddAttribute(82, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, RemovePDF));
                        builder.AddAttribute(83, "ButtonStyle", ButtonStyle.Light);
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs once per component instance, so a later change to URL does not trigger a reload
        /// here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await CargarCurrentFile();
        }

        /// <summary>
        /// Replaces Files with the server's list, notifies the parent, then re-renders. InvokeAsync
        /// puts StateHasChanged on the renderer's context, because this is also reached from the
        /// continuations of the upload and delete handlers.
        /// </summary>
        private async Task CargarCurrentFile()
        {
            Files = await filesService.GetFilesAsyn(URL);
            await FilesChanged.InvokeAsync(Files);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it. isUploading is set synchronously
        /// before the first await, so the render that follows the input-change event already shows
        /// the loading row.
        /// </summary>
        async void UploadFileAsync()
        {
            isUploading = true;

            // Repeats the type check more strictly. It proceeds if Accept is empty, or if the file
            // has a non-empty content type contained in Accept. For example, with Accept
            // "application/pdf", a file reporting an empty content type passes OnInputFileChange,
            // because Contains("") is true, but is rejected here.
            if (string.IsNullOrEmpty(Accept) || (fileToUpload != null && !string.IsNullOrEmpty(fileToUpload.ContentType) && Accept.Contains(fileToUpload.ContentType)))
            {
                var content = new MultipartFormDataContent();
                // The read stream is capped at MaxFileSize. The using disposes this content when
                // the method ends, after UploadAsync has completed.
                using var fileContent = new StreamContent(fileToUpload.OpenReadStream(MaxFileSize));
                if (!string.IsNullOrEmpty(fileToUpload.ContentType))
                    fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(fileToUpload.ContentType);

                // The form-field name is sent with literal quotes, and the third argument supplies
                // the file name for the part.
                content.Add(content: fileContent, "\"file\"", fileToUpload.Name);

                // UploadAsync yields a bool. On true, the pending file is cleared and the list
                // reloaded before the three-second success toast appears.
                var response = await filesService.UploadAsync(URL, content);
                if (response)
                {
                    fileToUpload = null;
                    await CargarCurrentFile();
                    notificationService.Notify(NotificationSeverity.Success, "Carga completada", "", 3000);
                }
                else
                {
                    notificationService.Notify(NotificationSeverity.Error, "ERROR al cargar", "", 3000);
                }
            }
            else
            {
                notificationService.Notify(NotificationSeverity.Error, "Tipo de documento no permitido", "", 3000);
            }

            // Reached on every path, so the input is re-enabled and the loading row removed
            // whether the upload succeeded, failed or was rejected.
            isUploading = false;
            StateHasChanged();
        }

        /// <summary>
        /// deletingFile is set before the confirmation dialog opens, so the delete buttons show as
        /// busy while it is visible. Confirm returns a nullable bool, and the "== true" test treats
        /// both "No" (false) and closing the dialog (null) as a refusal.
        /// </summary>
        async Task RemovePDF()
        {
            deletingFile = true;
            var aceptado = await dialogService.Confirm("Te dispones a eliminar este archivo, ¿Deseas continuar?", "Confirmación de aliminación", new ConfirmOptions()
            {
                OkButtonText = "Si",
                CancelButtonText = "No",
            });
            if (aceptado == true)
            {
                var deleted = await filesService.DeleteFileAsyn(URL);
                if (!deleted)
                    notificationService.Notify(new NotificationMessage
                    {
                        Severity = NotificationSeverity.Error,
                        Summary = "ERROR",
                        Detail = "Error al eliminar documento PDF"
                    });
                else
                {
                    await CargarCurrentFile();
                }
            }
            // Cleared on every path: refusal, failed delete or successful delete with reload.
            deletingFile = false;
            StateHasChanged();
        }

        /// <summary>
        /// The anonymous object is serialized to JSON for the JavaScript function. Blazor's interop
        /// uses web defaults, so it arrives as { url, filename }. The file name is always
        /// "documento.pdf" and the response_type query is always application/pdf, whatever Accept
        /// is set to.
        /// </summary>
        private async void OnClickDownload()
        {
            if (SecureDownloadLink)
                await js.InvokeVoidAsync("secureDownloadFromUrl", new
                {
                    Url = URL + "/download?response_type=application/pdf",
                    Filename = "documento.pdf"
                });
            else
                await js.InvokeVoidAsync("downloadFromUrl", new
                {
                    Url = URL + "/download?response_type=application/pdf",
                    Filename = "documento.pdf"
                });
        }

        /// <summary>
        /// dropClass is cleared here because a drop ends the drag without a dragleave event, which
        /// would otherwise leave the dropzone highlighted. fileToUpload is reset first so a
        /// rejected file never leaves a previous one on screen.
        /// </summary>
        private async void OnInputFileChange(InputFileChangeEventArgs e)
        {
            dropClass = string.Empty;

            fileToUpload = null;
            var file = e.File;

            if (file == null)
                return;

            // Size is checked before type, and the first failing check decides the message. For
            // example, a 6,000,000-byte file against the default limit shows "Tamaño máximo" and
            // never reaches the type check.
            if (file.Size > MaxFileSize)
            {
                notificationService.Notify(NotificationSeverity.Error, "Tamaño máximo: " + MaxFileSize.ToSize(), "", 3000);
            }
            else if (!string.IsNullOrEmpty(Accept) && !Accept.Contains(file.ContentType))
            {
                notificationService.Notify(NotificationSeverity.Error, "Tipo de documento no permitido", "", 3000);
            }
            else
            {
                fileToUpload = file;
                // Not awaited: the handler returns while the upload runs, and UploadFileAsync
                // re-renders itself when it finishes.
                UploadFileAsync();
            }

        }

        /// <summary>
        /// Only changes the class; the render that follows the event callback applies it.
        /// </summary>
        void HandleDragEnter()
        {
            dropClass = "dropzone-active";
        }

        void HandleDragLeave()
        {
            dropClass = string.Empty;
        }
    }
}
