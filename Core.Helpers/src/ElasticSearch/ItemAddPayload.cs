using Core.Db.ElasticSearch;

namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Queued job for indexing a newly added item; CurrentStep records which step the job is at.
  /// </summary>
  public class ItemAddPayload : IEsPayload
  {
    /// <summary>
    /// Serialized BSON of the item, indexed as a ticket.
    /// </summary>
    public string BsonDoc { set; get; } //item stored as ticket on Es
    public int Retries { set; get; } = 0;
    public ItemAddStepEnum CurrentStep { set; get; } = ItemAddStepEnum.AddDocToEs;
    /// <summary>
    /// Just transferring this from ItemsController
    /// </summary>
    public bool NeedToReopenCase { set; get; }
    public bool NeedToSetParentDetails { set; get; }
    public int ParentItemAmount { set; get; } = 0;
  }
}
