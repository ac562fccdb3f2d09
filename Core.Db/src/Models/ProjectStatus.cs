namespace Core.Db.Models
{
    /// <summary>
    /// Status of a project.
    /// </summary>
    public class ProjectStatus
    {
        public long Id { get; set; }
    }
}
