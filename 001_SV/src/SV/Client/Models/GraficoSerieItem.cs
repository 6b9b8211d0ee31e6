namespace SV.Client.Models
{
    /// <summary>
    /// One point of a chart series: the category on the x axis and its value.
    /// </summary>
    public class GraficoSerieItem
    {
        public string Category { get; set; } = "";
        public double ItemValue { get; set; }
    }
}
