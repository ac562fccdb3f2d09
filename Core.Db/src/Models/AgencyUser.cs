namespace Core.Db.Models
{
    /// <summary>
    /// Linked to projects through ProjectAgencyUser.
    /// </summary>
    public class AgencyUser
    {
        public long Id { get; set; }
        public ICollection<ProjectAgencyUser> Projects { get; set; }
    }
}
