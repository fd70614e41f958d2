namespace ObsaTra.Models
{
    /// <summary>
    /// An entry of the Load Urls dialog's file type filter.
    /// </summary>
    public class FileFilterList
    {
        public string Name { get; set; }
    }
}
