namespace Core.Db.Mongo;

/// <summary>
/// A note history document.
/// </summary>
public interface INoteHistory
{
}
