namespace Core.Db.Models
{
    /// <summary>
    /// Status row that Assignment.StatusId points at.
    /// </summary>
    public class AssignmentStatus
    {
        public long Id { get; set; }
    }
}
