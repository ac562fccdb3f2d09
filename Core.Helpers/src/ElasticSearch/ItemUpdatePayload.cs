/*
 * Holds a serialized item document, a retry count, a change flag and the current step of an item
 * update, which starts at UpdateDoc.
 */
using Core.Db.ElasticSearch;

namespace Core.Helpers.ElasticSearch
{
  public class ItemUpdatePayload : IEsPayload
  {
    public bool HasItemDescriptionOrSeqOrgIdChanged { set; get; }
    public string BsonDoc { set; get; } //item stored as ticket on Es
    public int Retries { set; get; } = 0;
    public ItemUpdateStepEnum CurrentStep { set; get; } = ItemUpdateStepEnum.UpdateDoc;
  }
}
