using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Querying.EF
{
    /// <summary>
    /// Builds an EF query over transaction entities from a search model.
    /// </summary>
    public interface IEfQueryBuilder<T>
    {
        IQueryable<T> CreateQuery(SearchViewModel model, long orgId, long userId, bool applyPagination = true);
    }
}
