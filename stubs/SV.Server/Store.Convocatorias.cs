// The extraordinary-calls area of the stand-in store: calls and their states, types and reasons,
// certificate and e-mail templates, the students' requests (with their uploaded files) and the
// subjects and plans each student has exhausted.
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.ConvocatoriasExtraordinarias;

namespace SV.Server;

public sealed partial class Store
{
    public List<TipoBaseDTO> ConvocatoriaEstados { get; set; } = [];
    public List<TipoBaseDTO> ConvocatoriaTipos { get; set; } = [];
    public List<TipoBaseDTO> ConvocatoriaMotivos { get; set; } = [];
    public List<ConvocatoriaExtraordinariaDTO> Convocatorias { get; set; } = [];
    public List<PlantillaCertificadoDTO> PlantillasCertificados { get; set; } = [];
    public List<PlantillaEmailDTO> PlantillasEmails { get; set; } = [];
    public List<SolicitudConvocatoriaExtraordinariaDTO> SolicitudesConvocatoria { get; set; } = [];
    public List<AsignaturaAgotadaAlumno> AsignaturasAgotadas { get; set; } = [];
    public List<PlanAgotadoAlumno> PlanesAgotados { get; set; } = [];
}

/// <summary>A subject whose sittings the student (usuario) has used up.</summary>
public class AsignaturaAgotadaAlumno : AsignaturaAgotadaDTO
{
    public string usuario { get; set; } = "";
}

/// <summary>A plan in which the student (usuario) has reached a permanence limit.</summary>
public class PlanAgotadoAlumno : PlanAgotadoDTO
{
    public string usuario { get; set; } = "";
}
