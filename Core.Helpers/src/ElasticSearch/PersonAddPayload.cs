namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Queued job for indexing a newly added person.
  /// </summary>
  public class PersonAddPayload : IEsPayload
  {
    /// <summary>
    /// Serialized BSON of the person.
    /// </summary>
    public string BsonDoc { set; get; } //item stored as ticket on Es
    public int Retries { set; get; } = 0;
  }
}
