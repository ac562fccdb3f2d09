/*
 * Links an item barcode, held as a string, to one Location and one Audit through foreign keys that
 * cannot be null.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class AuditItem
    {
        public long Id { get; set; }
        public string ItemBarcode { get; set; }

        public long LocationId { get; set; }
        [ForeignKey("LocationId")]
        public Location Location { get; set; }

        public long AuditId { get; set; }
        [ForeignKey("AuditId")]
        public Audit Audit { get; set; }
    }
}
