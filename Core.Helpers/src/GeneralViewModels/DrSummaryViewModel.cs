/*
 * Carries one audit's summary: its creator, office and organization, the audited location with
 * every location id it covers, the completed and hidden flags, and the audit counts.
 */
namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A discrepancy report summary with its office, organization and location names.
/// </summary>
public class DrSummaryViewModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public long AuditLocationId { get; set; }
    public string AuditLocationName { get; set; }
    public List<long> AllLocationIds { get; set; }
    public DateTime CreatedOn { get; set; }
    public long CreatedById { get; set; }
    public string CreatedByName { get; set; }
    public long OfficeId { get; set; }
    public string OfficeName { get; set; }
    public long OrganizationId { get; set; }
    public string OrganizationName { get; set; }
    public bool IsCompleted { get; set; }
    public bool isHidden { get; set; }
    /// <summary>
    /// All four counts are nullable, so a summary can be shown without them.
    /// </summary>
    public int? NumberOfItemsInAuditLocations { get; set; }
    public int? NumberOfLocationsScanned { get; set; }
    public int? NumberOfItemsScanned { get; set; }
    public int? NumberOfDiscrepanciesFound { get; set; }
}
