namespace ObsaTra.Models
{
    /// <summary>
    /// An error met during a run, sent with a problem report.
    /// </summary>
    public class ErrorLog
    {
        public string Err_Brief { get; set; }
        public string Err_Detail { get; set; }
        public string Err_Func { get; set; }
    }
}
