/*
 * Entity for one discrepancy found in an audit, attached to a DiscrepancyReportSummary. It records
 * the scanned barcode, an optional item and category, and both the scanned location and the system
 * location. It also keeps the error, note and description texts and whether the discrepancy was
 * fixed.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DiscrepancyReportResult
    {
        [Key]
        public long Id { get; set; }
        public string SequentialCaseId { get; set; }
        public long SequentialOrgId { get; set; }
        public long PrimaryCaseId { get; set; }
        public string PrimaryCaseNumber { get; set; }
        public long DiscrepancyReportSummaryId { get; set; }

        [ForeignKey("DiscrepancyReportSummaryId")]
        public DiscrepancyReportSummary? DiscrepancyReportSummary { get; set; }
        public string ScannedBarcode { get; set; }
        public long? ItemId { get; set; }

        public long? ScannedLocationId { get; set; }

        /// <summary>
        /// Two foreign keys point at Location: ScannedLocationId drives ScannedLocation, while
        /// SystemLocationId drives the property named Location.
        /// </summary>
        [ForeignKey("ScannedLocationId")]
        public Location? ScannedLocation { get; set; }

        public long? SystemLocationId { get; set; }
        
        [ForeignKey("SystemLocationId")]
        public Location? Location { get; set; }
        public string Error { get; set; }
        public string Note { get; set; }
        public string Description { get; set; }
        public long? CategoryId { get; set; }
        [ForeignKey("CategoryId")]
        public Category? Category { get; set; }
        /// <summary>
        /// The initializer runs before either constructor body, so every new instance starts
        /// unfixed.
        /// </summary>
        public bool Fixed { get; set; } = false;

        /// <summary>
        /// Parameterless constructor, leaving every field at its default.
        /// </summary>
        public DiscrepancyReportResult()
        {

        }

        /// <summary>
        /// Sets every mapped scalar except Id, Note and Fixed. Description and categoryId default
        /// to null, so a call that omits them leaves the result with no description or category.
        /// </summary>
        public DiscrepancyReportResult(string sequentialCaseId, long sequentialOrgId, long primaryCaseId, 
            string primaryCaseNumber, long summaryId, string scannedBarcode, long? itemId, 
            long? scannedLocationId, long? systemLocationId, string error, 
            string description = null, long? categoryId = null)
        {
            SequentialCaseId = sequentialCaseId;
            SequentialOrgId = sequentialOrgId;
            PrimaryCaseId = primaryCaseId;
            PrimaryCaseNumber = primaryCaseNumber;
            DiscrepancyReportSummaryId = summaryId;
            ScannedBarcode = scannedBarcode;
            ItemId = itemId;
            ScannedLocationId = scannedLocationId;
            SystemLocationId = systemLocationId;
            Error = error;
            Description = description;
            CategoryId = categoryId;
        }
    }
}
