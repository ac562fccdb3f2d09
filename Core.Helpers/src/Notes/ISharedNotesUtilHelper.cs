namespace Core.Helpers.Notes
{
    /// <summary>
    /// Note updates shared between entities.
    /// </summary>
    public interface ISharedNotesUtilHelper
    {
        Task SetReturned(long itemId);
    }
}
