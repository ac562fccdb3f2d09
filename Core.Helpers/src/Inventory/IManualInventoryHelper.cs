namespace Core.Helpers.Inventory
{
    /// <summary>
    /// Narrows a manual inventory search to a random subset of its items.
    /// </summary>
    public interface IManualInventoryHelper
    {
    }
}
