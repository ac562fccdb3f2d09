namespace Core.Helpers.ElasticSearch
{
  /// <summary>
  /// Step an item add job is at.
  /// </summary>
  public enum ItemAddStepEnum
  {
    AddDocToEs
  }

  /// <summary>
  /// Step an item update job is at.
  /// </summary>
  public enum ItemUpdateStepEnum
  {
    UpdateDoc
  }

  /// <summary>
  /// Step a person update job is at.
  /// </summary>
  public enum PersonUpdateStepEnum
  {
    UpdateDocToEs
  }
}
