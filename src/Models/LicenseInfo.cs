namespace ObsaTra.Models
{
    /// <summary>
    /// The licence of this copy as the server knows it.
    /// </summary>
    public class LicenseInfo
    {
        public bool Registered { get; set; }
        public string AppVariant { get; set; }
        public string LicenseStatus { get; set; }
        public string KeyId { get; set; }
        public string UpdateMsg { get; set; }
        public string CustomMsg { get; set; }
    }
}
