namespace Core.Db.Models
{
    /// <summary>
    /// Secondary point of approval for disposition, per category and organization.
    /// </summary>
    public class RequiredSecondaryApproval
    {
        public long Id { get; set; }
        public long CategoryId { get; set; }
        public long OrganizationId { get; set; }
    }
}
