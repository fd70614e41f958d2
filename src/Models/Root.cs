using System.Collections.Generic;

namespace ObsaTra.Models
{
    /// <summary>
    /// The engine list (se.json): engines with their result pages 1 to 10, where QUERY-STRING
    /// stands for the keyword, and the search locations.
    /// </summary>
    public class Root
    {
        public SearchEngines SearchEngines { get; set; }
    }

    public class SearchEngines
    {
        public List<SE> SE { get; set; }
        public List<SL> SL { get; set; }
    }

    public class SE
    {
        public string id { get; set; }
        public string p1 { get; set; }
        public string p2 { get; set; }
        public string p3 { get; set; }
        public string p4 { get; set; }
        public string p5 { get; set; }
        public string p6 { get; set; }
        public string p7 { get; set; }
        public string p8 { get; set; }
        public string p9 { get; set; }
        public string p10 { get; set; }
    }

    public class SL
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
