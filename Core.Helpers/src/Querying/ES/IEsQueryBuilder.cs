using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.NestedFilters;

namespace Core.Helpers.Querying.ES;

/// <summary>
/// An Elasticsearch search builder as the nested filters use it (EsQueryBuilderBase).
/// </summary>
public interface IEsQueryBuilder<TList>
{
    IEnumerable<long> GetNestedFilterIds(SearchViewModel searchData, long orgId);
    void GenerateNestedFilterData(List<INestedFilter> nestedFilters);
    void SetUserId(long userId);
}
