namespace Core.Db.Models
{
    /// <summary>
    /// Active Directory settings that an organization points at through ActiveDirectoryConfigId.
    /// </summary>
    public class ActiveDirectoryConfig
    {
        public long Id { get; set; }
    }
}
