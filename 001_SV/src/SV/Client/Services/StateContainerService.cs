using System.ComponentModel;
using Blazored.LocalStorage;
using SV.Client.Shared;
using TALDALIO.GAP.DTO.Auth;

namespace SV.Client.Services
{
    /// <summary>
    /// State shared by the pages of one session: the signed-in user (from the claims that
    /// HostAuthenticationStateProvider reads from the server), the breadcrumb trail and the
    /// pages visited last. PropertyChanged names the property that changed.
    /// </summary>
    public class StateContainerService(ILocalStorageService localStorage)
    {
        private const string ActivityKey = "latest_activity";
        private const int ActivityCount = 4;

        public event PropertyChangedEventHandler? PropertyChanged;

        private UsuarioDTO? currentUsuario;
        public UsuarioDTO? CurrentUsuario
        {
            get => currentUsuario;
            set { currentUsuario = value; OnPropertyChanged(nameof(CurrentUsuario)); }
        }

        public List<AppBreadcrumbLink> BreadcrumbLinks { get; private set; } = new();

        public string? GetUsuarioDocumento() => CurrentUsuario?.documento;
        public int GetUsuarioTipoDocumento() => CurrentUsuario?.tipo_documento ?? 0;
        public string? GetUsuarioUID() => CurrentUsuario?.usuario;
        public string? GetUsuarioEmail() => CurrentUsuario?.email;
        public string GetUsuarioNombreCompleto() => $"{CurrentUsuario?.nombre} {CurrentUsuario?.apellidos}".Trim();

        /// <summary>
        /// Adds a page to the end of the trail and to the latest activity (newest first, one entry
        /// per address).
        /// </summary>
        public async Task AddBreadcrumbLinkAsync(AppBreadcrumbLink link)
        {
            BreadcrumbLinks.Add(link);
            OnPropertyChanged(nameof(BreadcrumbLinks));
            var activity = await GetActivity();
            activity.Remove(link.Address);
            var latest = new Dictionary<string, string> { [link.Address] = link.Title };
            foreach (var item in activity.Take(ActivityCount - 1))
                latest[item.Key] = item.Value;
            await localStorage.SetItemAsync(ActivityKey, latest);
        }

        /// <summary>
        /// Cuts the trail after position index and returns the link at that position, or null when
        /// there is none.
        /// </summary>
        public AppBreadcrumbLink? TruncateBreadcrumb(int index)
        {
            if (index < 0 || index >= BreadcrumbLinks.Count) return null;
            var link = BreadcrumbLinks[index];
            BreadcrumbLinks.RemoveRange(index + 1, BreadcrumbLinks.Count - index - 1);
            OnPropertyChanged(nameof(BreadcrumbLinks));
            return link;
        }

        /// <summary>
        /// Drops the current page from the trail and returns the one before it, or null when the
        /// trail has no earlier page.
        /// </summary>
        public AppBreadcrumbLink? PopBreadcrumb()
        {
            if (BreadcrumbLinks.Count == 0) return null;
            BreadcrumbLinks.RemoveAt(BreadcrumbLinks.Count - 1);
            OnPropertyChanged(nameof(BreadcrumbLinks));
            return BreadcrumbLinks.LastOrDefault();
        }

        public void ClearBreadcrumbLinks()
        {
            BreadcrumbLinks.Clear();
            OnPropertyChanged(nameof(BreadcrumbLinks));
        }

        /// <summary>
        /// The pages visited last: address to title, newest first.
        /// </summary>
        public async Task<Dictionary<string, string>> GetActivity() =>
            await localStorage.GetItemAsync<Dictionary<string, string>>(ActivityKey) ?? new();

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
