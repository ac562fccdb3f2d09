namespace Core.Db.Models
{
    /// <summary>
    /// Random audit header that RandomAuditItem rows belong to.
    /// </summary>
    public class RandomAudit
    {
        public long Id { get; set; }
    }
}
