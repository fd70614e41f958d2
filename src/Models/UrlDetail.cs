namespace ObsaTra.Models
{
    /// <summary>
    /// A line of the URL log.
    /// </summary>
    public class UrlDetail
    {
        public string UrlFull { get; set; }
        public string Status { get; set; }
        public int Level { get; set; }
    }
}
