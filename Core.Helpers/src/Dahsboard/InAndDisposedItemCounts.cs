namespace Core.Helpers.Dahsboard
{
    /// <summary>
    /// Monthly counts of checked-in and disposed items, newest month first.
    /// </summary>
    public class InAndDisposedItemCounts
    {
        public List<long> InItemsCount { get; set; }
        public List<long> DisposedItemsCount { get; set; }
    }
}
