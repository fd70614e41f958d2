namespace ObsaTra.Models
{
    /// <summary>
    /// A search location in the Settings tab's box.
    /// </summary>
    public class LocationViewList
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
