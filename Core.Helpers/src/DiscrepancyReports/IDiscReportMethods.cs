using Core.Db.Models;

namespace Core.Helpers.DiscrepancyReports;

/// <summary>
/// Discrepancy reports: locations, scanned items, results.
/// </summary>
public interface IDiscReportMethods
{
    long GetCountOfItemsToReturnForSearch(long countOfItemsMatchingUserSearchCriteria, ExportJob exportJob);
}
