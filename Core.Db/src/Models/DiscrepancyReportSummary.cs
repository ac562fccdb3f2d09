/*
 * Header entity of a discrepancy audit: the audited location, all locations in scope, creator,
 * office and organization. It also holds completion and hidden flags, nullable counters, and the
 * scanned items and results recorded under it. OwnerId exposes the creator's id for IHasOwner.
 */
using Core.Db.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class DiscrepancyReportSummary : IHasOwner
    {
        /// <summary>
        /// Only AllLocations is initialized here; the scanned item and result collections stay null
        /// until they are set or loaded.
        /// </summary>
        public DiscrepancyReportSummary()
        {
            AllLocations = new List<Location>();
        }

        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public long AuditLocationId { get; set; }
        [ForeignKey("AuditLocationId")]
        public Location? Location { get; set; }
        public virtual ICollection<Location> AllLocations { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// CreatedOn is a DateTime; this marks it as UTC without converting it, so a stored 14:00
        /// reads as 14:00+00:00, and it is not mapped.
        /// </summary>
        [NotMapped]
        public DateTimeOffset CreatedOnAsLocalDateTime => DateTime.SpecifyKind(CreatedOn, DateTimeKind.Utc);
        public long CreatedById { get; set; }
        [ForeignKey("CreatedById")]
        public User? User { get; set; }
        [NotMapped]
        public long? OwnerId => CreatedById;
        public long OfficeId { get; set; }
        [ForeignKey("OfficeId")]
        public Office? Office { get; set; }
        public long OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsHidden { get; set; }
        public int? NumberOfItemsInAuditLocations { get; set; }
        public int? NumberOfLocationsScanned { get; set; }
        public int? NumberOfItemsScanned { get; set; }
        public int? NumberOfDiscrepanciesFound { get; set; }
        public virtual ICollection<DiscrepancyReportScannedItem> DiscrepancyReportScannedItems { get; set; }
        public virtual ICollection<DiscrepancyReportResult> DiscrepancyReportResults { get; set; }
    }
}
