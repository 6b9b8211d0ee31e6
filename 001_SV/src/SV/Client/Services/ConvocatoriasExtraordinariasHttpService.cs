/*
 * Client-side wrapper around the extraordinary-call REST endpoints, built on BaseHttpService. Each
 * method builds a relative path, calls a base GET, POST, PUT or DELETE helper, and unwraps the
 * result's Ok and Data pair. The state lists and the active calls are cached in browser session
 * storage, keyed by their request path, so later calls in the same session reuse the first
 * non-empty answer. Each async method catches exceptions, writes them to the console and returns a
 * fallback (an empty list, a new DTO, false or null), so callers mostly cannot tell a failure from
 * an empty answer. Two route families are used: the applicant's own requests under
 * "missolicitudes", and the management of sent requests under
 * "solicitudesconvocatoriaextraordinaria".
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Comun;
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.BandejaFirma;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SV.Client.Services;

public class ConvocatoriasExtraordinariasHttpService : BaseHttpService
{

    private NavigationManager _navigationManager;
    private IJSRuntime _JSRuntime;


    /// <summary>
    /// Passes the HttpClient and session storage to BaseHttpService. The inherited _sessionStorage
    /// is what the cached lookups below read and write.
    /// </summary>
    public ConvocatoriasExtraordinariasHttpService(HttpClient httpClient, IHttpClientFactory clientFactory, NavigationManager navigationManager, IJSRuntime JSRuntime, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage)
    {
        _navigationManager = navigationManager;
        _JSRuntime = JSRuntime;
    }

    #region ConvocatoriasExtraordinarias

    /**************************************************/
    /*** TIPOS DE ESTADOS DE CONVOCATORIAS     ***/
    /**************************************************/
    public async Task<List<TipoBaseDTO>> GetEstadosAsync()
    {
        // Read-through cache: the path doubles as the session storage key. Storage is checked
        // first, and the server is called only on a miss. A successful answer is written back
        // under the same key before it is returned.
        try
        {
            string path = "api/convocatoriasextraordinarias/estados";
            var datos = await _sessionStorage.GetItemAsync<List<TipoBaseDTO>>(path);
            // An empty list counts as a miss just like null. If the server really has no states,
            // the empty list is stored but every later call still goes to the server.
            if (datos == null || datos.Count == 0)
            {
                var result = await base.GetAsync<List<TipoBaseDTO>>(path);
                // On a failed request nothing is stored. datos keeps whatever storage returned,
                // which may be null or an empty list, and that value is returned below.
                if (result.Ok)
                {
                    datos = result.Data;
                    await _sessionStorage.SetItemAsync(path, datos);
                }
            }
            return datos;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        // Reached only when storage or the request throws. A plain non-Ok answer returns from
        // inside the try instead.
        return new List<TipoBaseDTO>();
    }

    /// <summary>
    /// Same cache pattern as GetEstadosAsync, with its own storage key, so the two lists are cached
    /// separately.
    /// </summary>
    public async Task<List<TipoBaseDTO>> GetTiposAsync()
    {
        try
        {
            string path = "api/convocatoriasextraordinarias/tipos";
            var datos = await _sessionStorage.GetItemAsync<List<TipoBaseDTO>>(path);
            if (datos == null || datos.Count == 0)
            {
                var result = await base.GetAsync<List<TipoBaseDTO>>(path);
                if (result.Ok)
                {
                    datos = result.Data;
                    await _sessionStorage.SetItemAsync(path, datos);
                }
            }
            return datos;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<TipoBaseDTO>();
    }

    /// <summary>
    /// Same cache pattern again, keyed by the motives path.
    /// </summary>
    public async Task<List<TipoBaseDTO>> GetMotivosAsync()
    {
        try
        {
            string path = "api/convocatoriasextraordinarias/motivos";
            var datos = await _sessionStorage.GetItemAsync<List<TipoBaseDTO>>(path);
            if (datos == null || datos.Count == 0)
            {
                var result = await base.GetAsync<List<TipoBaseDTO>>(path);
                if (result.Ok)
                {
                    datos = result.Data;
                    await _sessionStorage.SetItemAsync(path, datos);
                }
            }
            return datos;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<TipoBaseDTO>();
    }

    /**************************************************/
    /*** CONVOCATORIAS EXTRAORDINARIAS CRUD ACCIONES  ***/
    /**************************************************/
    public async Task<List<ConvocatoriaExtraordinariaDTO>> GetAllAsync()
    {
        try
        {
            // Not cached, unlike GetActivasAsync, so every call reaches the server. An Ok answer
            // returns its Data as is, with no null check.
            string path = "api/convocatoriasextraordinarias";
            var result = await base.GetAsync<List<ConvocatoriaExtraordinariaDTO>>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<ConvocatoriaExtraordinariaDTO>();
    }


    public async Task<List<ConvocatoriaExtraordinariaDTO>> GetActivasAsync()
    {
        try
        {
            string path = "api/convocatoriasextraordinarias/activas";
            // Cached under the "activas" path. Nothing in this class removes that key, so inserts,
            // updates and deletes made through this service do not refresh the cached list for the
            // rest of the session.
            var datos = await _sessionStorage.GetItemAsync<List<ConvocatoriaExtraordinariaDTO>>(path);
            if (datos == null || datos.Count == 0)
            {
                var result = await base.GetAsync<List<ConvocatoriaExtraordinariaDTO>>(path);
                if (result.Ok)
                {
                    datos = result.Data;
                    await _sessionStorage.SetItemAsync(path, datos);
                }
            }
            return datos;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<ConvocatoriaExtraordinariaDTO>();
    }

    public async Task<ConvocatoriaExtraordinariaDTO> GetAsync(int id)
    {
        try
        {
            // On a non-Ok answer or an exception a new empty DTO comes back rather than null.
            // Callers must inspect its fields to detect that nothing was loaded.
            string path = $"api/convocatoriasextraordinarias/{id}";
            var result = await base.GetAsync<ConvocatoriaExtraordinariaDTO>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new ConvocatoriaExtraordinariaDTO();
    }

    public async Task<ConvocatoriaExtraordinariaDTO> InsertAsync(ConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            string path = "api/convocatoriasextraordinarias";
            // Posts the item to the collection route and returns the server's copy from
            // result.Data. Any failure yields a new empty DTO.
            var result = await base.PostAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new ConvocatoriaExtraordinariaDTO();
    }


    public async Task<ConvocatoriaExtraordinariaDTO> UpdateAsync(ConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // The route id comes from item.id, so the item must carry its key. An item with id 0
            // is sent to ".../convocatoriasextraordinarias/0".
            string path = $"api/convocatoriasextraordinarias/{item.id}";
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new ConvocatoriaExtraordinariaDTO();
    }

    public async Task<bool> DeleteAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/{id}";
            // Only the Ok flag is reported. Both a server refusal and an exception end as false.
            var result = await base.DeleteAsync(path);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;

    }


    /**************************************************/
    /***  ASIGNATURAS AGOTADAS CRUD ACCIONES         ***/
    /**************************************************/
    public async Task<List<AsignaturaAgotadaDTO>> GetAsignaturasAgotadasAsync(string usuario)
    {
        try
        {
            // The user value is concatenated into the path as given. For usuario "abc" the request
            // goes to "api/convocatoriasextraordinarias/abc/asignaturasagotadas".
            string path = "api/convocatoriasextraordinarias/" + usuario + "/asignaturasagotadas";
            var result = await base.GetAsync<List<AsignaturaAgotadaDTO>>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<AsignaturaAgotadaDTO>();
    }

    public async Task<List<PlanAgotadoDTO>> GetPlanesAgotadosAsync(string usuario)
    {
        try
        {
            // Same construction as the previous method, ending in "/planagotado" instead.
            string path = "api/convocatoriasextraordinarias/" + usuario + "/planagotado";
            var result = await base.GetAsync<List<PlanAgotadoDTO>>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }


        return new List<PlanAgotadoDTO>();
    }
    public async Task<List<PlantillaCertificadoDTO>> GetAllPlantillasCertificadosAsync()
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillascertificados";
            var result = await base.GetAsync<List<PlantillaCertificadoDTO>>(path);
            if (result.Ok)
            {
                // The ?? guards against an Ok answer with null Data, so this method returns a list
                // on every path.
                return result.Data ?? new List<PlantillaCertificadoDTO>();
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<PlantillaCertificadoDTO>();
    }
    public async Task<List<PlantillaCertificadoDTO>> GetAllPlantillasCertificadosActivasAsync()
    {
        try
        {
            // Active templates are fetched fresh each time. Unlike GetActivasAsync, nothing here
            // touches session storage.
            string path = $"api/convocatoriasextraordinarias/plantillascertificados/activas";
            var result = await base.GetAsync<List<PlantillaCertificadoDTO>>(path);
            if (result.Ok)
            {
                return result.Data ?? new List<PlantillaCertificadoDTO>();
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<PlantillaCertificadoDTO>();
    }
    public async Task<PlantillaCertificadoDTO> GetPlantillasCertificadosAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillascertificados/{id}";
            var result = await base.GetAsync<PlantillaCertificadoDTO>(path);
            // Both a null Data and a failure yield a new empty template. Null is never returned.
            if (result.Ok) return result.Data ?? new PlantillaCertificadoDTO();
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaCertificadoDTO();
    }
    public async Task<string> GetPlantillasCertificadosPDFAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillascertificados/{id}/pdf";
            // The base helper is asked for the PDF body as base64 text with the given media type.
            // That string is returned directly, and null comes back only when an exception is
            // caught.
            var base64 = await base.GetBase64Async(path, "application/pdf");
            return base64;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return null;
    }
    public async Task<PlantillaCertificadoDTO> InsertPlantillasCertificadosAsync(PlantillaCertificadoDTO item)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillascertificados";
            var result = await base.PostAsync(path, item);
            // Returns the server's copy of the new template. A failure gives a new empty template.
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaCertificadoDTO();
    }
    public async Task<PlantillaCertificadoDTO> UpdatePlantillaCertificadoAsync(PlantillaCertificadoDTO item)
    {
        try
        {
            // The route id is read from item.id, as in UpdateAsync above.
            string path = $"api/convocatoriasextraordinarias/plantillascertificados/{item.id}";
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaCertificadoDTO();
    }

    public async Task<bool> DeletePlantillasCertificadosAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillascertificados/{id}";
            // Returns the Ok flag. An exception also yields false.
            var result = await base.DeleteAsync(path);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return false;
    }

    /**************************************************/
    /*** PLANTILLAS EMAILS CRUD ACCIONES              ***/
    /**************************************************/
    public async Task<List<PlantillaEmailDTO>> GetAllPlantillasEmailsAsync()
    {
        try
        {
            // Same shape as the certificate template list: Ok with null Data still yields an empty
            // list.
            string path = $"api/convocatoriasextraordinarias/plantillasemails";
            var result = await base.GetAsync<List<PlantillaEmailDTO>>(path);
            if (result.Ok)
            {
                return result.Data ?? new List<PlantillaEmailDTO>();
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<PlantillaEmailDTO>();
    }
    public async Task<PlantillaEmailDTO> GetPlantillaEmailAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillasemails/{id}";
            var result = await base.GetAsync<PlantillaEmailDTO>(path); 
            // Null Data on an Ok answer is replaced by a new empty template, so callers always
            // receive an object.
            if (result.Ok) return result.Data ?? new PlantillaEmailDTO();
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaEmailDTO();
    }


    public async Task<PlantillaEmailDTO> InsertPlantillaEmailAsync(PlantillaEmailDTO item)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillasemails";
            // Posts a new email template and returns the server's copy, or a new empty template on
            // failure.
            var result = await base.PostAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaEmailDTO();
    }
    public async Task<PlantillaEmailDTO> UpdatePlantillaEmailAsync(PlantillaEmailDTO item)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillasemails/{item.id}";
            // PUT to the template's own route, taken from item.id.
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new PlantillaEmailDTO();
    }

    public async Task<bool> DeletePlantillasEmailAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/plantillasemails/{id}";
            // Returns the Ok flag. Exceptions give false.
            var result = await base.DeleteAsync(path);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return false;
    }


    /**************************************************/
    /*** MIS ASIGNATURAS AGOTADAS CRUD ACCIONES        ***/
    /**************************************************/
    public async Task<List<AsignaturaAgotadaDTO>> GetMisAsignaturasAgotadasAsync()
    {
        try
        {
            // Unlike GetAsignaturasAgotadasAsync, the path carries no user segment.
            string path = "api/convocatoriasextraordinarias/asignaturasagotadas";
            var result = await base.GetAsync<List<AsignaturaAgotadaDTO>>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new List<AsignaturaAgotadaDTO>();
    }

    public async Task<List<PlanAgotadoDTO>> GetMisPlanesAgotadosAsync()
    {
        try
        {
            // Counterpart of GetPlanesAgotadosAsync without a user segment in the path.
            string path = "api/convocatoriasextraordinarias/planagotado";
            var result = await base.GetAsync<List<PlanAgotadoDTO>>(path);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }


        return new List<PlanAgotadoDTO>();
    }


    /**************************************************/
    /*** MIS SOLICITUDES CRUD ACCIONES                ***/
    /**************************************************/
    public async Task<List<SolicitudConvocatoriaExtraordinariaDTO>> GetMisSolicitudesAsync()
    {
        // The list starts as null so that three cases converge on the check below: a non-Ok
        // answer, an Ok answer with null Data, and an exception. Each of them ends as an empty
        // list.
        List<SolicitudConvocatoriaExtraordinariaDTO> lista = null;
        try
        {
            string path = $"api/convocatoriasextraordinarias/missolicitudes";
            var response = await base.GetAsync<List<SolicitudConvocatoriaExtraordinariaDTO>>(path);
            if (response.Ok && response.Data != null)
            {
                lista = response.Data;
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        if (lista == null) lista = new List<SolicitudConvocatoriaExtraordinariaDTO>();
        return lista;
    }
    public async Task<SolicitudConvocatoriaExtraordinariaDTO> GetMiSolicitudAsync(int id_solicitud)
    {
        SolicitudConvocatoriaExtraordinariaDTO data = null;
        try
        {
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{id_solicitud}";
            var response = await base.GetAsync<SolicitudConvocatoriaExtraordinariaDTO>(path);
            // A non-Ok answer leaves data null, yet an exception produces a new empty DTO. Callers
            // of this method must handle both null and an empty object.
            if (response.Ok) data = response.Data;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            data = new SolicitudConvocatoriaExtraordinariaDTO();
        }
        return data;
    }
    public async Task<SolicitudConvocatoriaExtraordinariaDTO> InsertSolicitudAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // Creates a request through the applicant route and returns the server's copy. A
            // failure gives a new empty DTO.
            string path = $"api/convocatoriasextraordinarias/missolicitudes";
            var result = await base.PostAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }

        return new SolicitudConvocatoriaExtraordinariaDTO();
    }
    public async Task<SolicitudConvocatoriaExtraordinariaDTO> UpdateSolicitudAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // Saves the request through its own route, taken from item.id, without changing its
            // state through the "enviar" route.
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{item.id}";
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return new SolicitudConvocatoriaExtraordinariaDTO();
    }

    public async Task<SolicitudConvocatoriaExtraordinariaDTO> SendSolicitudAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // Sending is a PUT of the whole item to the "/enviar" sub-route of the request. The
            // result and fallback handling match UpdateSolicitudAsync.
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{item.id}/enviar";
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return new SolicitudConvocatoriaExtraordinariaDTO();
    }
    public async Task<FileDTO> GetDocumentoJustificaAsyn(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{id}/file";
            var result = await base.GetAsync<FileDTO>(path);
            // The result itself is null-checked before Ok, so a missing result, a failure and an
            // exception all return null.
            if (result != null && result.Ok) return result.Data;

        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return null;
    }
    public async Task<bool> DeleteDocumentoJustificaAsyn(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{id}/file";
            var result = await base.DeleteAsync(path);
            // True only for a non-null Ok result. Everything else, including exceptions, returns
            // false.
            if (result != null && result.Ok) return true;

        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;
    }
    public async Task<bool> DeleteSolicitudAsync(int id)
    {
        try
        {
            string path = $"api/convocatoriasextraordinarias/missolicitudes/{id}";
            // Uses the base DeleteToAPIAsync helper rather than the DeleteAsync used by the other
            // delete methods in this class.
            var result = await base.DeleteToAPIAsync(path);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;
    }
    /// <summary>
    /// Url para descargar el justificante de firma de la solicitud
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetMiSolicitudUrlJustificanteFirma(int id)
    {
        // Returns a relative URL and makes no request. The response_type query parameter asks the
        // endpoint for PDF output.
        var url = $"api/convocatoriasextraordinarias/missolicitudes/{id}/justificantefirma?response_type=application/pdf";
        return url;
    }


    /**************************************************/
    /*** SOLICITUDES CONVOCATORIAS ENVIADAS CRUD ACCIONES***/
    /**************************************************/
    public async Task<List<SolicitudConvocatoriaExtraordinariaDTO>> GetSolicitudesEnviadasAsync(int id_convocatoria, int id_estado)
    {
        List<SolicitudConvocatoriaExtraordinariaDTO> lista = null;
        try
        {
            // Both filters travel in the query string. For convocatoria 5 and state 1 the path is
            // "api/solicitudesconvocatoriaextraordinaria?id_convocatoria=5&id_estado=1".
            string path = $"api/solicitudesconvocatoriaextraordinaria?id_convocatoria={id_convocatoria}&id_estado={id_estado}";
            var response = await base.GetAsync<List<SolicitudConvocatoriaExtraordinariaDTO>>(path);
            if (response.Ok && response.Data != null)
            {
                lista = response.Data;
            }
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        // Non-Ok answers, null Data and exceptions all collapse into an empty list here.
        if (lista == null) lista = new List<SolicitudConvocatoriaExtraordinariaDTO>();
        return lista;
    }
    public string GetURLDownloadSolicitudesEnviadasExcel(int id_convocatoria, int id_estado)
    {
        // Same query as GetSolicitudesEnviadasAsync plus response_type, which asks the endpoint
        // for an Excel file instead of JSON.
        string path = $"api/solicitudesconvocatoriaextraordinaria?id_convocatoria={id_convocatoria}&id_estado={id_estado}&response_type=application/ms-excel";
        // The relative path is resolved against base.baseUri under the standard Uri rules, which
        // gives an absolute URL usable as a direct download link. Unlike the justificante URL
        // methods, this one returns an absolute address. It has no try block, so an exception from
        // the Uri constructor reaches the caller.
        Uri uri = new Uri(base.baseUri, path);

        return uri.AbsoluteUri ?? "";
    }
    public async Task<SolicitudConvocatoriaExtraordinariaDTO> GetSolicitudEnviadaAsync(int id_solicitud)
    {
        SolicitudConvocatoriaExtraordinariaDTO data = null;
        try
        {
            string path = $"api/solicitudesconvocatoriaextraordinaria/{id_solicitud}";
            var response = await base.GetAsync<SolicitudConvocatoriaExtraordinariaDTO>(path);
            // As in GetMiSolicitudAsync, a non-Ok answer returns null while an exception returns a
            // new empty DTO.
            if (response.Ok) data = response.Data;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            data = new SolicitudConvocatoriaExtraordinariaDTO();
        }
        return data;
    }

    public async Task<string?> GetSolicitudResolucionCertificadoPDFAsync(int id, int id_plantilla_certificado, string texto_rechazo)
    {
        try
        {
            // The rejection text is escaped as one query value, and null is sent as empty. For
            // example, "no cumple" becomes "texto_rechazo=no%20cumple".
            string path = $"api/solicitudesconvocatoriaextraordinaria/{id}/certificados/{id_plantilla_certificado}?texto_rechazo={Uri.EscapeDataString(texto_rechazo ?? "")}";
            var result = await base.GetAsync<string?>(path);
            // Returns Data without checking Ok, so the caller receives whatever the result
            // carries. A null result, or an exception, yields null.
            return result?.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return null;
    }
    public async Task<SolicitudConvocatoriaExtraordinariaDTO> UpdateSolicitudEnviadaAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            string path = $"api/solicitudesconvocatoriaextraordinaria/{item.id}";
            // Updates a sent request through the management route, using item.id as the key. A
            // failure returns a new empty DTO.
            var result = await base.PutAsync(path, item);
            if (result.Ok) return result.Data;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return new SolicitudConvocatoriaExtraordinariaDTO();
    }

    public async Task<bool> AceptarSolicitudAsync(EstimarSolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // Acceptance uses its own DTO type. Its id selects the request, and the whole DTO is
            // sent as the body of the PUT to "/aceptar".
            string path = $"api/solicitudesconvocatoriaextraordinaria/{item.id}/aceptar";
            var result = await base.PutAsync(path, item);
            // Only success is reported as true. A non-Ok answer falls through to the false below.
            if (result.Ok) return true;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;
    }
    public async Task<bool> DenegarEnvioSolicitudAsync(DenegarSolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // Mirror of AceptarSolicitudAsync for the "/denegar" route, with its own DTO type. It
            // returns the Ok flag directly.
            string path = $"api/solicitudesconvocatoriaextraordinaria/{item.id}/denegar";
            var result = await base.PutAsync(path, item);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;
    }

    /// <summary>
    /// Cancela enviar convocatoria estimada o denegada
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task<bool> CancelarEnvioSolicitudAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            string path = $"api/solicitudesconvocatoriaextraordinaria/{item.id}/cancelar";
            // Uses the body-less PutAsync overload. Only the request id in the route tells the
            // server which request to cancel.
            var result = await base.PutAsync(path);
            return result.Ok;
        }
        catch (Exception ex) { Console.WriteLine(ex); }
        return false;
    }

    public async Task<ServiceResult<BandejaFirmaSolicitud>> GetSolicitudFirmaAsync(SolicitudConvocatoriaExtraordinariaDTO item)
    {
        try
        {
            // The route needs two keys from the item: the request id and its
            // firma_id_peticion_trabaja value.
            string path = $"api/solicitudesconvocatoriaextraordinaria/{item.id}/firmas/{item.firma_id_peticion_trabaja}";
            var result = await base.GetAsync<BandejaFirmaSolicitud>(path);

            // The whole ServiceResult is passed on so the caller sees the server's error details.
            // A null result and an exception are both turned into Failure results with fixed
            // messages, so this method always returns a ServiceResult.
            if (result != null) return result;
            //si result es null devolvemos un error generico
            return ServiceResult<BandejaFirmaSolicitud>.Failure("Error al obtener la solicitud de firma, no se ha obtenido respuesta.");
        }
        catch (Exception ex) { Console.WriteLine(ex); return ServiceResult<BandejaFirmaSolicitud>.Failure("Error al obtener la solicitud de firma"); }
    }

    /// <summary>
    /// Url para descargar el justificante de firma de la solicitud
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetUrlJustificanteFirma(int id)
    {
        // Same as GetMiSolicitudUrlJustificanteFirma but on the management route. It is also
        // relative and makes no request.
        var url = $"api/solicitudesconvocatoriaextraordinaria/{id}/justificantefirma?response_type=application/pdf";
        return url;
    }

    #endregion
}
