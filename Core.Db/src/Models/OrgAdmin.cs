namespace Core.Db.Models
{
    /// <summary>
    /// A user who administers an organization.
    /// </summary>
    public class OrgAdmin
    {
        public long Id { get; set; }
        public long OrganizationId { get; set; }
    }
}
