namespace Core.Db.Models
{
    /// <summary>
    /// One result row of an auto disposition job.
    /// </summary>
    public class AutoDispoJobResult
    {
        public long Id { get; set; }
        public long AutoDispoJobId { get; set; }
    }
}
