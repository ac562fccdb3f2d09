namespace Core.Db.Models
{
    /// <summary>
    /// Title of a user, offered per organization.
    /// </summary>
    public class UserTitle
    {
        public long Id { get; set; }
        public ICollection<UserTitleOrganization> Organizations { get; set; }
    }
}
