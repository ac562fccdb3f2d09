namespace Core.Db.Models
{
    /// <summary>
    /// An IP address that is refused at sign-in.
    /// </summary>
    public class BlockedIpAddress
    {
        public long Id { get; set; }
    }
}
