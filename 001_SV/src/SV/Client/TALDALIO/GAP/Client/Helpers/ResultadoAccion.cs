namespace TALDALIO.GAP.Client.Helpers
{
    /// <summary>
    /// What a dialog hands back: whether the user confirmed (ok) and the chosen item (datos).
    /// </summary>
    public class ResultadoAccion
    {
        public bool ok { get; set; }
        public object? datos { get; set; }
    }
}
