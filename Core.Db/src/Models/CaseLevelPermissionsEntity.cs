namespace Core.Db.Models
{
    /// <summary>
    /// Entity that case level permission rows point at.
    /// </summary>
    public class CaseLevelPermissionsEntity
    {
        public long Id { get; set; }
        public long OrganizationId { get; set; }
        public long EntityId { get; set; }
        public PermissionsEntityType EntityType { get; set; }
        public bool IsEntityRestricted { get; set; }
    }
}
