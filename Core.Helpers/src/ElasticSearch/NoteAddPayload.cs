/*
 * Holds a note view model and a retry count starting at zero.
 */
using Core.Db.ElasticSearch;
using Core.Db.Mongo;

namespace Core.Helpers.ElasticSearch
{
  public class NoteAddPayload : IEsPayload
  {
    public NoteViewModel Note { set; get; }
    public int Retries { set; get; } = 0;
  }
}
