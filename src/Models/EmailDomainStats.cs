namespace ObsaTra.Models
{
    /// <summary>
    /// A domain of the email list in the email filter, with its number of items.
    /// </summary>
    public class EmailDomainStats
    {
        public string Domain { get; set; }
        public int Count { get; set; }
        public bool Checked { get; set; }
    }
}
