namespace Core.Db.Models
{
    /// <summary>
    /// Links a report to an item category.
    /// </summary>
    public class CategoryReport
    {
        public long Id { get; set; }
        public long CategoryId { get; set; }
        public long ReportId { get; set; }
    }
}
