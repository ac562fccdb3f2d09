namespace Core.Helpers.Querying
{
    /// <summary>
    /// Checks search requests before they run (SearchModelValidation).
    /// </summary>
    public interface ISearchModelValidation
    {
    }
}
