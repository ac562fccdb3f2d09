/*
 * One barcode scan stored under a DiscrepancyReportSummary. It keeps the barcode, the id of the
 * Location it was scanned in, and a separate text copy of that location's name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DiscrepancyReportScannedItem
    {
        [Key]
        public long Id { get; set; }
        public long DiscrepancyReportSummaryId { get; set; }
        [ForeignKey("DiscrepancyReportSummaryId")]
        public DiscrepancyReportSummary DiscrepancyReportSummary { get; set; }
        public string Barcode { get; set; }
        public long LocationId { get; set; }
        [ForeignKey("LocationId")]
        public Location? Location { get; set; }
        public string ScannedInLocationName { get; set; }
    }
}
