namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Marks a queued search index job.
  /// </summary>
  public interface IEsPayload
  {
  }
}
