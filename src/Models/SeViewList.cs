namespace ObsaTra.Models
{
    /// <summary>
    /// A search engine in the Settings tab's list.
    /// </summary>
    public class SeViewList
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
