using System.Collections.Generic;

namespace ObsaTra.Models
{
    /// <summary>
    /// A query URL or a given URL with what its crawl found.
    /// </summary>
    public class SearchList
    {
        public string QueryKeyword { get; set; }
        public string QueryUrl { get; set; }
        public string QueryUrlMask { get; set; }
        public string CurrentUrl { get; set; }
        public string CurrentContent { get; set; }
        public int SearchLevel { get; set; }
        public List<string> CurrentLinks { get; set; }
        public List<string> CurrentEmails { get; set; }
    }
}
