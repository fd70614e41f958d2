/*
 * LicenseClient.PostRequest serializes this as the JSON request body. Each caller sets only what
 * its route needs, so the contact form's request carries Password and KeyId as null and Otp as 0.
 */
namespace ObsaTra.Models
{
    /// <summary>
    /// The body of a request to the licence server.
    /// </summary>
    public class Json
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public int Otp { get; set; }
        public string AppName { get; set; }
        public string AppCode { get; set; }
        public string AppId { get; set; }
        public string AppRelease { get; set; }
        public string KeyId { get; set; }
        public string MachineId { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
