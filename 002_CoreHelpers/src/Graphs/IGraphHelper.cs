namespace Core.Helpers.Graphs
{
    /// <summary>
    /// Builds the dashboard graph data of an organization.
    /// </summary>
    public interface IGraphHelper
    {
        Task ProcessCheckedInAndDisposedItems(long orgId, DateTime date, string clientTimeZone);
        Task ProcessNewItems(long orgId, long userId, DateTime clientDate, string clientTimeZone);
        Task ProcessItemsByCategory(long orgId, long? userId);
        Task ProcessItemsByStatus(long orgId, long? userId);
    }
}
