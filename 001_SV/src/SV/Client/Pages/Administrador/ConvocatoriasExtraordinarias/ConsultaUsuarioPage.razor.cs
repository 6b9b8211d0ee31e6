/*
 * A page restricted to the vicest role that searches users by document and shows two lists for the
 * chosen one. LoadAlumnos fills the search suggestions. CargarDatos then fetches
 * asignaturasAgotadas and planesAgotados for selectedAlumno. Both loaders read selectedAlumno, so
 * it must be set before CargarDatos runs, or both lists come back empty.
 */
using Radzen;
using Radzen.Blazor;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using TALDALIO.GAP.DTO.Auth;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SV.Client.Services;


namespace SV.Client.Pages.Administrador.ConvocatoriasExtraordinarias
{

    [Route("/administrador/convocatoriasextraordinarias/consultausuario")]
    [Authorize(Roles = "vicest")]
    public partial class ConsultaUsuarioPage
    {
        private bool isLoading = false;
        private bool loadingAlumnos = false;

        [Inject]
        private UsersOdataService usersService { get; set; } = null;

        [Inject]
        private ConvocatoriasExtraordinariasHttpService service { get; set; } = null;

        [Inject]
        private NotificationService notificationService { get; set; } = null;

        [Inject]
        private DialogService dialogService { get; set; } = null;

        [Inject]
        private IStringLocalizer<App> Loc { get; set; } = null;

        private List<AsignaturaAgotadaDTO> asignaturasAgotadas;
        private List<PlanAgotadoDTO> planesAgotados;

        private string usuario;
        private List<UsuarioDTO> alumnos;
        private UsuarioDTO selectedAlumno;


        

        /// <summary>
        /// Called with the typed text; asks for at most five users whose documento contains it.
        /// alumnos stays null when nothing matches.
        /// </summary>
        private async Task LoadAlumnos(Radzen.LoadDataArgs args)
        {
            loadingAlumnos = true;
            alumnos = null;

            // Single quotes are doubled so the text stays inside the OData string literal, e.g.
            // O'Neil becomes 'O''Neil'. A null filter yields contains(documento,'').
            var filter = $"contains(documento,'{args.Filter?.Replace("'", "''")}')";

            var response = await usersService.GetUsersAsync(filter: filter,
                       top: 5, expand: null, orderby: null, skip: null, count: false);
            if (response != null && response.Value != null && response.Value.Count() > 0)
            {
                alumnos = response.Value.ToList();
            }

            loadingAlumnos = false;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Starts with empty lists so the page can render before any user is chosen.
        /// </summary>
        protected override void OnInitialized()
        {
            asignaturasAgotadas = new List<AsignaturaAgotadaDTO>();
            planesAgotados = new List<PlanAgotadoDTO>();
        }


        protected void CargarDatos()
        {
            // Both loaders are async void and return at their first await. Each calls
            // StateHasChanged itself once its own result is in.
            isLoading = true;
            CargarAsignaturasAgotadas();
            CargarPlanesAgotados();
            isLoading = false;
        }


        private async void CargarPlanesAgotados()
        {
            // The list is null only while a fetch is pending. It is replaced by an empty list when
            // there is no selected user or the service returns null.
            planesAgotados = null;
            if (selectedAlumno != null)
            {
                var result = await service.GetPlanesAgotadosAsync(selectedAlumno.usuario);

                if (result != null)
                    planesAgotados = result;
                else
                    planesAgotados = new List<PlanAgotadoDTO>();
            }
            else
                planesAgotados = new List<PlanAgotadoDTO>();

            StateHasChanged();
        }


        private async void CargarAsignaturasAgotadas()
        {
            // Same null-then-result pattern as the plans loader: null while pending, empty when
            // nothing comes back.
            asignaturasAgotadas = null;
            if (selectedAlumno != null)
            {
                var result = await service.GetAsignaturasAgotadasAsync(selectedAlumno.usuario);

                if (result != null)
                    asignaturasAgotadas = result;
                else
                    asignaturasAgotadas = new List<AsignaturaAgotadaDTO>();
            }
            else
                asignaturasAgotadas = new List<AsignaturaAgotadaDTO>();

            StateHasChanged();
        }

    }
}
