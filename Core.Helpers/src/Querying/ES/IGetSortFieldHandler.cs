namespace Core.Helpers.Querying.ES;

/// <summary>
/// Maps a requested sort column to the index field of T to sort on.
/// </summary>
public interface IGetSortFieldHandler<T>
{
    string GetSortField(string orderBy);
}
