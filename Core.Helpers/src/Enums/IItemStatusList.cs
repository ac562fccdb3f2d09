namespace Core.Helpers.Enums {
    /// <summary>
    /// Ids and names of the checked in, checked out and disposed item statuses.
    /// </summary>
    public interface IItemStatusList {
        long In { get; }
        long Out { get; }
        long Disposed { get; }
        string InName { get; }
        string OutName { get; }
        string DisposedName { get; }
    }
}
