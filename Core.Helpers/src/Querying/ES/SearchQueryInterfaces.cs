namespace Core.Helpers.Querying.ES;

/// <summary>
/// Random audit sampling of items (ItemEsQueryBuilder).
/// </summary>
public interface IItemRandomAuditQuery
{
}

/// <summary>
/// Item searches for transactions by query (ItemEsQueryBuilder).
/// </summary>
public interface IItemTransactionQuery
{
}

/// <summary>
/// Person and user typeahead (PersonEsQueryBuilder).
/// </summary>
public interface IPersonTypeaheadQuery
{
}
