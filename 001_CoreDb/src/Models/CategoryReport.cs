using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    /// <summary>
    /// Links a report to an item category.
    /// </summary>
    public class CategoryReport
    {
        public long Id { get; set; }
        public long CategoryId { get; set; }
        [ForeignKey("CategoryId")]
        public Category Category { get; set; }
        public long ReportId { get; set; }
        [ForeignKey("ReportId")]
        public Report Report { get; set; }
    }
}
