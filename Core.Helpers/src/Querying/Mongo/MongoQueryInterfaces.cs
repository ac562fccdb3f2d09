namespace Core.Helpers.Querying.Mongo;

/// <summary>
/// A Mongo search filter builder (MongoQueryBuilderBase).
/// </summary>
public interface IMongoQueryBuilder
{
}

/// <summary>
/// A Mongo search filter builder over documents of T (MongoQueryBuilderBase).
/// </summary>
public interface IMongoQueryBuilderGeneric<T>
{
}

/// <summary>
/// Mongo searches ordered by a custom form field (MongoSearchOrderByCustomField).
/// </summary>
public interface IMongoSearchOrderByCustomField
{
}
