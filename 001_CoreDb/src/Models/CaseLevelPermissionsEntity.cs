namespace Core.Db.Models
{
    /// <summary>
    /// Entity that case level permission rows point at.
    /// </summary>
    public class CaseLevelPermissionsEntity
    {
        public long Id { get; set; }
    }
}
