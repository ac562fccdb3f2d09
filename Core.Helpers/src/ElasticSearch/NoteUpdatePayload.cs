using Core.Db.ElasticSearch;
using Core.Db.Mongo;

namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Queued job for re-indexing an updated note.
  /// </summary>
  public class NoteUpdatePayload : IEsPayload
  {
    public NoteViewModel Note { set; get; }
    /// <summary>
    /// When set, the update hard-deletes the note because its ancestors are deleted.
    /// </summary>
    public bool DeleteNote { set; get; } = false; //hard delete note on update if ancestors are deleted
    public int Retries { set; get; } = 0;
  }
}
