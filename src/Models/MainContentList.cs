namespace ObsaTra.Models
{
    /// <summary>
    /// A match found on a page, with the query and the page it came from.
    /// </summary>
    public class MainContentList
    {
        public string Email { get; set; }
        public string Query { get; set; }
        public string Url { get; set; }
    }
}
