namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Queued job for indexing a newly added case.
  /// </summary>
  public class CaseAddPayload : IEsPayload
  {
  }

  /// <summary>
  /// Queued job for re-indexing an updated case.
  /// </summary>
  public class CaseUpdatePayload : IEsPayload
  {
  }
}
