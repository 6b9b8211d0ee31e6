// Stand-in for the academic office's (UGA) data in the university back end, which can't be had
// here: plans and students' enrolments in them, SET batches, received SET records, SEPA mandates
// and receipts.
using SV.SharedMain.DTO.Models.Entidad.ProcesosUGA;
using SV.SharedMain.DTO.Models.Entidad.WeldaFen;

namespace SV.Server;

public sealed partial class Store
{
    public List<PlanUGA> PlanesUGA { get; set; } = [];
    public List<MatriculaPlan> MatriculasPlan { get; set; } = [];
    /// <summary>The batches generated, as the page sent them, with the reply.</summary>
    public List<LoteDTO> Lotes { get; set; } = [];
    public List<RegistroSET> RegistrosSET { get; set; } = [];
    public List<Mandato> Mandatos { get; set; } = [];
    public List<Recibo> Recibos { get; set; } = [];
}

/// <summary>A plan of study and the plans its students can be adapted/replicated to.</summary>
public class PlanUGA : PlanDTO
{
    public List<string> Trasladables { get; set; } = [];
}

/// <summary>A student's enrolment in a plan; a replica moves it and keeps the plan it came from.</summary>
public class MatriculaPlan
{
    public string numero_documento { get; set; } = "";
    public string id_plan { get; set; } = "";
    public string? id_plan_origen { get; set; }
}

/// <summary>One record of a SET file received for a batch; stored once the file is loaded.</summary>
public class RegistroSET
{
    public int numlote { get; set; }
    public int anyo { get; set; }
    public string numero_documento { get; set; } = "";
    public string numero_set { get; set; } = "";
    public bool cargado { get; set; }
}

/// <summary>A student's direct-debit mandate; pending while it has no signature date.</summary>
public class Mandato
{
    public string referencia { get; set; } = "";
    public string numero_documento { get; set; } = "";
    public DateTime? fecha_firma { get; set; }
}

public class Recibo
{
    public string refreb { get; set; } = "";
    public string anyaca { get; set; } = "";
    public string exp { get; set; } = "";
    public string plan { get; set; } = "";
    public bool invalido { get; set; }
}
