namespace Core.Helpers.Helpers
{
    /// <summary>
    /// Item history documents.
    /// </summary>
    public interface IItemHistoryHelper
    {
        Task<long> GetItemHistoryCount(long itemId);
    }
}
