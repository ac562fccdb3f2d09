namespace Core.Helpers.Querying.ES.V2
{
    /// <summary>
    /// A version 2 Elasticsearch search builder (EsQueryBuilderBaseV2).
    /// </summary>
    public interface IEsQueryBuilderV2<TList>
    {
    }
}
