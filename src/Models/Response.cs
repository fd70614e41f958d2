namespace ObsaTra.Models
{
    /// <summary>
    /// The licence server's answer: a title ("SUCCESS", "FAILED", or one containing "Error"), a
    /// message, and the licence when the call gives one.
    /// </summary>
    public class Response<T>
    {
        public string title { get; set; }
        public string msg { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
    }
}
