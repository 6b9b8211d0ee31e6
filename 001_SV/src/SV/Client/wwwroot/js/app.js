// Functions the client calls through IJSRuntime.

// Saves a file given as base64; callers name the fields either fileAsBase64/filename/contentType
// or content/fileName/mimeType.
window.downloadFromBase64 = function (file) {
    const base64 = file.fileAsBase64 ?? file.content;
    const link = document.createElement('a');
    link.href = `data:${file.contentType ?? file.mimeType};base64,${base64}`;
    link.download = file.filename ?? file.fileName;
    link.click();
};

// Saves what an address of this host answers.
window.downloadFromUrl = function (file) {
    const link = document.createElement('a');
    link.href = file.url ?? file.path;
    link.download = file.filename ?? file.fileName ?? '';
    link.click();
};

// Same, but fetched with the signed-in user's cookie before it is saved.
window.secureDownloadFromUrl = async function (file) {
    const response = await fetch(file.url ?? file.path, { credentials: 'same-origin' });
    if (!response.ok) throw new Error(`${response.status} ${response.statusText}`);
    const link = document.createElement('a');
    link.href = URL.createObjectURL(await response.blob());
    link.download = file.filename ?? file.fileName ?? '';
    link.click();
    URL.revokeObjectURL(link.href);
};

window.scrollToEnd = function (element) {
    if (element) element.scrollTop = element.scrollHeight;
};
