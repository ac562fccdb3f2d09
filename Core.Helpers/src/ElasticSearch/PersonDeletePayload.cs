namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Queued job for removing a person from the index.
  /// </summary>
  public class PersonDeletePayload : IEsPayload
  {
    /// <summary>
    /// Serialized BSON of the person to remove.
    /// </summary>
    public string BsonDoc { set; get; } //item stored as ticket on Es
    public int Retries { set; get; } = 0;
  }
}
