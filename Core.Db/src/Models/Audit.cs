namespace Core.Db.Models
{
    /// <summary>
    /// Audit header that AuditItem rows belong to.
    /// </summary>
    public class Audit
    {
        public long Id { get; set; }
    }
}
