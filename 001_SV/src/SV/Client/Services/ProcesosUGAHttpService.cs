/*
 * Calls the api/procesosuga endpoints for administrative processes through the base class helpers.
 * These cover listing a student's plans and the plans they can transfer to, and applying or
 * undoing a replica adaptation between two plans. They also cover generating and loading batch
 * sets and changing receipts. Most methods pass the ServiceResult through unchanged. The two
 * receipt methods turn a null result or an exception into a failed result with a Spanish message
 * for the user.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using SV.SharedMain.DTO.Comun;
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;
using System.Net.Http.Json;

namespace SV.Client.Services
{
    public class ProcesosUGAHttpService : BaseHttpService
    {
        private readonly string baseApi = "api/procesosuga";

        public ProcesosUGAHttpService(HttpClient httpClient, ISessionStorageService sessionStorage) : base(httpClient, sessionStorage) { }

        public async Task<ServiceResult<List<PlanDTO>>> GetAlumnoPlanesAsync(string numero_documento)
        {
            string path = baseApi + "/" + numero_documento + "/planes";
            var datos = await GetFromAPIAsync<List<PlanDTO>>(path);
            return datos;
        }

        public async Task<ServiceResult<List<PlanDTO>>> GetPlanesTrasladablesAsync(string numero_documento, string id_plan)
        {
            // Lists the target plans for a move from the plan id_plan of the given student.
            string path = $"{baseApi}/{numero_documento}/planes/{id_plan}/planesdestino";
            var datos = await GetFromAPIAsync<List<PlanDTO>>(path);
            return datos;
        }

        public async Task<ServiceResult<bool>> FirmaMandatosAsync()
        {
            // Sent as a GET with no parameters; the bool from the server is passed back as is.
            string path = baseApi + "/firmamandatos";
            var datos = await GetFromAPIAsync<bool>(path);
            return datos;
        }

        public async Task<ServiceResult<bool>> AdaptacionReplicaAsync(string numero_documento, string id_plan_origen, string id_plan_destino)
        {
            string path = $"{baseApi}/{numero_documento}/adaptacionreplica/planes/{id_plan_origen}/planesdestinos/{id_plan_destino}";
            // The body repeats the three values already in the route.
            var datos = await PostToAPIAsync<object, bool>(path, new { numero_documento, id_plan_origen, id_plan_destino });
            return datos;
        }

        public async Task<ServiceResult<bool>> DeshacerAdaptacionReplicaAsync(string numero_documento, string id_plan_origen, string id_plan_destino)
        {
            string path = $"{baseApi}/{numero_documento}/adaptacionreplica/planes/{id_plan_origen}/planesdestinos/{id_plan_destino}";
            // Uses DELETE with a body on the same route as the POST, so the server must read a
            // body on a DELETE request.
            var datos = await DeleteToAPIAsync<object, bool>(path, new { numero_documento, id_plan_origen, id_plan_destino });
            return datos;
        }

        public async Task<ServiceResult<LoteDTO>> GenerarSetAsync(LoteDTO lote)
        {
            string path = baseApi + "/generarset";
            // The batch is posted and the server's version of it comes back in Data.
            var datos = await PostAsync<LoteDTO>(path, lote);
            return datos;
        }
        public async Task<ServiceResult<LoteCargaDTO>> CargarSETAsync(LoteCargaDTO lote)
        {
            string path = baseApi + "/cargarset";
            var datos = await PostAsync<LoteCargaDTO>(path, lote);
            return datos;
        }

        public async Task<ServiceResult<ModificacionReciboDTO>> ModificarReciboAsync(ModificacionReciboDTO item)
        {
            try
            {
                // The receipt reference refreb is part of the route, so it must be set on item.
                string path = baseApi + "/recibos/" + item.refreb;
                var datos = await PutAsync<ModificacionReciboDTO>(path, item);
                // A null result is reported as an unprocessed request rather than passed on.
                if (datos == null) return new ServiceResult<ModificacionReciboDTO>() { Ok = false, Message = "Error de comunicación, solicitud no procesada" };
                return datos;
            }
            catch (Exception ex)
            {
                // The exception is written without a trailing newline.
                Console.Write(ex);
            }
            // Reached only after an exception, with a message that differs from the null result
            // case so the two failures can be told apart.
            return new ServiceResult<ModificacionReciboDTO>() { Ok = false, Message = "Error de comunicación con la aplicación" };
        }

        public async Task<ServiceResult<ReciboDTO>> DesinvalidarReciboAsync(ReciboDTO item)
        {
            try
            {
                // Same route as ModificarReciboAsync with the desinvalidar action added.
                string path = baseApi + "/recibos/" + item.refreb + "/desinvalidar";
                var datos = await PutAsync<ReciboDTO>(path, item);
                if (datos == null) return new ServiceResult<ReciboDTO>() { Ok = false, Message = "Error de comunicación, solicitud no procesada" };
                return datos;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            return new ServiceResult<ReciboDTO>() { Ok = false, Message = "Error de comunicación con la aplicación" };
        }
    }
}
