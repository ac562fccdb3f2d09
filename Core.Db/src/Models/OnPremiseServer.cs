namespace Core.Db.Models
{
    /// <summary>
    /// A media server that an organization runs itself; media rows point at it.
    /// </summary>
    public class OnPremiseServer
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string AuthString { get; set; }
        public bool HandlesUploads { get; set; }
    }
}
