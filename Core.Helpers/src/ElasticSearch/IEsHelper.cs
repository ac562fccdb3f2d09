namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Converts stored form data to search index records (EsHelper).
  /// </summary>
  public interface IEsHelper
  {
  }
}
