namespace ObsaTra.Models
{
    /// <summary>
    /// One extracted item (an email, a phone number or custom data) with where it was found.
    /// </summary>
    public class EmailDetail
    {
        public int SrNo { get; set; }
        public string EmailId { get; set; }
        public string SourceFile { get; set; }
        public string SourcePath { get; set; }
        public string Domain { get; set; }
        public string User { get; set; }
        public string Keyword { get; set; }
        public string ImgSource { get; set; }
    }
}
