/*
 * Declares the call that returns monthly in and disposed item counts and also appends to the
 * caller's abscissas and monthNames lists.
 */
namespace Core.Helpers.Dahsboard
{
    /// <summary>
    /// Computes dashboard widget data.
    /// </summary>
    public interface IDashboardWigdetHelper
    {
        Task<InAndDisposedItemCounts> ReturnInAndDisposedItemCountsForEachMonth(DateTime firstDayOfMonth, List<DateTimeOffset> abscissas, List<string> monthNames, long orgId, long inStatusId, long disposedStatusId);
    }
}
