/*
 * Lists the lot type codes, with the names as they stand.
 */
namespace SV.SharedMain.Enums
{
    public enum ProcesosUGATipoLote
    {
        GRA, IGRA, IMP, IPOS, MEC, POST
    }
}
