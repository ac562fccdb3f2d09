namespace Core.Db.Models
{
    /// <summary>
    /// Linked to projects through ProjectConsultantOwner.
    /// </summary>
    public class ConsultantOwner
    {
        public long Id { get; set; }
        public ICollection<ProjectConsultantOwner> Projects { get; set; }
    }
}
