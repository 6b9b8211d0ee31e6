// The students' area of the stand-in store: each student's academic record (grades, enrolments,
// progress, recognitions, transfers, receipts, studies), personal data, teachers and tutor.
using SV.SharedMain.DTO.Models.Entidad;
using SV.SharedMain.DTO.Models.Entidad.Convalidaciones;
using SV.SharedMain.DTO.Models.Entidad.CreditosReconocidos;
using SV.SharedMain.DTO.Models.Entidad.DatosPersonales;
using SV.SharedMain.DTO.Models.Entidad.Matriculas;
using SV.SharedMain.DTO.Models.Entidad.Notas;
using SV.SharedMain.DTO.Models.Entidad.Progreso;
using SV.SharedMain.DTO.Models.Entidad.Recibos;
using SV.SharedMain.DTO.Models.Entidad.Traslados;

namespace SV.Server;

public sealed partial class Store
{
    public List<Expediente> Expedientes { get; set; } = [];

    /// <summary>The record of the student with this document (and type, when given).</summary>
    public Expediente? Expediente(int? tipo_documento, string documento) =>
        Expedientes.FirstOrDefault(e => e.documento == documento && (tipo_documento == null || e.tipo_documento == tipo_documento));
}

/// <summary>One student's record, keyed by the student's document type and number.</summary>
public class Expediente
{
    public int tipo_documento { get; set; }
    public string documento { get; set; } = "";
    public PersonaDTO DatosPersonales { get; set; } = new();
    public PersonaBaseDTO? Tutor { get; set; }
    public List<EstudioDTO> Estudios { get; set; } = [];
    public List<NotasCursoDTO> Notas { get; set; } = [];
    public List<MatriculasCursoDTO> Matriculas { get; set; } = [];
    public List<ProgresoPlanDTO> Progreso { get; set; } = [];
    public List<ConvalidacionesPlanDTO> Convalidaciones { get; set; } = [];
    public List<CreditosReconocidosPlanDTO> CreditosReconocidos { get; set; } = [];
    public List<TrasladosTrasladoDTO> Traslados { get; set; } = [];
    public List<RecibosCursoDTO> Recibos { get; set; } = [];
    public List<EstudianteProfesorDTO> Profesores { get; set; } = [];
}
