namespace Core.Helpers.Media
{
    /// <summary>
    /// Media shared with other organizations.
    /// </summary>
    public interface ISharedMediaHelper
    {
        Task SetReturned(long itemId);
    }
}
