namespace Core.Db.Models
{
    /// <summary>
    /// A named group of users in an organization; tasks can be assigned to it.
    /// </summary>
    public class UserGroup
    {
        public long Id { get; set; }
        public long OrganizationId { get; set; }
        public string Name { get; set; }
        public ICollection<UserGroupUser> Users { get; set; }
        public ICollection<UserGroupTsk> UserGroupTasks { get; set; }
    }
}
