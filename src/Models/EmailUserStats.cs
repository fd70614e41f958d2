namespace ObsaTra.Models
{
    /// <summary>
    /// A user name of the email list in the email filter, with its number of items.
    /// </summary>
    public class EmailUserStats
    {
        public string User { get; set; }
        public int Count { get; set; }
        public bool Checked { get; set; }
    }
}
