namespace Core.Db.Models
{
    /// <summary>
    /// An IP address range that is allowed to sign in.
    /// </summary>
    public class IpWhitelist
    {
        public long Id { get; set; }
    }
}
