namespace Core.Db.Models
{
    /// <summary>
    /// Type of a project.
    /// </summary>
    public class ProjectType
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
